/*
 * Copies OBS Studio data from the application-data folder into "<output>\AppData\obs-studio". It
 * first copies every file directly in "obs-studio", then the whole logs and crashes subfolders.
 * The source path is resolved once in the constructor and reused by each Collect call. Collect
 * returns DirectoryNotFound only when the root folder is absent; a missing subfolder is logged and
 * skipped, and the result is still Success. The work runs synchronously and is wrapped with
 * Task.FromResult, so cancellation is checked only once, before anything is copied.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.AppData;

public class ObsStudioUseCase : IObsStudioUseCase
{
    private readonly string _applicationDirectory;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    /// <summary>
    /// Subfolders copied whole, in this order; each is looked up under the root and mirrored under
    /// the same name in the output.
    /// </summary>
    private readonly List<string> _listDirectoryNeedToCollect = ["logs", "crashes"];
    private readonly ILogger<ObsStudioUseCase> _logger;

    public ObsStudioUseCase(ILogger<ObsStudioUseCase> logger, IDirectorySystem directorySystem, IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;

        var appDataPath = _fileSystem.GetApplicationDataPath();
        _applicationDirectory = _fileSystem.PathCombine(appDataPath, "obs-studio");
    }

    public Task<ObsStudioResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect OBS Studio...");

        cancellationToken.ThrowIfCancellationRequested();

        if (!_directorySystem.Exists(_applicationDirectory))
        {
            _logger.LogWarning(
                "Directory not found: {Path}", _applicationDirectory);

            // Unlike the Obvoto collector, a missing application folder is reported as
            // DirectoryNotFound rather than as success.
            return Task.FromResult(ObsStudioResponse.DirectoryNotFound);
        }

        // Only files directly in the root are taken here; nested folders other than those in the
        // list are not copied.
        var filePaths = _directorySystem.GetFiles(_applicationDirectory);

        foreach (var filePath in filePaths)
        {
            var fileName = _fileSystem.GetFileName(filePath) ?? string.Empty;
            var destinationFilePath = _fileSystem.PathCombine(output, 
                _fileSystem.PathCombine("AppData", "obs-studio", fileName));
            _fileSystem.Copy(filePath, destinationFilePath);
        }

        foreach (var directoryName in _listDirectoryNeedToCollect)
        {
            var sourceDirectory = _fileSystem.PathCombine(_applicationDirectory, directoryName);

            if (!_directorySystem.Exists(sourceDirectory))
            {
                _logger.LogWarning(
                    "Directory not found: {Path}", sourceDirectory);

                continue;
            }

            var destinationDirectory = _fileSystem.PathCombine(output, 
                _fileSystem.PathCombine("AppData", "obs-studio", directoryName));

            _directorySystem.Copy(sourceDirectory, destinationDirectory);
        }

        _logger.LogInformation("Collect OBS Studio end!");
        return Task.FromResult(ObsStudioResponse.Success);
    }
}
