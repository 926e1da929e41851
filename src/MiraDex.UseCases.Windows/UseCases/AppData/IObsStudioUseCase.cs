namespace MiraDex.UseCases.Windows.UseCases.AppData;

/// <summary>
///     Interface to collect obs studio logs
/// </summary>
public interface IObsStudioUseCase
{
    /// <summary>
    ///     Collect obs studio logs
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<ObsStudioResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     <see cref="IObsStudioUseCase" />
/// </summary>
public enum ObsStudioResponse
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
