/*
 * Collect takes an output string and optional token, and its result is either NotFoundDirectory or
 * Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.StudioLog;

public interface IStudioLogUseCase
{
    Task<StudioLogResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum StudioLogResponse
{
    NotFoundDirectory,
    Success
}
