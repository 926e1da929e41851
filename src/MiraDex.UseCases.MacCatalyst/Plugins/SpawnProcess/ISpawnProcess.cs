/*
 * Contract for running bash with arguments: one call only awaits completion, the other returns
 * output as a string.
 */
namespace MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;

public interface ISpawnProcess
{
    Task ExecuteBash(string arguments, CancellationToken cancellationToken = default);
    Task<string> ExecuteBashReturnOutput(string arguments, CancellationToken cancellationToken = default);
}
