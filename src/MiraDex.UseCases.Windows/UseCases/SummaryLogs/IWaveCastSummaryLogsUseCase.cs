namespace MiraDex.UseCases.Windows.UseCases.SummaryLogs;

/// <summary>
///     UseCase interface of WaveCastSummaryLogs
/// </summary>
public interface IWaveCastSummaryLogsUseCase
{
    /// <summary>
    ///     Collect WaveCast summary logs
    /// </summary>
    /// <param name="outputPath"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<SummaryLogsResponse> Execute(string outputPath, CancellationToken cancellationToken = default);
}
