namespace MiraDex.UseCases.Windows.UseCases.Minidump;

/// <summary>
///     Interface for collecting minidumps
/// </summary>
public interface IMinidumpUseCase
{
    /// <summary>
    ///     Collect minidumps
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<MinidumpResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of minidump
/// </summary>
public enum MinidumpResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success,

    /// <summary>
    ///     Directory not found
    /// </summary>
    DirectoryNotFound,

    /// <summary>
    ///     File not found
    /// </summary>
    FileNotFound
}
