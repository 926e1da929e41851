/*
 * Collect takes an output string and optional cancellation token, and its result is either
 * FileNotFound or Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.WaveLink;

public interface IWaveLink3ConfigUseCase
{
    Task<WaveLink3ConfigResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum WaveLink3ConfigResponse
{
    FileNotFound,
    Success
}
