/*
 * Collect takes an output string and an optional cancellation token, and its result is either
 * FileNotFound or Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.StreamDeck;

public interface IStreamDeckPreferencesUseCase
{
    Task<StreamDeckPreferencesResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum StreamDeckPreferencesResponse
{
    FileNotFound,
    Success
}
