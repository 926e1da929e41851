namespace MiraDex.UseCases.Windows.UseCases.DeviceInstall;

/// <summary>
///     UseCase interface of DeviceInstallLogUseCase
/// </summary>
public interface IDeviceInstallLogUseCase
{
    /// <summary>
    ///     Collect Device Install Log
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<DeviceInstallResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of Device Install Log
/// </summary>
public enum DeviceInstallResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success,
    /// <summary>
    ///     Directory creation failed
    /// </summary>
    DirectoryCreationFailed,
    /// <summary>
    /// File not found
    /// </summary>
    FileNotFound
}
