namespace MiraDex.UseCases.Windows.UseCases.InstallationLogs;

/// <summary>
///     UseCase interface of SetupInstallLogUseCase
/// </summary>
public interface ISetupInstallLogUseCase
{
    /// <summary>
    ///     Collect Setup installation log
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<InstallationLogsResponse> Collect(string output, CancellationToken cancellationToken = default);
}
