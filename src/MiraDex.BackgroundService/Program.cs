/*
 * Hosts a local web service on localhost:26324 that exposes a reporter SignalR hub and a /health
 * endpoint. Startup first copies settings from configuration into the static Constants, then
 * copies the command-line app name and version and the device id into the static LoggerConstants.
 * Only after that does it register Sentry, which reads those LoggerConstants, so these steps must
 * keep this order. The hub class mapped depends on whether Constants reports Windows.
 */
namespace MiraDex.BackgroundService;

using System;
using System.IO;
using MiraDex.BackgroundService.Hubs;
using MiraDex.Core;
using MiraDex.Core.Plugins.DeviceId;
using MiraDex.Core.Plugins.Logger;

/// <summary>
/// Program
/// </summary>
public class Program
{
    /// <summary>
    /// Main
    /// </summary>
    /// <param name="args">Arguments</param>
    [STAThread]
    public static void Main(string[] args)
    {
        // Create the web application
        var webApplicationOptions = new WebApplicationOptions { Args = args };
        var builder = WebApplication.CreateBuilder(webApplicationOptions);

        // Add appsettings.json to the configuration
        if (!Constants.IsWindows)
        {
            // Off Windows, appsettings.json is loaded from the executable's own folder rather than
            // the working directory, and optional: false makes startup fail if that file is
            // missing.
            string path = Environment.ProcessPath ?? string.Empty;
            string directory = Path.GetDirectoryName(path) ?? string.Empty;
            string filePath = Path.Combine(directory, "appsettings.json");
            _ = builder.Configuration.AddJsonFile(filePath, optional: false, reloadOnChange: true);
        }

        // Apply settings from appsettings.json
        bool isUsingStagingEndpoint = builder.Configuration.GetValue<bool>("IsUsingStagingEndpoint");
        Constants.IsUsingStagingEndpoint = isUsingStagingEndpoint;
        Constants.SupportReporterBaseUrl = builder.Configuration.GetValue<string>("SupportReporterBaseUrl");
        // The current Constants value is used as the default, so it is only replaced when the key
        // is present.
        Constants.AppVersionCheckBaseUrl = builder.Configuration.GetValue("AppVersionCheckBaseUrl", Constants.AppVersionCheckBaseUrl)!;

        // Add services to the container
        _ = builder.Services.AddControllers();
        _ = builder.Services.AddEndpointsApiExplorer();
        _ = builder.Services.AddSwaggerGen();
        DependencyInjection.RegisterServices(builder.Services);
        _ = builder.Services.AddHealthChecks();
        _ = builder.Services.AddSignalR(hubOptions =>
        {
            // 同時実行数の制限
            hubOptions.MaximumParallelInvocationsPerClient = 3;

            // エラー表示の有効化
            hubOptions.EnableDetailedErrors = true;
        }).AddJsonProtocol(options =>
        {
            // JSONシリアライズ設定の適用
            options.PayloadSerializerOptions = Constants.SignalRJsonSerializerOptions;
        });
        // Each flag's value is the argument right after it: ["--app-name", "x"] gives "x", while a
        // missing flag or one in last position gives an empty string that RegisterSentry later
        // replaces with a default.
        int appIndex = Array.FindIndex(args, arg => arg == "--app-name");
        string appName = appIndex >= 0 && args.Length > appIndex + 1 ? args[appIndex + 1] : string.Empty;
        LoggerConstants.ApplicationName = appName;
        int versionIndex = Array.FindIndex(args, arg => arg == "--version");
        string version = versionIndex >= 0 && args.Length > versionIndex + 1 ? args[versionIndex + 1] : string.Empty;
        LoggerConstants.ApplicationVersion = version;

        // A throwaway provider is built just to resolve IDeviceId before the app exists, so it
        // must follow RegisterServices. If nothing is registered or the id is null, the user id
        // stays empty.
        using (var provider = builder.Services.BuildServiceProvider())
        {
            var deviceId = provider.GetService<IDeviceId>();
            string userId = deviceId?.GetDeviceId() ?? string.Empty;

            LoggerConstants.UserId = userId;
        }

        // This has to run after the LoggerConstants assignments above, because it reads them.
        builder.RegisterSentry();

        // Build the web application
        var app = builder.Build();

        // Development mode
        if (app.Environment.IsDevelopment())
        {
            _ = app.UseSwagger();
            _ = app.UseSwaggerUI();
        }

        // Set the URLs
        app.Urls.Add("http://localhost:26324");

        // Register the SignalR hubs
        if (Constants.IsWindows)
        {
            // Both platforms serve the same route, and only the hub implementation differs.
            _ = app.MapHub<ReporterMessageHubWindows>("/hub/reporter");
        }
        else
        {
            _ = app.MapHub<ReporterMessageHubMac>("/hub/reporter");
        }

        // Register the health check
        _ = app.MapHealthChecks("/health");

        // Run the application
        app.Run();
    }
}
