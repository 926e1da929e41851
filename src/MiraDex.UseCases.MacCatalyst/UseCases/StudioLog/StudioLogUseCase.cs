/*
 * Collect resolves the studio log folder inside the app's container folder and returns
 * NotFoundDirectory if it is missing. Otherwise it copies each listed entry and returns Success.
 * The listing is recursive and is built in full before copying begins. Entries that fail the file
 * check are logged and skipped without changing the result.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.StudioLog;

/// <summary>
/// Copies every entry under the studio log folder, including subfolders, into output/ObvotoStudio.
/// </summary>
public class StudioLogUseCase : IStudioLogUseCase
{
    /// <summary>
    /// Tilde path into the app's container under the user's Library, resolved through ResolvePath
    /// before use.
    /// </summary>
    private const string ObvotoStudioDirectoryPath = "~/Library/Containers/com.obvoto.studio/Data/Library/Logs/Obvoto Studio";
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<StudioLogUseCase> _logger;

    public StudioLogUseCase(ILogger<StudioLogUseCase> logger, IDirectorySystem directorySystem, IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    public Task<StudioLogResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Obvoto Studio Logs...");

        cancellationToken.ThrowIfCancellationRequested();

        var obvotoStudioDirectoryPath = _fileSystem.ResolvePath(ObvotoStudioDirectoryPath);
        if (!_directorySystem.Exists(obvotoStudioDirectoryPath))
        {
            _logger.LogWarning("Directory not found: {ObvotoStudioDirectoryPath}", obvotoStudioDirectoryPath);
            return Task.FromResult(StudioLogResponse.NotFoundDirectory);
        }

        // The pattern * lists every entry at every depth, not only .log files.
        foreach (var file in _directorySystem
                     .EnumerateFileSystemEntries(obvotoStudioDirectoryPath, "*", SearchOption.AllDirectories)
                     .ToList())
        {
            // Each entry must pass the file check before it is copied, and failures are only
            // logged.
            if (!_fileSystem.Exists(file))
            {
                _logger.LogWarning("File not found: {FilePath}", file);
                continue;
            }

            // The path relative to the studio log folder is kept, so files with the same name in
            // different subfolders land on different target paths.
            var relativePath = Path.GetRelativePath(obvotoStudioDirectoryPath, file);
            // For example, <root>/sub/a.log is copied to <output>/ObvotoStudio/sub/a.log.
            _fileSystem.Copy(file, $"{output}/ObvotoStudio/{relativePath}");
        }

        _logger.LogInformation("Collect Obvoto Studio Logs end!");
        return Task.FromResult(StudioLogResponse.Success);
    }
}
