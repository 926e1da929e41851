namespace MiraDex.UseCases.Windows.UseCases.Sentry;

/// <summary>
///     Interface to collect logs for sentry service
/// </summary>
public interface ISentryUseCase
{
    /// <summary>
    ///     Collect logs for sentry service
    /// </summary>
    /// <param name="tempPath"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<string> Collect(string tempPath, CancellationToken cancellationToken = default);
}
