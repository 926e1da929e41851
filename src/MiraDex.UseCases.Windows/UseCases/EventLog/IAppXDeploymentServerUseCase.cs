namespace MiraDex.UseCases.Windows.UseCases.EventLog;

/// <summary>
///     UseCase interface of AppXDeploymentServerEventLogUseCase
/// </summary>
public interface IAppXDeploymentServerUseCase
{
    /// <summary>
    ///     Collect AppXDeploymentServer event log
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<AppXDeploymentServerUseCaseResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of AppXDeploymentServerEventLogUseCase
/// </summary>
public enum AppXDeploymentServerUseCaseResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success
}
