/*
 * Runs Windows use cases against real files, processes and a local HTTP listener. The three
 * installation-log finders copy matching files from the system temp folder into InstallationLogs
 * under an output folder. The wait use case polls a process id. The download and run-installer use
 * cases are driven through a one-request HttpListener on a free loopback port. xUnit creates a new
 * instance for each test, so each test gets its own output folder from the field initialiser.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using MiraDex.Core.UseCases.UpdateApplication;
using MiraDex.Plugins.Collector.Windows;
using MiraDex.Plugins.Logger;
using MiraDex.UseCases.Windows.UseCases.InstallationLogs;
using MiraDex.UseCases.Windows.UseCases.ProcessManagement;
using MiraDex.UseCases.Windows.UseCases.UpdateApplication;
using Xunit;

namespace MiraDex.Tests.Windows;

/// <summary>
/// The installation-log finders on files made in the temp folder, and the plain-.NET steps of the
/// Windows update flow (wait for the app, download from a listener on 127.0.0.1, installer check).
/// </summary>
public class InstallersAndUpdateTests
{
    private readonly FileSystem _fileSystem = new(new ConsoleLogger<FileSystem>());
    private readonly DirectorySystem _directorySystem = new(new ConsoleLogger<DirectorySystem>());
    private readonly string _output = Directory.CreateTempSubdirectory("miradex-install-").FullName;

    [Fact]
    public async Task InstallationLogs_CopyTheMatchingTempFilesIntoInstallationLogs()
    {
        // A new hyphen-free GUID in every name keeps these files apart from anything else in temp;
        // the checks only look at names with this id.
        var id = Guid.NewGuid().ToString("N");
        var temp = Path.GetTempPath();
        // Each finder gets a matching name plus near misses that must be left behind. These are a
        // Setup name without the space, a ".tmp.bak" folder, and a folder with an extra character
        // before ".tmp".
        string[] files = [$"MSI{id}.log", $"Setup Log {id}.txt", $"SetupLog{id}.txt", $"is-{id}.tmp/setup.log", $"is-{id}.tmp.bak/setup.log", $"is-{id}x.tmp/other.log"];
        foreach (var file in files)
        {
            // Names with a slash include a folder, so the folder is created before the file is
            // written.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(temp, file))!);
            // Each file holds its own relative name, so a copy can be checked by its content.
            File.WriteAllText(Path.Combine(temp, file), file);
        }

        try
        {
            Assert.Equal(InstallationLogsResponse.Success, await new MsiInstallLogUseCase(_directorySystem, _fileSystem, new ConsoleLogger<MsiInstallLogUseCase>()).Collect(_output));
            Assert.Equal(InstallationLogsResponse.Success, await new SetupInstallLogUseCase(_directorySystem, _fileSystem, new ConsoleLogger<SetupInstallLogUseCase>()).Collect(_output));
            Assert.Equal(InstallationLogsResponse.Success, await new InnoSetupLogUseCase(_directorySystem, _fileSystem, new ConsoleLogger<InnoSetupLogUseCase>()).Collect(_output));

            var logs = Path.Combine(_output, "InstallationLogs");
            Assert.True(File.Exists(Path.Combine(logs, $"MSI{id}.log")));
            Assert.True(File.Exists(Path.Combine(logs, $"Setup Log {id}.txt")));
            // The name without the space must not match.
            Assert.False(File.Exists(Path.Combine(logs, $"SetupLog{id}.txt")));
            // The matched folder is copied along with its file, keeping the same relative path
            // under InstallationLogs.
            Assert.Equal($"is-{id}.tmp/setup.log", File.ReadAllText(Path.Combine(logs, $"is-{id}.tmp", "setup.log")));
            Assert.False(Directory.Exists(Path.Combine(logs, $"is-{id}.tmp.bak")));
            Assert.False(Directory.Exists(Path.Combine(logs, $"is-{id}x.tmp")));
        }
        finally
        {
            // Cleanup runs even when an assertion fails. Files are deleted first so their folders
            // are empty when removed.
            foreach (var file in files)
            {
                File.Delete(Path.Combine(temp, file));
            }

            // Takes the top folder of each slash name. Directory.Delete without recursion needs
            // the folder to be empty.
            foreach (var directory in files.Where(x => x.Contains('/')).Select(x => Path.Combine(temp, x.Split('/')[0])))
            {
                Directory.Delete(directory);
            }
        }
    }

    [Fact]
    public async Task WaitForProcessExit_TrueOnceGoneFalseOnTimeout()
    {
        var useCase = new WaitForProcessExitUseCase(new ConsoleLogger<WaitForProcessExitUseCase>());
        // The process exits at once, and waiting for it first makes sure the id belongs to a
        // process that has gone.
        using var exited = Process.Start("true")!;
        await exited.WaitForExitAsync();

        Assert.True(await useCase.Execute(exited.Id, 5, 50));
        // The test's own process is still running, so this call must time out and return false.
        Assert.False(await useCase.Execute(Environment.ProcessId, 1, 50));
    }

    /// <summary>
    /// Three cases: a served body is saved, an empty 200 body counts as a failed download, and a
    /// 404 also fails.
    /// </summary>
    [Theory]
    [InlineData(200, "installer bytes", UpdateApplicationResponse.Success)]
    [InlineData(200, "", UpdateApplicationResponse.DownloadInstallerFailure)]
    [InlineData(404, "missing", UpdateApplicationResponse.DownloadInstallerFailure)]
    public async Task DownloadInstaller_SavesTheServedInstaller(int status, string body, UpdateApplicationResponse expected)
    {
        // Binding to port 0 picks a free port, which is released for the HttpListener prefix.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // Serves exactly one request. Awaiting this task after the download surfaces any exception
        // from the handler.
        var serve = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            context.Response.StatusCode = status;
            await context.Response.OutputStream.WriteAsync(System.Text.Encoding.UTF8.GetBytes(body));
            context.Response.Close();
        });

        // Whatever the version or the URL's file name, the installer must be saved under the fixed
        // name checked below.
        var response = await new DownloadInstallerUseCase(new ConsoleLogger<DownloadInstallerUseCase>(), _fileSystem)
            .Execute(_output, "9.8.7", $"http://127.0.0.1:{port}/MiraDex_9.8.7_Windows.msix");
        await serve;

        Assert.Equal(expected, response);
        var installer = Path.Combine(_output, "MiraDex.msix");
        // A file is left only on success; after a failure none may remain.
        Assert.Equal(expected == UpdateApplicationResponse.Success, File.Exists(installer));
        if (File.Exists(installer))
        {
            Assert.Equal(body, File.ReadAllText(installer));
        }
    }

    [Fact]
    public async Task RunInstaller_MissingInstaller_IsReported()
    {
        // Nothing has been written to the output folder, so the path names a file that does not
        // exist.
        var response = await new RunInstallerUseCase(new ConsoleLogger<RunInstallerUseCase>(), _fileSystem, new SpawnProcess())
            .Execute(Path.Combine(_output, "MiraDex.msix"));

        Assert.Equal(UpdateApplicationResponse.InstallerNotFound, response);
    }
}
