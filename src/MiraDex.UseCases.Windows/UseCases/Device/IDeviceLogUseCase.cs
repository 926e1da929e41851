namespace MiraDex.UseCases.Windows.UseCases.Device;

/// <summary>
///     UseCase interface of DeviceLogUseCase
/// </summary>
public interface IDeviceLogUseCase
{
    /// <summary>
    ///     Collect Device Log
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<DeviceLogResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of DeviceLogUseCase
/// </summary>
public enum DeviceLogResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success
}
