namespace MiraDex.UseCases.Windows.UseCases.ProgramData;

/// <summary>
///     Interface to collect XSplit logs in ProgramData
/// </summary>
public interface IProgramDataXSplitUseCase
{
    /// <summary>
    ///     Collect XSplit logs in ProgramData
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<ProgramDataResponse> Collect(string output, CancellationToken cancellationToken = default);
}
