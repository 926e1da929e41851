namespace MiraDex.UseCases.Windows.UseCases.EventLog;

/// <summary>
///     UseCase interface of AppxPackagingOMLogUseCase
/// </summary>
public interface IAppxPackagingOMUseCase
{
    /// <summary>
    ///     Collect AppxPackagingOM event log
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<AppxPackagingOMResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of AppxPackagingOMLogUseCase
/// </summary>
public enum AppxPackagingOMResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success
}
