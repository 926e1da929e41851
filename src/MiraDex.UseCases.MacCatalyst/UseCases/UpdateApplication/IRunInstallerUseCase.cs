/*
 * Contract whose Execute call takes an installer path and optional cancellation token, and returns
 * an update-application response.
 */
using MiraDex.Core.UseCases.UpdateApplication;

namespace MiraDex.UseCases.MacCatalyst.UseCases.UpdateApplication;

public interface IRunInstallerUseCase
{
    Task<UpdateApplicationResponse> Execute(
        string installerPath,
        CancellationToken cancellationToken = default);
}
