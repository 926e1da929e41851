namespace MiraDex.UseCases.Windows.UseCases.InstallationLogs;

/// <summary>
///     UseCase interface of InnoSetupLogUseCase
/// </summary>
public interface IInnoSetupLogUseCase
{
    /// <summary>
    ///     Collect Inno setup logs
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<InstallationLogsResponse> Collect(string output, CancellationToken cancellationToken = default);
}
