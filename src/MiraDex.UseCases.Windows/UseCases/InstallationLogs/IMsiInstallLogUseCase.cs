namespace MiraDex.UseCases.Windows.UseCases.InstallationLogs;

/// <summary>
///     Interface to collect Msi installation logs
/// </summary>
public interface IMsiInstallLogUseCase
{
    /// <summary>
    ///     Collect Msi installation logs
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<InstallationLogsResponse> Collect(string output, CancellationToken cancellationToken = default);
}
