/*
 * Dumps the I/O Registry with ioreg -l through bash into a file named ioreg under the output path,
 * then checks that the file exists. A missing file is only logged as a warning; nothing is thrown
 * or returned.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;

namespace MiraDex.UseCases.MacCatalyst.UseCases.Ioreg;

public class IoregUseCase : IIoregUseCase
{
    private readonly ILogger<IoregUseCase> _logger;
    private readonly ISpawnProcess _spawnProcess;
    private readonly IFileSystem _fileSystem;

    public IoregUseCase(ILogger<IoregUseCase> logger, ISpawnProcess spawnProcess, IFileSystem fileSystem)
    {
        _logger = logger;
        _spawnProcess = spawnProcess;
        _fileSystem = fileSystem;
    }


    public async Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect ioreg...");
        cancellationToken.ThrowIfCancellationRequested();

        // Uses the same single-quote escaping as the other shell collectors: each ' in output
        // becomes '\'' so the path stays a single quoted argument.
        var command = $"ioreg -l > '{output?.Replace("'", "'\\''")}/ioreg'";

        await _spawnProcess.ExecuteBash(command, cancellationToken);

        var ioregFilePath = $"{output}/ioreg";
        if (!_fileSystem.Exists(ioregFilePath))
        {
            _logger.LogWarning("Collect ioreg not found!");
            return;
        }

        _logger.LogInformation("Collect ioreg end!");
    }
}
