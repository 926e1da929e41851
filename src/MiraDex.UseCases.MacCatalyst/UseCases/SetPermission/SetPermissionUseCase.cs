/*
 * Gives every user read, write and execute rights on the output folder and everything inside it by
 * running chmod -R 0777 through bash.
 */
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;

namespace MiraDex.UseCases.MacCatalyst.UseCases.SetPermission;

public class SetPermissionUseCase : ISetPermissionUseCase
{
    private readonly ILogger<SetPermissionUseCase> _logger;
    private readonly ISpawnProcess _spawnProcess;

    public SetPermissionUseCase(ILogger<SetPermissionUseCase> logger, ISpawnProcess spawnProcess)
    {
        _logger = logger;
        _spawnProcess = spawnProcess;
    }

    public async Task Execute(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Set permission...");

        cancellationToken.ThrowIfCancellationRequested();

        // Each inner single quote becomes '\'' so the whole output path stays one quoted argument.
        var command = $"/bin/chmod -R 0777 '{output?.Replace("'", "'\\''")}'";
        await _spawnProcess.ExecuteBash(command, cancellationToken);

        _logger.LogInformation("Set permission end!");
    }
}
