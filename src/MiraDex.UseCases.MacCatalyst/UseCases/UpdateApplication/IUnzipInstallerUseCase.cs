/*
 * Contract whose Execute call takes an output string, a version and an optional cancellation
 * token, and returns an update-application response.
 */
using MiraDex.Core.UseCases.UpdateApplication;

namespace MiraDex.UseCases.MacCatalyst.UseCases.UpdateApplication;

public interface IUnzipInstallerUseCase
{
    Task<UpdateApplicationResponse> Execute(
        string output,
        string version,
        CancellationToken cancellationToken = default);
}
