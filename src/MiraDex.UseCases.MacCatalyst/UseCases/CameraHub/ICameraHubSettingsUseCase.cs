/*
 * Collect takes an output string and optional cancellation token, and its result is either
 * FileNotFound or Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.CameraHub;

public interface ICameraHubSettingsUseCase
{
    Task<CameraHubSettingsResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum CameraHubSettingsResponse
{
    FileNotFound,
    Success
}
