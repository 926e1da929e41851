/*
 * Contract with one asynchronous Collect call taking an output string and optional cancellation
 * token.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.CrashLogs;

public interface IDiagnosticReportsUseCase
{
    Task Collect(string output, CancellationToken cancellationToken = default);
}
