/*
 * Collect takes an output string and an optional cancellation token, and its result is either
 * DirectoryNotFound or Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.ObsLink;

public interface IObsLinkApplicationSupportUseCase
{
    Task<ObsLinkApplicationSupportResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum ObsLinkApplicationSupportResponse
{
    DirectoryNotFound,
    Success
}
