namespace MiraDex.UseCases.Windows.UseCases.AppData;

/// <summary>
///     Interface to collect stream labs obs logs
/// </summary>
public interface IStreamLabsObsUseCase
{
    /// <summary>
    ///     Collect stream labs obs logs
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns>StreamLabsObsResponse</returns>
    Task<StreamLabsObsResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of IStreamLabsObsUseCase
/// </summary>
public enum StreamLabsObsResponse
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
