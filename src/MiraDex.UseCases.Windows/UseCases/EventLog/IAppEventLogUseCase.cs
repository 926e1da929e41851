namespace MiraDex.UseCases.Windows.UseCases.EventLog;

/// <summary>
///     UseCase interface of AppEventLogUseCase
/// </summary>
public interface IAppEventLogUseCase
{
    /// <summary>
    ///     Collect Application event log
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<AppEventLogResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of AppEventLogUseCase
/// </summary>
public enum AppEventLogResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success
}
