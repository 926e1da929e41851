using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using MiraDex.Core.WebSocket;
using MiraDex.Tests.Service;
using MiraDex.UI;
using MiraDex.UI.ViewModels;
using MiraDex.UI.Views;
using MiraDex.UI.Windows;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(MiraDex.Tests.UI.UiTestApp))]
// One application and UI dispatcher for the whole run, as in the app. The controls' timers reach
// Dispatcher.UIThread from their own threads whenever they fire; between two tests of a per-test
// session such a call builds a dispatcher the session does not control.
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]

namespace MiraDex.Tests.UI;

/// <summary>
/// The desktop app's own App (its styles and resources, Inter as in 002) on the headless platform,
/// and the services 001's DependencyInjection builds: one set a test, as one run of the app has,
/// each with its own hub connection, and Ioc registered once, as App does, to answer from it.
/// </summary>
public static class UiTestApp
{
    private static ServiceProvider? _services;

    static UiTestApp() => Ioc.Default.ConfigureServices(new CurrentTestServices());

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseSkia().WithInterFont()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    public static IServiceProvider Provider =>
        _services ??= new ServiceCollection().RegisterServices().RegisterViewModels().BuildServiceProvider();

    /// <summary>
    /// Ends the test's services: the client lets go of its handlers and the connection closes, so no
    /// progress report of the test's runs, which the hub may send after a call has returned, reaches
    /// the view models of a later test.
    /// </summary>
    public static async Task EndTestServices()
    {
        if (_services is not { } services)
            return;
        _services = null;
        var connection = services.GetRequiredService<HubConnection>();
        await services.DisposeAsync();
        await connection.DisposeAsync();
    }

    private sealed class CurrentTestServices : IServiceProvider
    {
        public object? GetService(Type serviceType) => Provider.GetService(serviceType);
    }
}

/// <summary>A UI test: its services end with it.</summary>
public abstract class UiTest : IAsyncLifetime
{
    public Task InitializeAsync() => Task.CompletedTask;

    public Task DisposeAsync() => UiTestApp.EndTestServices();
}

[Collection(ServiceTestCollection.Name)]
public class MainWindowTests : UiTest
{
    [AvaloniaFact]
    public async Task MainWindow_opens_on_Home_with_the_service_answering()
    {
        var viewModel = UiTestApp.Provider.GetRequiredService<MainViewModel>();
        Assert.True(await UiTestApp.Provider.GetRequiredService<IReporterMessageClient>().Initialize());
        var window = new MainWindow { DataContext = viewModel };
        window.Show();

        Assert.Equal("Main", window.Name);
        Assert.Equal((1280, 721), (window.Width, window.Height));
        var home = Assert.Single(window.GetVisualDescendants().OfType<HomeScreenView>());
        Assert.Same(viewModel.Content, home.DataContext);

        // Home's load runs the update check through the service; it ends without a fault.
        var check = ((HomeScreenViewModel)home.DataContext!).CheckUpdateCommand;
        for (var i = 0; i < 300 && check.ExecutionTask is not { IsCompleted: true }; i++)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(100);
        }
        Assert.Equal(TaskStatus.RanToCompletion, check.ExecutionTask?.Status);
        window.Close();
    }
}
