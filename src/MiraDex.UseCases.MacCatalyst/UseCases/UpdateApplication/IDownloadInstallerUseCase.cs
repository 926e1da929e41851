/*
 * Contract whose Execute call takes an output string, a version and a download URL, plus an
 * optional cancellation token, and returns an update-application response.
 */
using MiraDex.Core.UseCases.UpdateApplication;

namespace MiraDex.UseCases.MacCatalyst.UseCases.UpdateApplication;

public interface IDownloadInstallerUseCase
{
    Task<UpdateApplicationResponse> Execute(
        string output,
        string version,
        string downloadInstallerUrl,
        CancellationToken cancellationToken = default);
}
