using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.WaveLink;

/// <summary>
/// Copies every file under the Wave Link 3 log directory, including subfolders, into the flat
/// ObvotoWaveLink folder of the support output.
/// </summary>
public class WaveLink3UseCase : IWaveLink3UseCase
{
    private readonly ILogger<WaveLink3UseCase> _logger;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;

    private const string ObvotoWaveLink3DirectoryPath = "~/Library/Logs/WaveLinkMacOS";

    public WaveLink3UseCase(
        ILogger<WaveLink3UseCase> logger,
        IDirectorySystem directorySystem,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    public Task<WaveLink3Response> Collect(
        string output,
        CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Obvoto WaveLink 3...");

        cancellationToken.ThrowIfCancellationRequested();

        string currentDirectory = _fileSystem.ResolvePath(ObvotoWaveLink3DirectoryPath);

        // Returns NotFoundDirectory rather than throwing when the app has never logged, so the
        // other collectors are not stopped.
        if (!_directorySystem.Exists(currentDirectory))
        {
            _logger.LogWarning("Directory not found: {currentDirectory}", currentDirectory);

            return Task.FromResult(WaveLink3Response.NotFoundDirectory);
        }

        // Materialised into a list so the enumeration finishes before any copies write into the
        // output folder.
        List<string> files = _directorySystem.EnumerateFileSystemEntries(currentDirectory, "*", SearchOption.AllDirectories)
            .ToList();

        foreach (string? filePath in files)
        {
            // Entries include directories as well as files. The file-existence check skips
            // directories and any entries removed since they were enumerated.
            if (!_fileSystem.Exists(filePath))
            {
                _logger.LogWarning("File not found: {FilePath}", filePath);

                continue;
            }

            // The path relative to the log directory is kept with its separators replaced, so the
            // subfolder structure is flattened into one folder without files sharing a name.
            string fileName = Path.GetRelativePath(currentDirectory, filePath)
                .Replace(Path.DirectorySeparatorChar, '_');

            _fileSystem.Copy(filePath, $"{output}/ObvotoWaveLink/{fileName}");
        }

        _logger.LogInformation("Collect Obvoto WaveLink3 end!");

        return Task.FromResult(WaveLink3Response.Success);
    }
}
