namespace MiraDex.UseCases.Windows.UseCases.InstalledApplications;

/// <summary>
///     UseCase interface of InstalledApplicationsList
/// </summary>
public interface IInstalledApplicationsListUseCase
{
    /// <summary>
    ///     Collect Installed Applications List
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<InstalledApplicationsListResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of IInstalledApplicationsListUseCase
/// </summary>
public enum InstalledApplicationsListResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success
}
