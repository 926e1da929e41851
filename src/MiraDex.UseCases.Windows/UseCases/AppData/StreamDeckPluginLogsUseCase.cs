/*
 * Resolves the %AppData% Stream Deck plugin folder, finds every "*.log" entry under it and copies
 * each one to the matching folder below the output root. Each file's destination is its own parent
 * folder, with the resolved plugin root replaced by "<output>\StreamDeckPlugins". A missing plugin
 * root returns Failure. A listed entry that no longer exists is logged and skipped without
 * changing the Success result.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.StreamDeck;

namespace MiraDex.UseCases.Windows.UseCases.AppData;

/// <summary>
/// Copies only the "*.log" files from Stream Deck plugins whose path contains "com.obvoto.". The
/// plugin folder layout is kept under "&lt;output&gt;\StreamDeckPlugins".
/// </summary>
public class StreamDeckPluginLogsUseCase : IStreamDeckPluginLogsUseCase
{
    /// <summary>
    /// Holds an environment-variable token; ResolvePath expands it before any existence check or
    /// enumeration.
    /// </summary>
    private const string StreamDeckPluginLogsPath = @"%AppData%\Obvoto\StreamDeck\Plugins";
    private const string StreamDeckPluginLogsDirectoryName = "StreamDeckPlugins";
    private const string StreamDeckPluginLogsSearchString = "*.log";

    private readonly ILogger<StreamDeckPluginLogsUseCase> _logger;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;

    public StreamDeckPluginLogsUseCase(ILogger<StreamDeckPluginLogsUseCase> logger, IDirectorySystem directorySystem, IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    public Task<StreamDeckPluginLogsResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Stream Deck Plugin Logs...");

        cancellationToken.ThrowIfCancellationRequested();

        var streamDeckPluginLogsPath = _fileSystem.ResolvePath(StreamDeckPluginLogsPath);
        if (!_directorySystem.Exists(streamDeckPluginLogsPath))
        {
            _logger.LogWarning(
                $"Directory not found: {StreamDeckPluginLogsPath}");
            
            // Failure is returned here rather than DirectoryNotFound, and nothing is copied.
            return Task.FromResult(StreamDeckPluginLogsResponse.Failure);
        }

        // The search is recursive, so logs in nested plugin subfolders are included. The
        // "com.obvoto." filter matches anywhere in the full path.
        var logFiles = _directorySystem.EnumerateFileSystemEntries(streamDeckPluginLogsPath, StreamDeckPluginLogsSearchString, SearchOption.AllDirectories)
            .Where(x => x.Contains("com.obvoto.")).ToList();

        foreach (var logFile in logFiles)
        {
            // The listing comes from EnumerateFileSystemEntries, so each entry is checked with
            // _fileSystem.Exists before copying; entries that fail are logged and skipped.
            if (!_fileSystem.Exists(logFile))
            {
                _logger.LogWarning(
                    "File not found: {FilePath}", logFile);

                continue;
            }
            
            var logFileName = _fileSystem.GetFileName(logFile);
            var logFileFolderPath = _fileSystem.GetParentPath(logFile);
            // The same root is used for every file, so all plugins share one "StreamDeckPlugins"
            // folder.
            var destinationRootPath = output + Constants.PathSeparator + StreamDeckPluginLogsDirectoryName;
            // The resolved plugin root is swapped for the output root. For example,
            // "<plugins>\com.obvoto.a.sdPlugin\logs" becomes
            // "<output>\StreamDeckPlugins\com.obvoto.a.sdPlugin\logs".
            var destinationDirectoryPath = logFileFolderPath.Replace(streamDeckPluginLogsPath, destinationRootPath) ?? "";
         
            _fileSystem.Copy(logFile, destinationDirectoryPath + Constants.PathSeparator + logFileName);
        }

        _logger.LogInformation("Collect Stream Deck Plugin Logs end!");
        return Task.FromResult(StreamDeckPluginLogsResponse.Success);
    }
}
