namespace MiraDex.UseCases.Windows.UseCases.SystemInfo;

/// <summary>
///     UseCase interface of SystemInfoLogUseCase
/// </summary>
public interface ISystemInfoLogUseCase
{
    /// <summary>
    ///     Collect system info log
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<SystemInfoLogResponse> Collect(string output, CancellationToken cancellationToken = default);
}
