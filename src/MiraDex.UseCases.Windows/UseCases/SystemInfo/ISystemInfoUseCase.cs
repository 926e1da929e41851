namespace MiraDex.UseCases.Windows.UseCases.SystemInfo;

/// <summary>
///     Interface to collect system information
/// </summary>
public interface ISystemInfoUseCase
{
    /// <summary>
    ///     Collect system info
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<SystemInfoResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of system info
/// </summary>
public enum SystemInfoResponse
{
    /// <summary>
    ///     Create file failed
    /// </summary>
    FileCreatedFailed,

    /// <summary>
    ///     Success
    /// </summary>
    Success
}
