/*
 * Sends log calls to a colored console through an NLog factory that this instance creates for
 * itself. The minimum level is Trace when Constants.IsDebug is set and Info otherwise. Each Log*
 * method hands its template, values and any exception to the matching NLog method on a logger
 * named after TCategoryName. Dispose only sets a flag, whether it runs from Dispose() or from the
 * finalizer.
 */
using NLog.Config;
using NLog.Targets;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using LogLevel = NLog.LogLevel;

namespace MiraDex.Plugins.Logger;

public class ConsoleLogger<TCategoryName> : IConsoleLogger<TCategoryName>
{
    /// <summary>
    /// Comes from a LogFactory built in the constructor, so the console rule applies only here and
    /// does not change NLog's global LogManager configuration.
    /// </summary>
    private readonly NLog.Logger _logger;
    /// <summary>
    /// Once Dispose(bool) sets this, a second Dispose call or a later finalizer run does nothing.
    /// </summary>
    private bool _disposedValue;

    public ConsoleLogger()
    {
        var config = new LoggingConfiguration();

        var consoleTarget = new ColoredConsoleTarget
        {
            Layout = LoggerConstants.Layout
        };

        // Example: in a debug build a LogTrace call reaches the console; otherwise LogDebug and
        // LogTrace calls fall below the Info rule and are dropped.
        var logLevel = Constants.IsDebug ? LogLevel.Trace : LogLevel.Info;
        config.AddRule(logLevel, LogLevel.Fatal, consoleTarget);

        var logFactory = new NLog.LogFactory
        {
            Configuration = config
        };

        // The category is the namespace-qualified name of TCategoryName, so each type argument
        // gets its own named logger within this factory.
        _logger = logFactory.GetLogger(typeof(TCategoryName).FullName);
    }

    ~ConsoleLogger()
    {
        // Passes false because the finalizer runs without a caller; Dispose(bool) does the same
        // work either way.
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        // Dispose(true) has already done the cleanup, so the finalizer is suppressed and does not
        // run it again.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Each Log* method forwards unchanged: NLog fills the template's placeholders from
    /// propertyValues in order, and level filtering happens inside NLog.
    /// </summary>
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
        _logger.Error(messageTemplate, propertyValues);
    }

    public virtual void LogError(Exception exception, string messageTemplate, params object[] propertyValues)
    {
        _logger.Error(exception, messageTemplate, propertyValues);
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

    /// <summary>
    /// The disposing argument is not read, so both paths do the same work.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_disposedValue) return;

        ReleaseUnmanagedResources();

        _disposedValue = true;
    }

    private void ReleaseUnmanagedResources()
    {
    }
}
