/*
 * Tests the upgrader's argument parsing and the wait, download and install steps of its view
 * model, using real collaborators. These are a console-backed logger, the Windows FileSystem,
 * spawned processes and an HttpListener on a free loopback port. Each test builds its own view
 * model over its own temp folder. The failed-download test runs download and then install in
 * upgrade order, with ResetSteps called in between.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Plugins.Collector.Windows;
using MiraDex.Plugins.Logger;
using MiraDex.UseCases.Windows.UseCases.ProcessManagement;
using MiraDex.UseCases.Windows.UseCases.UpdateApplication;
using MiraDex.Upgrader.Common;
using MiraDex.Upgrader.ViewModels;
using Xunit;

namespace MiraDex.Tests.Upgrader;

public class UpgraderTests
{
    /// <summary>
    /// Parsing this must succeed even though the version flag is upper-case and the --platform pair
    /// is extra.
    /// </summary>
    private const string AllArgs =
        "--VERSION 1.2.3.4 --download-url http://127.0.0.1/MiraDex.msix --output /tmp/out --main-process-id 42 --main-app-protocol miradex: --platform win";

    [Fact]
    public void Parse_ReadsEveryRequiredOption_AndRejectsANonNumericProcessId()
    {
        var args = UpgradeArguments.Parse(AllArgs.Split(' '));

        Assert.NotNull(args);
        Assert.Equal(("1.2.3.4", "http://127.0.0.1/MiraDex.msix", "/tmp/out", 42, "miradex:"),
            (args.Version, args.DownloadUrl, args.Output, args.MainProcessId, args.MainAppProtocol));
        // Only the process id changes, so a null result can come only from the failed number
        // parse.
        Assert.Null(UpgradeArguments.Parse(AllArgs.Replace("42", "notanumber").Split(' ')));
    }

    [Theory]
    [InlineData("--version")]
    [InlineData("--download-url")]
    [InlineData("--output")]
    [InlineData("--main-process-id")]
    [InlineData("--main-app-protocol")]
    public void Parse_ReturnsNull_WhenAnOptionOrItsValueIsMissing(string option)
    {
        // Lower-casing the flag lets IndexOf find it under the spelling used in the theory's data.
        var tokens = AllArgs.Replace("--VERSION", "--version").Split(' ').ToList();
        var at = tokens.IndexOf(option);
        // Removes the option and the token after it. For "--output" at index 4, indices 4 and 5
        // go, which are the flag and "/tmp/out".
        var missing = tokens.Where((_, i) => i != at && i != at + 1).ToArray();
        // The same option last, without its value.
        var trailing = missing.Append(option).ToArray();

        Assert.Null(UpgradeArguments.Parse(missing));
        Assert.Null(UpgradeArguments.Parse(trailing));
    }

    [Fact]
    public async Task WaitStep_PassesWhenTheMainProcessExits()
    {
        // A one-second sleep supplies a real process id that exits soon. The wait step must return
        // only after it has gone.
        using var main = Process.Start("sleep", "1");
        var vm = ViewModel(main.Id, "http://127.0.0.1:1/", Temp());

        // Runs the whole upgrade command. Afterward, only the main process's exit and the failure
        // flag are checked.
        await vm.ExecuteUpgradeCommand.ExecuteAsync(null);

        Assert.True(main.HasExited);
        Assert.False(vm.IsUpdateFailed);
    }

    [Fact]
    public async Task DownloadStep_SavesTheInstallerFromTheServer()
    {
        var output = Temp();
        // Five known bytes let the saved file be compared byte for byte.
        var body = new byte[] { 1, 2, 3, 4, 5 };
        using var server = Serve(body, out var url);
        var vm = ViewModel(0, url + "MiraDex.msix", output);

        // Runs the download step alone. It must return true and write the body under
        // Constants.InstallerFileName in the output folder.
        Assert.True(await vm.DownloadInstallerAsync());

        Assert.False(vm.IsUpdateFailed);
        Assert.Equal(body, File.ReadAllBytes(Path.Combine(output, Constants.InstallerFileName)));
    }

    [Fact]
    public async Task FailedDownload_FailsTheStep_AndTheInstallStepFindsNoInstaller()
    {
        var output = Temp();
        // A null body makes the listener answer every request with 404.
        using var server = Serve(null, out var url);
        var vm = ViewModel(0, url + "MiraDex.msix", output);

        Assert.False(await vm.DownloadInstallerAsync());
        Assert.True(vm.IsUpdateFailed);
        Assert.False(File.Exists(Path.Combine(output, Constants.InstallerFileName)));

        // The steps are reset before the install step runs, so the install step's own result and
        // failure flag are the ones checked.
        vm.ResetSteps();
        Assert.False(await vm.RunInstallerAsync());
        Assert.True(vm.IsUpdateFailed);
    }

    // The upgrader's logger without its Sentry sink, so no test reports to an outside host.
    private static ILogger<T> Log<T>() =>
        new WindowsMiraDexLogger<T>(new ConsoleLogger<T>(), new ReporterSupportInfoLogger(), null!);

    /// <summary>
    /// Builds the view model over real use cases with the given process id, URL and output folder;
    /// the version and protocol are fixed.
    /// </summary>
    private static UpgraderViewModel ViewModel(int pid, string url, string output)
    {
        var fileSystem = new FileSystem(Log<FileSystem>());
        var args = new UpgradeArguments
        {
            Version = "1.2.3.4", DownloadUrl = url, Output = output, MainProcessId = pid, MainAppProtocol = "miradex:"
        };
        return new UpgraderViewModel(Log<UpgraderViewModel>(), args,
            new DownloadInstallerUseCase(Log<DownloadInstallerUseCase>(), fileSystem),
            new RunInstallerUseCase(Log<RunInstallerUseCase>(), fileSystem, new SpawnProcess()),
            new WaitForProcessExitUseCase(Log<WaitForProcessExitUseCase>()));
    }

    /// <summary>
    /// Each call creates a new, uniquely named folder, so tests never see each other's files.
    /// </summary>
    private static string Temp() => Directory.CreateTempSubdirectory("upgrader-").FullName;

    // Answers every request on 127.0.0.1 with body, or 404 when body is null.
    private static HttpListener Serve(byte[]? body, out string url)
    {
        // Binding to port 0 lets the OS choose a free port. Stopping the probe frees that port for
        // the HttpListener, whose prefix needs a concrete port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // The loop answers requests until the listener stops; the test's using disposes the
        // returned listener at its end.
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                // The status is set before the body is written, because writing starts the
                // response.
                context.Response.StatusCode = body is null ? 404 : 200;
                if (body is not null)
                    await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
        return listener;
    }
}
