/*
 * Builds the dependency container at startup and publishes it through the toolkit's global Ioc
 * locator. It then opens the main window bound to the singleton MainViewModel and awaits the
 * reporter message client's initialization. All of this runs only under the classic desktop
 * lifetime; any other lifetime goes straight to the base call.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.DependencyInjection;
using MiraDex.UI.Windows;
using MiraDex.UI.ViewModels;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using MiraDex.Core.WebSocket;
using System;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.SimpleRouter;
using MiraDex.Core;
using MiraDex.Plugins.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Plugins.Logger;
using MiraDex.UI.Common;
using Microsoft.AspNetCore.SignalR;

namespace MiraDex.UI;

public class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override async void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Drops whichever binding data validator is registered first and leaves the rest in
            // place.
            BindingPlugins.DataValidators.RemoveAt(0);
            var serviceProvider = new ServiceCollection()
                              .RegisterServices()
                              .RegisterViewModels()
                              .BuildServiceProvider();

            // This must run before the GetRequiredService calls below, because they read from this
            // same locator.
            Ioc.Default.ConfigureServices(serviceProvider);

            desktop.MainWindow = new MainWindow
            {
                DataContext = Ioc.Default.GetRequiredService<MainViewModel>()
            };

            var messageClient = Ioc.Default.GetRequiredService<IReporterMessageClient>();
            // Because this await comes before the base call, base initialization runs only after
            // the client has finished initializing.
            await messageClient.Initialize();
        }

        base.OnFrameworkInitializationCompleted();
    }
}
