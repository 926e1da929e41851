using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using MiraDex.Core;
using MiraDex.Core.WebSocket;
using MiraDex.Plugins.Logger;
using MiraDex.Plugins.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace MiraDex.Tests.Service;

/// <summary>
/// Starts the support stand-in on a free loopback port and the background service as its own
/// program (its apphost, so that it finds appsettings.json beside itself), pointed at the stand-in,
/// then connects 011's client the way 001's DependencyInjection builds it.
/// </summary>
public sealed class ServiceFixture : IAsyncLifetime
{
    private readonly List<Process> _processes = [];

    public string StandInUrl { get; private set; } = string.Empty;

    /// <summary>
    /// The service's HOME: the test run's own, as in the app, where the window and the service are one
    /// process, so the temp folder the window names is the one the service makes.
    /// </summary>
    public string Home => TestHome.Path;

    public string InstallersDirectory { get; } = Directory.CreateTempSubdirectory("miradex-installers-").FullName;

    public HubConnection Connection { get; private set; } = null!;

    public ReporterMessageClient Client { get; private set; } = null!;

    public IReporterMessageHubServerMac Hub => Client.HubServerMac;

    public async Task InitializeAsync()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        StandInUrl = $"http://127.0.0.1:{port}";

        Start("dotnet", Path.Combine(AppContext.BaseDirectory, "SupportServer.dll"), "--urls", StandInUrl, "--version", "9.8.7.6", "--installers", InstallersDirectory);
        Start(Path.Combine(AppContext.BaseDirectory, "MiraDex.BackgroundService"), "--app-name", "miradex-tests", "--version", "1.0.0.0");

        using var http = new HttpClient();
        await WaitFor(http, "http://localhost:26324/health");
        await WaitFor(http, $"{StandInUrl}/download/none", HttpStatusCode.NotFound);

        Connection = new HubConnectionBuilder()
            .WithUrl("http://localhost:26324/hub/reporter")
            .WithAutomaticReconnect()
            .AddJsonProtocol(options => options.PayloadSerializerOptions = Constants.SignalRJsonSerializerOptions)
            .Build();
        Client = new ReporterMessageClient(new MacMiraDexLogger<ReporterMessageClient>(new ConsoleLogger<ReporterMessageClient>(), new ReporterSentryLogger<ReporterMessageClient>()), Connection);
        Assert.True(await Client.Initialize());
    }

    public async Task DisposeAsync()
    {
        Client?.Dispose();
        if (Connection != null)
        {
            await Connection.DisposeAsync();
        }

        foreach (var process in _processes)
        {
            process.Kill(entireProcessTree: true);
            await process.WaitForExitAsync();
        }

        // What the service leaves in the shared HOME goes with it, its collections and its device id:
        // the Mac tests collect from this HOME after.
        if (Directory.Exists(Constants.MacTempDirectory))
            Directory.Delete(Constants.MacTempDirectory, true);
        if (File.Exists(Path.Combine(Home, "Library/Preferences/com.obvoto.reporter.plist")))
            File.Delete(Path.Combine(Home, "Library/Preferences/com.obvoto.reporter.plist"));
    }

    private void Start(string fileName, params string[] arguments)
    {
        var startInfo = new ProcessStartInfo(fileName) { UseShellExecute = false };
        foreach (var argument in arguments)
        {
            startInfo.ArgumentList.Add(argument);
        }

        startInfo.Environment["HOME"] = Home;
        startInfo.Environment["SupportReporterBaseUrl"] = StandInUrl;
        startInfo.Environment["AppVersionCheckBaseUrl"] = StandInUrl + "/{0}/reporter/final/app-version-check.json.php";
        _processes.Add(Process.Start(startInfo)!);
    }

    private static async Task WaitFor(HttpClient http, string url, HttpStatusCode expected = HttpStatusCode.OK)
    {
        for (var attempt = 0; attempt < 120; attempt++)
        {
            try
            {
                using var response = await http.GetAsync(url);
                if (response.StatusCode == expected)
                {
                    return;
                }
            }
            catch (HttpRequestException)
            {
            }

            await Task.Delay(500);
        }

        throw new TimeoutException($"{url} did not answer");
    }
}

/// <summary>
/// The service's port is fixed, so every test that talks to it runs in this one collection.
/// </summary>
[CollectionDefinition(Name)]
public class ServiceTestCollection : ICollectionFixture<ServiceFixture>
{
    public const string Name = "Service";
}
