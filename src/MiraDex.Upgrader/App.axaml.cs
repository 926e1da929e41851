/*
 * Starts the Avalonia desktop app. Once the framework is ready, it parses the command-line
 * arguments into UpgradeArguments and builds a dependency injection container from the service and
 * view-model registrations. It hands that container to the CommunityToolkit Ioc locator, then
 * opens the upgrader window with its view model resolved from it.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using Avalonia.Markup.Xaml;
using CommunityToolkit.Mvvm.DependencyInjection;
using MiraDex.Upgrader.Common;
using MiraDex.Upgrader.ViewModels;
using MiraDex.Upgrader.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace MiraDex.Upgrader;

public class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // avoid duplicate validations from both Avalonia and the CommunityToolkit
            BindingPlugins.DataValidators.RemoveAt(0);
            var servCollection = new ServiceCollection();
            // Parse UpgradeArguments from Avalonia args
            var upgradeArguments = UpgradeArguments.Parse(desktop.Args ?? System.Array.Empty<string>());
            // When Parse returns null, no UpgradeArguments is registered, so any service whose
            // constructor needs it fails when resolved.
            if (upgradeArguments != null)
            {
                servCollection.AddSingleton(upgradeArguments);
            }
            servCollection
                .RegisterServices()
                .RegisterViewModels();
            var serviceProvider = servCollection.BuildServiceProvider();
            // This must run before the window is created, because Ioc.Default cannot resolve
            // anything until it is configured.
            Ioc.Default.ConfigureServices(serviceProvider);

            desktop.MainWindow = new UpgraderWindow()
            {
                DataContext = Ioc.Default.GetRequiredService<UpgraderViewModel>()
            };
        }

        base.OnFrameworkInitializationCompleted();
    }
}
