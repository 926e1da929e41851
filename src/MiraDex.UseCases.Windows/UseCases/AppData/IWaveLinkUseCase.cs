namespace MiraDex.UseCases.Windows.UseCases.AppData;

/// <summary>
///     Interface to collect Wave Link logs
/// </summary>
public interface IWaveLinkUseCase
{
    /// <summary>
    ///     Collect Wave Link logs
    /// </summary>
    /// <param name="output"></param>
    /// <param name="isCrashDumps"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<WaveLinkResponse> Collect(string output, bool isCrashDumps = false, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of IWaveLinkUseCase
/// </summary>
public enum WaveLinkResponse
{
    /// <summary>
    ///     File not found
    /// </summary>
    DirectoryNotFound,

    /// <summary>
    ///     Success
    /// </summary>
    Success
}
