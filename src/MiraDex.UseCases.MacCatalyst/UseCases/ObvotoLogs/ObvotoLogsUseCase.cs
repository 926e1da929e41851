using MiraDex.Core;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.ObvotoLogs;

/// <summary>
/// Copies files from the Obvoto* and VoiceSync folders under ~/Library/Logs into output, one folder
/// per source folder.
/// </summary>
public class ObvotoLogsUseCase : IObvotoLogsUseCase
{
    private readonly ILogger<ObvotoLogsUseCase> _logger;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private const string LibraryLogsPath = "~/Library/Logs";

    public ObvotoLogsUseCase(ILogger<ObvotoLogsUseCase> logger, IDirectorySystem directorySystem, IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    public Task<ObvotoLogsResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Obvoto Logs...");
        cancellationToken.ThrowIfCancellationRequested();

        var directoryPath = _fileSystem.ResolvePath(LibraryLogsPath);
        if (!_directorySystem.Exists(directoryPath))
        {
            _logger.LogWarning($"Directory not found: {directoryPath}");
            return Task.FromResult(ObvotoLogsResponse.DirectoryNotFound);
        }

        var subDirectoryPaths = _directorySystem.GetDirectories(directoryPath);
        foreach (var subDirectoryPath in subDirectoryPaths)
        {
            // macOS 路径分隔符是 '/'
            var splitPath = subDirectoryPath.Split(Constants.PathSeparator);
            var length = splitPath.GetLength(0);
            // Because && binds tighter than ||, this matches names starting with Obvoto other than
            // exactly Obvoto, or exactly VoiceSync.
            if ((!splitPath[length - 1].Equals("Obvoto")) &&
                splitPath[length - 1].StartsWith("Obvoto") ||
                splitPath[length - 1].Equals("VoiceSync"))
            {
                var subDirectoryFiles = _directorySystem
                    .EnumerateFileSystemEntries(subDirectoryPath, "*", SearchOption.AllDirectories)
                    .ToList();
                foreach (var subDirectoryFile in subDirectoryFiles)
                {
                    // Entries from the recursive listing that are directories fail this check and
                    // are skipped, so only files are copied.
                    if (!_fileSystem.Exists(subDirectoryFile))
                    {
                        _logger.LogWarning("File not found: {FilePath}", subDirectoryFile);
                        continue;
                    }

                    // The path relative to the log folder is kept, so files with the same name in
                    // different subfolders land on different target paths.
                    var relativePath = Path.GetRelativePath(subDirectoryPath, subDirectoryFile);
                    _fileSystem.Copy(subDirectoryFile, $"{output}{Constants.PathSeparator}{splitPath[length - 1]}{Constants.PathSeparator}{relativePath}");
                }
            }
        }

        _logger.LogInformation("Collect Obvoto Logs end!");
        return Task.FromResult(ObvotoLogsResponse.Success);
    }

}
