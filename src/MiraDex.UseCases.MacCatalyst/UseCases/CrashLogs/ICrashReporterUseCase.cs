/*
 * Collect takes an output string and optional cancellation token, and its result is either
 * NotFoundDirectory or Success.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.CrashLogs;

public interface ICrashReporterUseCase
{
    Task<CrashReporterResponse> Collect(string output, CancellationToken cancellationToken = default);
}

public enum CrashReporterResponse
{
    NotFoundDirectory,
    Success
}
