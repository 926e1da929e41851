using MiraDex.Core.UseCases.UpdateApplication;

namespace MiraDex.UseCases.Windows.UseCases.UpdateApplication;

/// <summary>
///     Use-case contract for executing an installer file.
/// </summary>
public interface IRunInstallerUseCase
{
    /// <summary>
    ///     Executes the specified installer.
    /// </summary>
    /// <param name="installerPath">
    ///     Fully qualified path to the installer executable to run.
    /// </param>
    /// <param name="cancellationToken">
    ///     Token used to monitor for cancellation requests.
    /// </param>
    /// <returns>
    ///     Returns Response containing a status or result value describing the outcome.
    /// </returns>
    Task<UpdateApplicationResponse> Execute(string installerPath, CancellationToken cancellationToken = default);
}
