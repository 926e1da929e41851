/*
 * Records a long ls listing of the system QuickTime folder into quickTime.txt in the output folder
 * by running a bash command. It then checks that the file was written. Nothing is returned, and a
 * missing file only logs a warning.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;

namespace MiraDex.UseCases.MacCatalyst.UseCases.QuickTimeComponents;

public class QuickTimeComponentsUseCase : IQuickTimeComponentsUseCase
{
    private readonly ILogger<QuickTimeComponentsUseCase> _logger;
    private readonly ISpawnProcess _spawnProcess;
    private readonly IFileSystem _fileSystem;
    
    private const string QuickTimeComponentsDirectoryPath = "/Library/QuickTime/";
    
    public QuickTimeComponentsUseCase(ILogger<QuickTimeComponentsUseCase> logger, ISpawnProcess spawnProcess, 
        IFileSystem fileSystem)
    {
        _logger = logger;
        _spawnProcess = spawnProcess;
        _fileSystem = fileSystem;
    }

    public async Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect QuickTime Components...");

        cancellationToken.ThrowIfCancellationRequested();
        
        // Single quotes inside output are closed, escaped and reopened, so output a'b becomes
        // 'a'\''b'/quickTime.txt and the shell sees one path.
        var command = $"ls -al {QuickTimeComponentsDirectoryPath} > '{output?.Replace("'", "'\\''")}'/quickTime.txt";
        await _spawnProcess.ExecuteBash(command, cancellationToken);
        
        // Bash creates the redirect target before ls runs. This check therefore tells whether the
        // file was written, not whether ls succeeded.
        if (!_fileSystem.Exists($"{output}/quickTime.txt"))
        {
            _logger.LogWarning("Collect QuickTime Components not found!");
            return;
        }

        _logger.LogInformation("Collect QuickTime Components end!");
    }
}
