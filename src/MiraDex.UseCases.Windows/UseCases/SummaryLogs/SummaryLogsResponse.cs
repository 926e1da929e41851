namespace MiraDex.UseCases.Windows.UseCases.SummaryLogs;

/// <summary>
///     Response of Summary Logs
/// </summary>
public enum SummaryLogsResponse
{
    /// <summary>
    ///     Log file not found
    /// </summary>
    LogFileNotFound,

    /// <summary>
    ///     Success
    /// </summary>
    Success
}
