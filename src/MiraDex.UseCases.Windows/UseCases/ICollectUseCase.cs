using MiraDex.Core;
using MiraDex.Core.UseCases;
using MiraDex.Core.WebSocket;

namespace MiraDex.UseCases.Windows.UseCases;

/// <summary>
///     Interface to collect logs
/// </summary>
public interface ICollectUseCase
{
    /// <summary>
    ///     Collect logs
    /// </summary>
    /// <param name="listUseCaseNeedToCollect"></param>
    /// <param name="isBsodDumps"></param>
    /// <param name="progress"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<CollectUseCaseResponse> Execute(List<CollectStateEnum> listUseCaseNeedToCollect, bool isBsodDumps,
        IProgress<ProgressReport<CollectStateEnum>> progress = null, CancellationToken cancellationToken = default);
}
