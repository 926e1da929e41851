/*
 * Collect takes an output string and optional cancellation token, and its result is either
 * FileNotFound or Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.WaveLink;

public interface IWaveLinkSettingsUseCase
{
    Task<WaveLinkSettingsResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum WaveLinkSettingsResponse
{
    FileNotFound,
    Success
}
