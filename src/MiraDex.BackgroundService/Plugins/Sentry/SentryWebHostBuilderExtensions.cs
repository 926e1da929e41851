using MiraDex.Core.Plugins.Logger;
using Sentry;

namespace MiraDex.Plugins.Sentry;

/// <summary>
/// Error reporting of the service through Sentry.AspNetCore.
/// </summary>
public static class SentryWebHostBuilderExtensions
{
    /// <summary>
    /// Reports errors under the release and user given. A DSN that Sentry cannot take (the
    /// placeholder the code ships with) leaves error reporting off, so the service still starts.
    /// </summary>
    public static IWebHostBuilder AddSentry(this IWebHostBuilder webHostBuilder, string release, string userId, bool isDevelopment)
    {
        if (!Uri.TryCreate(LoggerConstants.SentryDsn, UriKind.Absolute, out _))
        {
            return webHostBuilder;
        }

        return webHostBuilder.UseSentry(options =>
        {
            options.Dsn = LoggerConstants.SentryDsn;
            options.Release = release;
            options.Environment = isDevelopment ? LoggerConstants.DevelopmentEnvironment : LoggerConstants.ProductionEnvironment;
            options.TracesSampleRate = LoggerConstants.TracesSampleRate;
            options.ProfilesSampleRate = LoggerConstants.ProfilesSampleRate;
            options.SetBeforeSend(sentryEvent =>
            {
                sentryEvent.User = new SentryUser { Id = userId };
                return sentryEvent;
            });
        });
    }
}
