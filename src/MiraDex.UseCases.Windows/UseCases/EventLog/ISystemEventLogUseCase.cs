namespace MiraDex.UseCases.Windows.UseCases.EventLog;

/// <summary>
///     UseCase interface of SystemEventLogUseCase
/// </summary>
public interface ISystemEventLogUseCase
{
    /// <summary>
    ///     Collect System event log
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<SystemEventLogResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of SystemEventLogUseCase
/// </summary>
public enum SystemEventLogResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success
}
