using MiraDex.Core.Extensions;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.Plugins.Logger;

/// <summary>
/// Wrapper class required to ensure we do not impact the main product.
/// </summary>
public class MacMiraDexLogger<TCategoryName> : ILogger<TCategoryName>
{
    private readonly IConsoleLogger<TCategoryName> _consoleLogger;
    private readonly IReporterSentryLogger<TCategoryName> _sentryLogger;

    public MacMiraDexLogger(IConsoleLogger<TCategoryName> consoleLogger,
                           IReporterSentryLogger<TCategoryName> reporterSentryLogger)
    {
        _consoleLogger = consoleLogger;
        _sentryLogger = reporterSentryLogger;
    }

    /// <summary>
    /// Cleans the template and the values once, so both sinks receive the same cleaned text.
    /// </summary>
    public void LogInformation(string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template
        messageTemplate = messageTemplate.SanitizeMessage();
        // Values are cleaned too, since they are merged into the message at render time.
        propertyValues = propertyValues.SanitizeMessage();

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogInformation(messageTemplate, propertyValues);

        // And the log file
        _sentryLogger?.LogInformation(messageTemplate, propertyValues);
    }

    /// <summary>
    /// Only a non-null exception is cleaned. A null exception passes through unchanged.
    /// </summary>
    public void LogInformation(Exception exception, string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template and exception
        if (exception != null)
        {
            exception = exception.SanitizeException();
        }

        messageTemplate = messageTemplate.SanitizeMessage();
        propertyValues = propertyValues.SanitizeMessage();

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogInformation(exception, messageTemplate, propertyValues);


        // And the log file
        _sentryLogger?.LogInformation(exception, messageTemplate, propertyValues);
    }

    /// <summary>
    /// Both sinks receive the error. The Sentry logger attaches the log files before the event is
    /// created.
    /// </summary>
    public void LogError(string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template
        messageTemplate = messageTemplate.SanitizeMessage();
        propertyValues = propertyValues.SanitizeMessage();

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogError(messageTemplate, propertyValues);

        // And the log file
        _sentryLogger?.LogError(messageTemplate, propertyValues);
    }

    /// <summary>
    /// The exception is cleaned before any sink sees it, so Sentry never receives the raw
    /// exception.
    /// </summary>
    public void LogError(Exception exception, string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template and exception
        if (exception != null)
        {
            exception = exception.SanitizeException();
        }

        messageTemplate = messageTemplate.SanitizeMessage();
        propertyValues = propertyValues.SanitizeMessage();

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogError(exception, messageTemplate, propertyValues);


        // And the log file
        _sentryLogger?.LogError(exception, messageTemplate, propertyValues);
    }

    /// <summary>
    /// Same flow as LogInformation, at warning level.
    /// </summary>
    public void LogWarning(string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template
        messageTemplate = messageTemplate.SanitizeMessage();
        propertyValues = propertyValues.SanitizeMessage();

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogWarning(messageTemplate, propertyValues);

        // And the log file
        _sentryLogger?.LogWarning(messageTemplate, propertyValues);
    }

    /// <summary>
    /// A null exception is allowed and passes through without cleaning.
    /// </summary>
    public void LogWarning(Exception exception, string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template and exception
        if (exception != null)
        {
            exception = exception.SanitizeException();
        }

        messageTemplate = messageTemplate.SanitizeMessage();
        propertyValues = propertyValues.SanitizeMessage();

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogWarning(exception, messageTemplate, propertyValues);


        // And the log file
        _sentryLogger?.LogWarning(exception, messageTemplate, propertyValues);
    }

    /// <summary>
    /// Console output of Debug depends on the build type. The file always records it.
    /// </summary>
    public void LogDebug(string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template
        messageTemplate = messageTemplate.SanitizeMessage();
        propertyValues = propertyValues.SanitizeMessage();

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogDebug(messageTemplate, propertyValues);

        // And the log file
        _sentryLogger?.LogDebug(messageTemplate, propertyValues);
    }

    /// <summary>
    /// Same cleaning order as the other exception overloads.
    /// </summary>
    public void LogDebug(Exception exception, string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template and exception
        if (exception != null)
        {
            exception = exception.SanitizeException();
        }

        messageTemplate = messageTemplate.SanitizeMessage();
        propertyValues = propertyValues.SanitizeMessage();

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogDebug(exception, messageTemplate, propertyValues);


        // And the log file
        _sentryLogger?.LogDebug(exception, messageTemplate, propertyValues);
    }

    /// <summary>
    /// The file and breadcrumbs get Trace in every build. The console shows it only in debug
    /// builds.
    /// </summary>
    public void LogTrace(string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template
        messageTemplate = messageTemplate.SanitizeMessage();
        propertyValues = propertyValues.SanitizeMessage();

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogTrace(messageTemplate, propertyValues);

        // And the log file
        _sentryLogger?.LogTrace(messageTemplate, propertyValues);
    }

    /// <summary>
    /// A null exception is allowed and is passed to both sinks unchanged.
    /// </summary>
    public void LogTrace(Exception exception, string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template and exception
        if (exception != null)
        {
            exception = exception.SanitizeException();
        }

        messageTemplate = messageTemplate.SanitizeMessage();
        propertyValues = propertyValues.SanitizeMessage();

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogTrace(exception, messageTemplate, propertyValues);


        // And the log file
        _sentryLogger?.LogTrace(exception, messageTemplate, propertyValues);
    }
}
