using MiraDex.Core.Extensions;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.Plugins.Logger;

/// <summary>
/// Wrapper class required to ensure we do not impact the main product.
/// </summary>
public class WindowsMiraDexLogger<TCategoryName> : ILogger<TCategoryName>
{
    private readonly IConsoleLogger<TCategoryName> _consoleLogger;
    private readonly IReporterSupportInfoLogger _supportInfoLogger;
    private readonly IReporterSentryLogger<TCategoryName> _sentryLogger;

    public WindowsMiraDexLogger(IConsoleLogger<TCategoryName> consoleLogger,
                           IReporterSupportInfoLogger supportInfoLogger,
                           IReporterSentryLogger<TCategoryName> reporterSentryLogger)
    {
        _consoleLogger = consoleLogger;
        _supportInfoLogger = supportInfoLogger;
        _sentryLogger = reporterSentryLogger;
    }

    /// <summary>
    /// The template is cleaned before every sink, the support log included.
    /// </summary>
    public void LogInformation(string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template
        messageTemplate = messageTemplate.SanitizeMessage();
        propertyValues = propertyValues.SanitizeMessage();

        // Add to the: support log
        _supportInfoLogger.AppendLine(messageTemplate);

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogInformation(messageTemplate, propertyValues);

        // And the log file
        _sentryLogger?.LogInformation(messageTemplate, propertyValues);
    }

    /// <summary>
    /// The exception is cleaned for console and Sentry. The support log receives only the template,
    /// never the exception.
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

        // Add to the: support log
        _supportInfoLogger.AppendLine(messageTemplate);

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogInformation(exception, messageTemplate, propertyValues);


        // And the log file
        _sentryLogger?.LogInformation(exception, messageTemplate, propertyValues);
    }

    /// <summary>
    /// The error goes to the support log before Sentry captures it and attaches the log files.
    /// </summary>
    public void LogError(string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template
        messageTemplate = messageTemplate.SanitizeMessage();
        propertyValues = propertyValues.SanitizeMessage();

        // Add to the: support log
        _supportInfoLogger.AppendLine(messageTemplate);

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogError(messageTemplate, propertyValues);

        // And the log file
        _sentryLogger?.LogError(messageTemplate, propertyValues);
    }

    /// <summary>
    /// The same exception object is cleaned once and shared by console and Sentry.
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

        // Add to the: support log
        _supportInfoLogger.AppendLine(messageTemplate);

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

        // Add to the: support log
        _supportInfoLogger.AppendLine(messageTemplate);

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

        // Add to the: support log
        _supportInfoLogger.AppendLine(messageTemplate);

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogWarning(exception, messageTemplate, propertyValues);


        // And the log file
        _sentryLogger?.LogWarning(exception, messageTemplate, propertyValues);
    }

    /// <summary>
    /// Debug messages skip the support log and go only to the console and file.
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
    /// Debug with an exception also skips the support log.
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
    /// Trace messages do go to the support log, unlike Debug.
    /// </summary>
    public void LogTrace(string messageTemplate, params object[] propertyValues)
    {
        // Clean the message template
        messageTemplate = messageTemplate.SanitizeMessage();
        propertyValues = propertyValues.SanitizeMessage();

        // Add to the: support log
        _supportInfoLogger.AppendLine(messageTemplate);

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogTrace(messageTemplate, propertyValues);

        // And the log file
        _sentryLogger?.LogTrace(messageTemplate, propertyValues);
    }

    /// <summary>
    /// Trace with an exception writes the template to the support log and the full exception to the
    /// other sinks.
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

        // Add to the: support log
        _supportInfoLogger.AppendLine(messageTemplate);

        // Add to console (if not null, that is intended as there are multiple calls generated from individual plugins)
        _consoleLogger?.LogTrace(exception, messageTemplate, propertyValues);


        // And the log file
        _sentryLogger?.LogTrace(exception, messageTemplate, propertyValues);
    }
}
