namespace MiraDex.UseCases.Windows.UseCases.SystemInfo;

/// <summary>
///     Response of system info log
/// </summary>
public enum SystemInfoLogResponse
{
    /// <summary>
    ///     Create file failed
    /// </summary>
    FileCreatedFailed,

    /// <summary>
    ///     Success
    /// </summary>
    Success
}
