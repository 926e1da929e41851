namespace MiraDex.UseCases.Windows.UseCases.AppData;

/// <summary>
///     Interface to collect Wave Cast logs
/// </summary>
public interface IWaveCastUseCase
{
    /// <summary>
    ///     Collect Wave Cast logs
    /// </summary>
    /// <param name="output"></param>
    /// <param name="isCrashDumps"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<WaveCastResponse> Collect(string output, bool isCrashDumps = false, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of IWaveCastUseCase
/// </summary>
public enum WaveCastResponse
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
