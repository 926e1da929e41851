/*
 * Writes the output of launchctl list into LaunchServices.log under the output path by running it
 * through bash. Unlike the ioreg collector, it does not check that the file was written.
 */
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;

namespace MiraDex.UseCases.MacCatalyst.UseCases.LaunchTask;

public class LaunchServicesUseCase : ILaunchServicesUseCase
{
    /// <summary>
    /// The logger category is the interface type, not the class.
    /// </summary>
    private readonly ILogger<ILaunchServicesUseCase> _logger;

    private readonly ISpawnProcess _spawnProcess;

    public LaunchServicesUseCase(ILogger<ILaunchServicesUseCase> logger, ISpawnProcess spawnProcess)
    {
        _logger = logger;
        _spawnProcess = spawnProcess;
    }

    public async Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Launch Services...");
        cancellationToken.ThrowIfCancellationRequested();

        var command = $"launchctl list > '{output?.Replace("'", "'\\''")}/LaunchServices.log'";

        await _spawnProcess.ExecuteBash(command, cancellationToken);

        _logger.LogInformation("Collect Launch Services end!");
    }
}
