/*
 * Logs through its own NLog factory to a rolling file and to Sentry. Every level from Trace to
 * Fatal goes to the file. For Sentry, Error and above become events, while lower levels are kept
 * only as breadcrumbs. Before forwarding, the LogError overloads add three log files and the user
 * id to the current Sentry scope, and the overload with an exception flushes the SDK afterwards.
 * Dispose shuts down and disposes the factory once.
 */
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using Sentry;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using LogLevel = NLog.LogLevel;
using Environment = System.Environment;

namespace MiraDex.Plugins.Logger;

public class ReporterSentryLogger<TCategoryName> : IReporterSentryLogger<TCategoryName>
{
    /// <summary>
    /// Owned by a private factory, so the file and Sentry rules do not touch NLog's global
    /// configuration.
    /// </summary>
    private readonly NLog.Logger _logger;
    private bool _disposedValue;

    public ReporterSentryLogger()
    {
        // Windows uses WindowsDirectory and every other OS uses MacDirectory.
        var logFileName = Path.Combine(OperatingSystem.IsWindows() ? LoggerConstants.WindowsDirectory : LoggerConstants.MacDirectory, LoggerConstants.FileName1);
        var config = new LoggingConfiguration();

        // Past FileSizeLimitBytes the file is archived with rolling numbers, keeping at most
        // MaxArchiveFiles archives; ConcurrentWrites lets several processes append to the same
        // file.
        var fileTarget = new FileTarget
        {
            FileName = logFileName,
            MaxArchiveFiles = LoggerConstants.MaxArchiveFiles,
            ArchiveNumbering = ArchiveNumberingMode.Rolling,
            ArchiveAboveSize = LoggerConstants.FileSizeLimitBytes,
            Layout = LoggerConstants.Layout,
            ConcurrentWrites = true
        };

        // Rules for mapping loggers to targets            
        config.AddRule(LogLevel.Trace, LogLevel.Fatal, fileTarget);

        // Sentry
        config.AddSentry(options =>
        {
            options.Dsn = "https://examplePublicKey@o0.ingest.sentry.io/0";
            // An event's text is the rendered message alone, while breadcrumbs use the full shared
            // layout.
            options.Layout = "${message}";
            options.BreadcrumbLayout = LoggerConstants.Layout;
            options.MinimumBreadcrumbLevel = LogLevel.Trace;
            // Example: a LogWarning call becomes only a breadcrumb, and a later LogError sends one
            // event that carries the earlier breadcrumbs.
            options.MinimumEventLevel = LogLevel.Error;
            // Tags each event with the NLog logger name, which is the full name of TCategoryName.
            options.AddTag("logger", "${logger}");
            options.Release = LoggerConstants.ApplicationName + "@" + LoggerConstants.ApplicationVersion;
            options.Environment = Constants.IsDebug ? LoggerConstants.DevelopmentEnvironment : LoggerConstants.ProductionEnvironment;

            // When User is null here, no id is set at startup; SetupSendAttachments sets it on the
            // scope before each error.
            if (options.User != null)
            {
                options.User.Id = LoggerConstants.UserId;
            }
        });

        var logFactory = new NLog.LogFactory
        {
            Configuration = config
        };

        _logger = logFactory.GetLogger(typeof(TCategoryName).FullName);
    }

    ~ReporterSentryLogger()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public virtual void LogInformation(string messageTemplate, params object[] propertyValues)
    {
        _logger.Info(messageTemplate, propertyValues);
    }

    public virtual void LogInformation(Exception exception, string messageTemplate, params object[] propertyValues)
    {
        _logger.Info(exception, messageTemplate, propertyValues);
    }

    public virtual void LogError(string messageTemplate, params object[] propertyValues)
    {
        // Runs before the log call so the event built from it already has the attachments and user
        // id.
        SetupSendAttachments();

        _logger.Error(messageTemplate, propertyValues);
    }

    public virtual void LogError(Exception exception, string messageTemplate, params object[] propertyValues)
    {
        SetupSendAttachments();

        _logger.Error(exception, messageTemplate, propertyValues);

        // Blocks until queued events are sent or the flush times out, so the event leaves before
        // the method returns.
        SentrySdk.Flush();
    }

    public virtual void LogWarning(string messageTemplate, params object[] propertyValues)
    {
        _logger.Warn(messageTemplate, propertyValues);
    }

    public virtual void LogWarning(Exception exception, string messageTemplate, params object[] propertyValues)
    {
        _logger.Warn(exception, messageTemplate, propertyValues);
    }

    public virtual void LogDebug(string messageTemplate, params object[] propertyValues)
    {
        _logger.Debug(messageTemplate, propertyValues);
    }

    public virtual void LogDebug(Exception exception, string messageTemplate, params object[] propertyValues)
    {
        _logger.Debug(exception, messageTemplate, propertyValues);
    }

    public virtual void LogTrace(string messageTemplate, params object[] propertyValues)
    {
        _logger.Trace(messageTemplate, propertyValues);
    }

    public virtual void LogTrace(Exception exception, string messageTemplate, params object[] propertyValues)
    {
        _logger.Trace(exception, messageTemplate, propertyValues);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Guards the factory shutdown so it runs at most once.
        if (_disposedValue) return;

        ReleaseUnmanagedResources();

        _disposedValue = true;
    }

    private void SetupSendAttachments()
    {
        // Changes the current scope, so the attachments and id also go with any later event sent
        // from that scope.
        SentrySdk.ConfigureScope(scope =>
        {
            scope.AddAttachment(LoggerConstants.ReporterLogFilePath1);
            scope.AddAttachment(LoggerConstants.ReporterLogFilePath2);
            scope.AddAttachment(LoggerConstants.ReporterLogFilePath3);
            scope.User.Id = LoggerConstants.UserId;
        });
    }

    private void ReleaseUnmanagedResources()
    {
        // Shut down the logger
        _logger.Factory.Shutdown();

        // Dispose the logger instance
        _logger.Factory.Dispose();
    }
}
