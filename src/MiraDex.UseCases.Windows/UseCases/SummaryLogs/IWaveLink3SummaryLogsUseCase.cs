namespace MiraDex.UseCases.Windows.UseCases.SummaryLogs;

/// <summary>
///     UseCase interface of WaveLink3SummaryLogs
/// </summary>
public interface IWaveLink3SummaryLogsUseCase
{
    /// <summary>
    ///     Collect WaveLink summary logs
    /// </summary>
    /// <param name="outputPath"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<SummaryLogsResponse> Execute(string outputPath, CancellationToken cancellationToken = default);
}
