namespace MiraDex.UseCases.Windows.UseCases.ProgramData;

/// <summary>
///     Interface to collect Obvoto logs in ProgramData
/// </summary>
public interface IProgramDataObvotoUseCase
{
    /// <summary>
    ///     Collect Obvoto logs in ProgramData
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<ProgramDataResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of ProgramData Obvoto
/// </summary>
public enum ProgramDataResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success,

    /// <summary>
    ///     Directory not found
    /// </summary>
    DirectoryNotFound
}
