/*
 * Collect takes an output string and optional cancellation token, and returns a string.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.Sentry;

public interface ISentryUseCase
{
    Task<string> Collect(string output, CancellationToken cancellationToken = default);
}
