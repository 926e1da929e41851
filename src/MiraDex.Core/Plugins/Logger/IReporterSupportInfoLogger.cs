namespace MiraDex.Core.Plugins.Logger;

/// <summary>
/// Defines a contract for logging support information to a specified file, typically used for diagnostics or support
/// scenarios.
/// </summary>
/// <remarks>
/// Implementations of this interface are responsible for managing the output file and appending log entries as
/// needed. The interface is suitable for scenarios where support or diagnostic data needs to be collected and
/// persisted, such as application troubleshooting or customer support workflows. Initialization must be performed
/// before appending lines to ensure the log file is properly set. Thread safety and file locking behavior depend on the
/// specific implementation.
/// </remarks>
public interface IReporterSupportInfoLogger
{
    /// <summary>
    /// Must be called before AppendLine, because it sets the file that later lines are written to.
    /// </summary>
    void Initialize(string filePath);
    
    /// <summary>
    /// Each call adds one line to the file given to Initialize; the order of calls is the order in
    /// the file.
    /// </summary>
    void AppendLine(string value);
}
