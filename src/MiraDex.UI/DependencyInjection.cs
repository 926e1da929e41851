/*
 * Extension methods that fill a service collection, which App chains before building the provider.
 * RegisterServices wires the SignalR hub connection, the message client and the platform-specific
 * loggers. RegisterViewModels wires the router and the screen view models. The router resolves
 * view models from that same provider, so any screen it navigates to must be registered here.
 */
using Avalonia.SimpleRouter;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;
using MiraDex.Plugins.Logger;
using MiraDex.Plugins.SignalR;
using MiraDex.UI.Common;
using MiraDex.UI.ViewModels;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Constants = MiraDex.Core.Constants;

namespace MiraDex.UI;

public static class DependencyInjection
{
    public static IServiceCollection RegisterServices(this IServiceCollection services)
    {
        // The connection is built once here rather than per resolution, then shared as a singleton
        // instance; it reconnects automatically and serializes payloads with the shared Core
        // options.
        var hubConnection = new HubConnectionBuilder()
            .WithUrl("http://localhost:26324/hub/reporter")
            .WithAutomaticReconnect()
            .AddJsonProtocol(options =>
            {
                options.PayloadSerializerOptions = Constants.SignalRJsonSerializerOptions;
            })
            .Build();
        services.AddSingleton(hubConnection);
        services.AddSingleton<IReporterMessageClient, ReporterMessageClient>();
        services.AddScoped(typeof(IConsoleLogger<>), typeof(ConsoleLogger<>));
        services.AddScoped(typeof(IReporterSentryLogger<>), typeof(ReporterSentryLogger<>));

        // Only Windows gets a support-info logger registration; every other platform gets the Mac
        // logger for ILogger.
        if (Constants.IsWindows)
        {
            services.AddScoped<IReporterSupportInfoLogger, ReporterSupportInfoLogger>();
            services.AddScoped(typeof(ILogger<>), typeof(WindowsMiraDexLogger<>)); // Windows logger
        }
        else
        {
            services.AddScoped(typeof(ILogger<>), typeof(MacMiraDexLogger<>));
        }
        return services;
    }

    public static IServiceCollection RegisterViewModels(this IServiceCollection services)
    {
        // The factory resolves each requested view model type from the provider and casts it, so a
        // type that does not derive from ViewModelBase fails with an invalid cast.
        services.AddSingleton((s) => new HistoryRouter<ViewModelBase>((t) => (ViewModelBase)s.GetRequiredService(t)));
        services.AddSingleton<MainViewModel>();
        // Transient screens give a fresh instance on each resolution, while MainViewModel and
        // MemoryStorage are singletons whose state lasts for the provider's lifetime.
        services.AddTransient<HomeScreenViewModel>();
        services.AddTransient<CollectingFilesViewModel>();
        services.AddTransient<CaseSelectionViewModel>();
        services.AddTransient<TicketDescriptionViewModel>();
        services.AddTransient<SummaryViewModel>();
        services.AddTransient<UploadAndWaitViewModel>();
        services.AddTransient<AnalysisResultViewModel>();
        services.AddTransient<UpdatingSupportCaseViewModel>();
        services.AddTransient<SendSuggestionViewModel>();
        services.AddTransient<RestoreAppStateQuestionViewModel>();
        services.AddTransient<SaveAppStateQuestionViewModel>();
        services.AddTransient<EscalateQuestionViewModel>();
        services.AddTransient<ConfirmViewModel>();
        services.AddTransient<UpdateApplicationViewModel>();
        services.AddTransient<ToastViewModel>();
        services.AddTransient<ViewFilesViewModel>();
        services.AddTransient<KeepUsingAppQuestionViewModel>();
        services.AddSingleton<MemoryStorage>();
        return services;
    }
}
