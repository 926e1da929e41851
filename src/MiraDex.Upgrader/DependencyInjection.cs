/*
 * Extension methods that fill the service collection. App calls RegisterServices and then
 * RegisterViewModels, and both return the same collection so the calls can be chained. Every
 * registration here is scoped. App resolves its services from the root provider without creating a
 * scope, so each scoped service effectively has one instance for the life of the app.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Plugins.Collector.Windows;
using MiraDex.Plugins.Logger;
using MiraDex.UseCases.Windows.PluginInterfaces;
using MiraDex.UseCases.Windows.UseCases.ProcessManagement;
using MiraDex.UseCases.Windows.UseCases.UpdateApplication;
using MiraDex.Upgrader.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace MiraDex.Upgrader;

public static class DependencyInjection
{
    public static IServiceCollection RegisterServices(this IServiceCollection services)
    {
        // Open generic mapping: asking for IConsoleLogger<T> for any T yields ConsoleLogger<T>, so
        // there is no need to register each T separately.
        services.AddScoped(typeof(IConsoleLogger<>), typeof(ConsoleLogger<>));
        services.AddScoped(typeof(IReporterSentryLogger<>), typeof(ReporterSentryLogger<>));
        
        services.AddScoped<IFileSystem, FileSystem>();
        services.AddScoped<ISpawnProcess, SpawnProcess>();
        services.AddScoped<IPackageInfoManager, PackageInfoManager>();
        services.AddScoped<IReporterSupportInfoLogger, ReporterSupportInfoLogger>();
        
        // Logger registrations
        services.AddScoped(typeof(ILogger<>), typeof(WindowsMiraDexLogger<>));
        
        // Register UseCases
        services.AddScoped<IDownloadInstallerUseCase, DownloadInstallerUseCase>();
        services.AddScoped<IRunInstallerUseCase, RunInstallerUseCase>();
        
        // ProcessManagement UseCases
        services.AddScoped<IWaitForProcessExitUseCase, WaitForProcessExitUseCase>();
        
        return services;
    }
    
    /// <summary>
    /// The view model is registered as its concrete type, which is the type App asks the container
    /// for.
    /// </summary>
    public static IServiceCollection RegisterViewModels(this IServiceCollection services)
    {
        // Register ViewModels as scoped for Avalonia lifecycle management
        services.AddScoped<UpgraderViewModel>();
        
        return services;
    }
}
