namespace MiraDex.UseCases.Windows.UseCases.SummaryLogs;

/// <summary>
///     UseCase interface of StudioSummaryLogs
/// </summary>
public interface IStudioSummaryLogsUseCase
{
    /// <summary>
    ///     Collect Studio summary logs
    /// </summary>
    /// <param name="outputPath"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<SummaryLogsResponse> Execute(string outputPath, CancellationToken cancellationToken = default);
}
