namespace MiraDex.UseCases.Windows.UseCases.InstalledUpdates;

/// <summary>
///     Interface for collecting installed updates
/// </summary>
public interface IInstalledUpdatesUseCase
{
    /// <summary>
    ///     Collect installed updates
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<InstalledUpdatesResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of installed updates
/// </summary>
public enum InstalledUpdatesResponse
{
    /// <summary>
    ///     Create file failed
    /// </summary>
    CreateFileFailed,

    /// <summary>
    ///     Success
    /// </summary>
    Success
}
