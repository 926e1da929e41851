namespace MiraDex.UseCases.Windows.UseCases.AppData;

/// <summary>
///     <see cref="IObvotoUseCase" />
/// </summary>
public interface IObvotoUseCase
{
    /// <summary>
    ///     Collect Obvoto Log files in AppData for debug
    /// </summary>
    /// <param name="folderPath"></param>
    /// <param name="isAddSoftDump"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<ObvotoResponse> Collect(string folderPath, bool isAddSoftDump = false,
        CancellationToken cancellationToken = default);
}

/// <summary>
///     <see cref="IObvotoUseCase" />
/// </summary>
public enum ObvotoResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success
}
