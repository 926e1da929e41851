namespace MiraDex.UseCases.Windows.UseCases.USBTree;

/// <summary>
///     UseCase interface of UsbTree
/// </summary>
public interface IUsbTreeUseCase
{
    /// <summary>
    ///     Collect USBTree logs
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<UsbTreeResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of USBTree
/// </summary>
public enum UsbTreeResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success,

    /// <summary>
    ///     Create file failed
    /// </summary>
    FileCreatedFailed,

    /// <summary>
    ///     Execution file is not found
    /// </summary>
    ExecutionFileNotFound
}
