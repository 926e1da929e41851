namespace MiraDex.Core.UseCases.UpdateApplication;

/// <summary>
/// Defines a use case for checking for application updates and retrieving version information.
/// </summary>
/// <remarks>
/// Implementations of this interface are responsible for communicating with the application update service to determine if a new version is available. The method returns a <see cref="GetVersionApplicationResponse"/> containing the result of the update check.
/// </remarks>
public interface ICheckUpdateUseCase
{
    /// <summary>
    /// Only checks for an update; downloading and installing are separate hub calls.
    /// </summary>
    Task<GetVersionApplicationResponse> Execute(CancellationToken cancellationToken = default);
}
