namespace MiraDex.UseCases.Windows.UseCases.InstalledApplications;

/// <summary>
///     Interface to collect InstalledApplications64
/// </summary>
public interface IInstalledApplicationsList64BitUseCase
{
    /// <summary>
    ///     Collect InstalledApplicationsList64Bit
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<InstalledApplicationsListResponse> Collect(string output, CancellationToken cancellationToken = default);
}
