/*
 * Collect takes an output string and an optional cancellation token, and its result is either
 * DirectoryNotFound or Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.GameCaptureHd;

public interface IGameCaptureHdLibraryStructureUseCase
{
    Task<GameCaptureHdLibraryStructureResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum GameCaptureHdLibraryStructureResponse
{
    DirectoryNotFound,
    Success
}
