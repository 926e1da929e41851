namespace MiraDex.UseCases.Windows.UseCases.USBTree;

/// <summary>
///     UseCase interface of UsbTreeViewUseCase
/// </summary>
public interface IUsbTreeViewUseCase
{
    /// <summary>
    ///     Collect USBTreeView logs
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<UsbTreeResponse> Collect(string output, CancellationToken cancellationToken = default);
}
