/*
 * Records a long ls listing of the user's own QuickTime folder into quickTimeUser.txt in the
 * output folder by running a bash command. It then checks that the file was written. A missing
 * file only logs a warning.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;

namespace MiraDex.UseCases.MacCatalyst.UseCases.QuickTimeComponents;

public class UserQuickTimeComponentsUseCase : IUserQuickTimeComponentsUseCase
{
    private readonly ILogger<UserQuickTimeComponentsUseCase> _logger;
    private readonly ISpawnProcess _spawnProcess;
    private readonly IFileSystem _fileSystem;
    
    private const string UserQuickTimeComponentsDirectoryPath = "~/Library/QuickTime/";
    
    public UserQuickTimeComponentsUseCase(ILogger<UserQuickTimeComponentsUseCase> logger, ISpawnProcess spawnProcess, 
        IFileSystem fileSystem)
    {
        _logger = logger;
        _spawnProcess = spawnProcess;
        _fileSystem = fileSystem;
    }
    
    public async Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect User QuickTime Components...");

        cancellationToken.ThrowIfCancellationRequested();
        
        // The folder path is left unquoted so that bash expands the tilde to the home folder. The
        // output path is single-quoted, and each inner quote is written as '\'' so it stays one
        // argument.
        var command = $"ls -al {UserQuickTimeComponentsDirectoryPath} > '{output?.Replace("'", "'\\''")}'/quickTimeUser.txt";
        await _spawnProcess.ExecuteBash(command, cancellationToken);
        
        // Bash creates the redirect target before ls runs, so this check only shows that the file
        // was written.
        if (!_fileSystem.Exists($"{output}/quickTimeUser.txt"))
        {
            _logger.LogWarning("Collect User QuickTime Components not found!");
            return;
        }
        
        _logger.LogInformation("Collect User QuickTime Components end!");
    }
}
