using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using MiraDex.Core.WebSocket;
using MiraDex.Tests.Service;
using MiraDex.UI;
using MiraDex.UI.ViewModels;
using MiraDex.UI.Views;
using MiraDex.UI.Windows;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(MiraDex.Tests.UI.UiTestApp))]

namespace MiraDex.Tests.UI;

/// <summary>
/// The desktop app's own App (its styles and resources, Inter as in 002) on the headless platform,
/// and the services 001's DependencyInjection builds, registered with Ioc once as App does.
/// </summary>
public static class UiTestApp
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseSkia().WithInterFont()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    private static readonly Lazy<IServiceProvider> Services = new(() =>
    {
        var provider = new ServiceCollection().RegisterServices().RegisterViewModels().BuildServiceProvider();
        Ioc.Default.ConfigureServices(provider);
        return provider;
    });

    public static IServiceProvider Provider => Services.Value;
}

[Collection(ServiceTestCollection.Name)]
public class MainWindowTests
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
