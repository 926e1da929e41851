using MiraDex.Core.UseCases.UpdateApplication;

namespace MiraDex.UseCases.Windows.UseCases.UpdateApplication;

/// <summary>
///     Interface defining the use case for downloading an installer.
/// </summary>
public interface IDownloadInstallerUseCase
{
    /// <summary>
    ///     Executes the use case to download an installer.
    /// </summary>
    /// <param name="output">
    ///     The output directory or file path where the installer will be saved.
    /// </param>
    /// <param name="version">
    ///     The version of the installer to download.
    /// </param>
    /// <param name="downloadInstallerUrl">
    ///     The URL from which the installer will be downloaded.
    /// </param>
    /// <param name="cancellationToken">
    ///     Token used to monitor for cancellation requests.
    /// </param>
    /// <returns>
    ///     A task encoding an UpdateApplicationResponse
    /// </returns>
    Task<UpdateApplicationResponse>
        Execute(string output, string version, string downloadInstallerUrl, CancellationToken cancellationToken = default);
}
