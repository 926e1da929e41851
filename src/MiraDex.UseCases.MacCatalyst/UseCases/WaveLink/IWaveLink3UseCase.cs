/*
 * Collect takes an output string and optional token, and its result is either NotFoundDirectory or
 * Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.WaveLink;

public interface IWaveLink3UseCase
{
    Task<WaveLink3Response> Collect(string output, CancellationToken cancellationToken = default);
}

public enum WaveLink3Response
{
    NotFoundDirectory,
    Success
}
