using MiraDex.Core.UseCases.Version;

namespace MiraDex.UseCases.Windows.UseCases.Version;

/// <summary>
///     UseCase interface for getting version of logfiles.
/// </summary>
public interface IVersionUseCase
{
    /// <summary>
    ///     Collect Obvoto Version from plugin and obvoto info
    /// </summary>
    /// <returns></returns>
    Task<CollectVersionResponse> Collect(CancellationToken cancellationToken = default);
}
