/*
 * Contract with one asynchronous Collect call taking an output string and optional cancellation
 * token.
 */
namespace MiraDex.UseCases.MacCatalyst.UseCases.SparkleUpdateLog;

public interface ISparkleUpdateLogUseCase
{
    Task Collect(string output, CancellationToken cancellationToken = default);
}
