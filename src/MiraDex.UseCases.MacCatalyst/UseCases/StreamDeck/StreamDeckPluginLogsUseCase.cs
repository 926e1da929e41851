/*
 * Collect resolves the plugins root and returns DirectoryNotFound if that folder is missing.
 * Otherwise it lists .log files recursively, keeps those with com.obvoto. in their path, and
 * copies each one that passes a file check. Entries failing the check are logged and skipped, and
 * the result is still Success.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.StreamDeck;

namespace MiraDex.UseCases.MacCatalyst.UseCases.StreamDeck;

/// <summary>
/// Copies plugin .log files whose path contains "com.obvoto." into output/StreamDeckPlugins,
/// keeping their folder layout below the plugins root.
/// </summary>
public class StreamDeckPluginLogsUseCase(
    ILogger<StreamDeckPluginLogsUseCase> logger,
    IDirectorySystem directorySystem,
    IFileSystem fileSystem)
    : IStreamDeckPluginLogsUseCase
{
    private const string StreamDeckPluginLogsPath = "~/Library/Application Support/com.obvoto.StreamDeck/Plugins";
    private const string StreamDeckPluginLogsDirectoryName = "StreamDeckPlugins";
    private const string StreamDeckPluginLogsSearchString = "*.log";

    public Task<StreamDeckPluginLogsResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Collect Stream Deck Plugin Logs...");

        cancellationToken.ThrowIfCancellationRequested();

        var streamDeckPluginLogsPath = fileSystem.ResolvePath(StreamDeckPluginLogsPath);
        if (!directorySystem.Exists(streamDeckPluginLogsPath))
        {
            logger.LogWarning("Directory not found: {StreamDeckPluginLogsPath}", streamDeckPluginLogsPath);
            return Task.FromResult(StreamDeckPluginLogsResponse.DirectoryNotFound);
        }

        // The com.obvoto. test runs on the full path text, so a match in any folder name along the
        // way keeps the entry, not only a match in the file name. The list is built before any
        // copy starts.
        foreach (var file in directorySystem
                     .EnumerateFileSystemEntries(streamDeckPluginLogsPath, StreamDeckPluginLogsSearchString,
                         SearchOption.AllDirectories)
                     .Where(x => x.Contains("com.obvoto."))
                     .ToList())
        {
            if (!fileSystem.Exists(file))
            {
                logger.LogWarning("File not found: {FilePath}", file);
                continue;
            }

            // The name and the parent folder are split apart so the parent can be moved onto the
            // output folder and the name appended again.
            var fileName = fileSystem.GetFileName(file);
            var parentPath = fileSystem.GetParentPath(file);
            // The same value, <output>/StreamDeckPlugins, is rebuilt for every file.
            var destinationPath = output + Constants.PathSeparator + StreamDeckPluginLogsDirectoryName;
            // Swaps the resolved root for the destination to keep subfolders, e.g.
            // <root>/com.obvoto.x.sdPlugin/a.log becomes
            // <output>/StreamDeckPlugins/com.obvoto.x.sdPlugin/a.log. A null parent gives "", so
            // the target becomes "/a.log".
            var filePath = parentPath?.Replace(streamDeckPluginLogsPath, destinationPath) ?? "";
            fileSystem.Copy(file, filePath + Constants.PathSeparator + fileName);
        }

        logger.LogInformation("Collect Stream Deck Plugin Logs end!");
        return Task.FromResult(StreamDeckPluginLogsResponse.Success);
    }
}
