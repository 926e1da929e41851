/*
 * Collect takes an output string and an optional cancellation token, and its result is either
 * FileNotFound or Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.ControlCenter;

public interface IControlCenterPreferencesUseCase
{
    Task<ControlCenterPreferencesResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum ControlCenterPreferencesResponse
{
    FileNotFound,
    Success
}
