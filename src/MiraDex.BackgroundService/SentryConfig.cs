namespace MiraDex.BackgroundService;

using System.Reflection;
using MiraDex.Core.Plugins.Logger;
using Plugins.Sentry;

/// <summary>
/// SentryConfig
/// </summary>
public static class SentryConfig
{
    /// <summary>
    /// Register Sentry
    /// </summary>
    /// <param name="webApplicationBuilder">WebApplicationBuilder</param>
    public static void RegisterSentry(this WebApplicationBuilder webApplicationBuilder)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var assemblyVersion = assembly.GetName().Version;

        if (string.IsNullOrEmpty(LoggerConstants.ApplicationName))
        {
            LoggerConstants.ApplicationName = "reporter-service";
        }

        if (string.IsNullOrEmpty(LoggerConstants.ApplicationVersion))
        {
            LoggerConstants.ApplicationVersion = assemblyVersion?.ToString(4) ?? string.Empty;
        }

        string userId = LoggerConstants.UserId;
        string releaseName = $"{LoggerConstants.ApplicationName}@{LoggerConstants.ApplicationVersion}";

        // The development flag is passed through so that Sentry can tell development runs from
        // others.
        bool isDevelopment = webApplicationBuilder.Environment.IsDevelopment();
        webApplicationBuilder.WebHost.AddSentry(releaseName, userId, isDevelopment);
    }
}
