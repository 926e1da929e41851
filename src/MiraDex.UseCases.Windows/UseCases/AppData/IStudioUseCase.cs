namespace MiraDex.UseCases.Windows.UseCases.AppData;

/// <summary>
///     Interface to collect Studio logs
/// </summary>
public interface IStudioUseCase
{
    /// <summary>
    ///     Collect Studio logs
    /// </summary>
    /// <param name="output"></param>
    /// <param name="isCrashDumps"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<StudioResponse> Collect(string output, bool isCrashDumps = false, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of IStudioUseCase
/// </summary>
public enum StudioResponse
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
