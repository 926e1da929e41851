/*
 * Collect takes an output string and an optional cancellation token, and its result is either
 * FileNotFound or Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.GameCaptureHd;

public interface IGameCaptureHdPreferencesUseCase
{
    Task<GameCaptureHdPreferencesResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum GameCaptureHdPreferencesResponse
{
    FileNotFound,
    Success
}
