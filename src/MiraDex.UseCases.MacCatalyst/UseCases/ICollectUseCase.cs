/*
 * Contract that runs the listed collect states and returns a single CollectUseCaseResponse.
 * Progress is reported as reports typed by collect state. The progress argument defaults to null,
 * so callers may leave it out.
 */
using MiraDex.Core;
using MiraDex.Core.UseCases;
using MiraDex.Core.WebSocket;

namespace MiraDex.UseCases.MacCatalyst.UseCases;

public interface ICollectUseCase
{
    Task<CollectUseCaseResponse> Execute(
        List<CollectStateEnum> listUseCaseNeedToCollect,
        IProgress<ProgressReport<CollectStateEnum>> progress = null,
        CancellationToken cancellationToken = default);
}
