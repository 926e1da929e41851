namespace MiraDex.Core.UseCases.UpdateApplication;

/// <summary>
/// Specifies the possible outcomes for attempting to update the application.
/// </summary>
/// <remarks>
/// Use this enumeration to determine whether an update operation succeeded, failed, or
/// was unable to proceed due to missing components. Handle each value appropriately
/// to provide clear feedback or guidance to users or calling code.
/// </remarks>
public enum UpdateApplicationResponse
{
    Success,
    Failed,
    /// <summary>
    /// Distinct from Failed: the installer executable was not found, so the update was never
    /// started.
    /// </summary>
    ExecutionFileNotFound,
    DownloadInstallerError,
    DownloadInstallerFailure,
    RunInstallerError,
    InstallerNotFound
}
