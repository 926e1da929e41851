/*
 * Copies the OBS Link support folder under the user's Library, subfolders included, into an 'OBS
 * Link' folder inside the output folder. Collect first resolves the tilde path. If the folder is
 * missing, it returns DirectoryNotFound and copies nothing. Otherwise it copies each listed entry
 * and returns Success, even when some entries were skipped.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.ObsLink;

public class ObsLinkApplicationSupportUseCase : IObsLinkApplicationSupportUseCase
{
    private const string ObsLinkApplicationSupportPath = "~/Library/Application Support/Obvoto/OBS Link";
    private const string ObsLinkApplicationSupportDirectoryName = "OBS Link";
    private readonly ILogger<ObsLinkApplicationSupportUseCase> _logger;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;

    public ObsLinkApplicationSupportUseCase(ILogger<ObsLinkApplicationSupportUseCase> logger,
        IDirectorySystem directorySystem, IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    public Task<ObsLinkApplicationSupportResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect OBS Link Application Support...");

        cancellationToken.ThrowIfCancellationRequested();

        var obsLinkApplicationSupportPath = _fileSystem.ResolvePath(ObsLinkApplicationSupportPath);
        if (!_directorySystem.Exists(obsLinkApplicationSupportPath))
        {
            _logger.LogWarning("Directory not found: {ObsLinkApplicationSupportPath}", obsLinkApplicationSupportPath);
            return Task.FromResult(ObsLinkApplicationSupportResponse.DirectoryNotFound);
        }

        // The listing is turned into a list before any copy starts, so the loop works on a fixed
        // snapshot of the tree.
        var files = _directorySystem
            .EnumerateFileSystemEntries(obsLinkApplicationSupportPath, "*", SearchOption.AllDirectories).ToList();
        foreach (var file in files)
        {
            // Each listed entry must pass the file check before it is copied. An entry that fails
            // is logged and skipped, and the method still returns Success.
            if (!_fileSystem.Exists(file))
            {
                _logger.LogWarning("File not found: {Path}", file);
                continue;
            }

            // The path relative to the OBS Link folder is kept, so files with the same name in
            // different subfolders land on different target paths.
            var relativePath = Path.GetRelativePath(obsLinkApplicationSupportPath, file);
            // For example, <root>/sub/a.txt is copied to <output>/OBS Link/sub/a.txt.
            _fileSystem.Copy(file, $"{output}/{ObsLinkApplicationSupportDirectoryName}/{relativePath}");
        }

        _logger.LogInformation("Collect OBS Link Application Support end!");
        return Task.FromResult(ObsLinkApplicationSupportResponse.Success);
    }
}
