/*
 * Contract with one asynchronous Collect call taking an output string and optional cancellation
 * token.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.CrashLogs;

public interface IUserCrashReporterUseCase
{
    Task Collect(string output, CancellationToken cancellationToken = default);
}
