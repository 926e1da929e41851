namespace MiraDex.UseCases.Windows.UseCases.InstallationLogs;

/// <summary>
///     Response of Setup Install Log Use Case
/// </summary>
public enum InstallationLogsResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success,

    /// <summary>
    ///     File not found
    /// </summary>
    SourceDirectoryNotFound
}
