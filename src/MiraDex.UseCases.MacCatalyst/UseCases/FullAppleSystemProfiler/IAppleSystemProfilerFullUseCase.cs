/*
 * Contract with one asynchronous Collect call taking an output string and optional cancellation
 * token.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.FullAppleSystemProfiler;

public interface IAppleSystemProfilerFullUseCase
{
    Task Collect(string output, CancellationToken cancellationToken = default);
}
