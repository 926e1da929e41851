namespace MiraDex.Core.Plugins.Logger;

/// <summary>
/// Provides a contract for logging application messages and exceptions at various severity levels.
/// </summary>
/// <remarks>
/// The ILogger interface enables consistent logging across different parts of an application, supporting common log levels such as information, warning, error, debug, and trace. Message templates support placeholders that are replaced by corresponding property values, allowing for structured and meaningful log entries. This interface is typically implemented by logging frameworks or custom logging providers to facilitate diagnostics, monitoring, and troubleshooting. All methods are thread-safe when implemented accordingly. These logging methods are designed for scenarios where operational visibility is required, such as production monitoring, error reporting, and debugging application behavior. This interface is mainly used for Desktop-Applications.
/// </remarks>
public interface ILogger
{
    /// <summary>
    /// Placeholders in the template are filled in order from propertyValues, so the count and order
    /// of arguments must match the template.
    /// </summary>
    void LogInformation(string messageTemplate, params object[] propertyValues);
    
    /// <summary>
    /// Overloads taking an exception record it alongside the message, so pass the exception here
    /// rather than formatting it into the text.
    /// </summary>
    void LogInformation(Exception exception, string messageTemplate, params object[] propertyValues);

    /// <summary>
    /// Error level is for failures; the exception overload keeps the stack trace with the entry.
    /// </summary>
    void LogError(string messageTemplate, params object[] propertyValues);
    
    void LogError(Exception exception, string messageTemplate, params object[] propertyValues);

    void LogWarning(string messageTemplate, params object[] propertyValues);
    
    void LogWarning(Exception exception, string messageTemplate, params object[] propertyValues);

    /// <summary>
    /// Debug and Trace levels carry detail that is useful while diagnosing and less so in normal
    /// runs.
    /// </summary>
    void LogDebug(string messageTemplate, params object[] propertyValues);
    
    void LogDebug(Exception exception, string messageTemplate, params object[] propertyValues);

    /// <summary>
    /// Trace is the most detailed level offered here.
    /// </summary>
    void LogTrace(string messageTemplate, params object[] propertyValues);
    
    void LogTrace(Exception exception, string messageTemplate, params object[] propertyValues);
}
