/*
 * Collect takes an output string and optional cancellation token, and its result enum declares
 * only one value, Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.GameCaptureHd;

public interface IGameCaptureHdLibraryPermissionsUseCase
{
    Task<GameCaptureHdLibraryPermissionsResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum GameCaptureHdLibraryPermissionsResponse
{
    Success
}
