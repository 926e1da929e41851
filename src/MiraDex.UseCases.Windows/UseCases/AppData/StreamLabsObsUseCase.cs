/*
 * Copies slobs-client data from the application-data folder into "<output>\AppData\slobs-client":
 * the basic.ini file when it exists, then three subfolders copied whole. Both source paths are
 * fixed in the constructor. Collect returns DirectoryNotFound only when the root folder is
 * missing. An absent basic.ini is skipped without a log entry and an absent subfolder is logged;
 * either way the result stays Success.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.AppData;

public class StreamLabsObsUseCase : IStreamLabsObsUseCase
{
    private readonly string _applicationDirectory;
    private readonly string _basicIniFilePath;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Entries are paths relative to the root. "node-obs\logs" is joined with
    /// Constants.PathSeparator, so it is copied to "AppData\slobs-client\node-obs\logs", keeping
    /// the nesting. The capacity of 3 matches the entries.
    /// </summary>
    private readonly List<string> _listDirectoryNeedToCollect = new(3)
    {
        "node-obs" + Constants.PathSeparator + "logs",
        "SceneConfigs", "SceneCollections"
    };

    private readonly ILogger<StreamLabsObsUseCase> _logger;

    public StreamLabsObsUseCase(ILogger<StreamLabsObsUseCase> logger, IDirectorySystem directorySystem, IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;

        var appDataPath = _fileSystem.GetApplicationDataPath();
        _applicationDirectory = _fileSystem.PathCombine(appDataPath, "slobs-client");
        _basicIniFilePath = _fileSystem.PathCombine(_applicationDirectory, "basic.ini");
    }

    public Task<StreamLabsObsResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect StreamLabs OBS...");

        cancellationToken.ThrowIfCancellationRequested();

        if (!_directorySystem.Exists(_applicationDirectory))
        {
            _logger.LogWarning(
                "Directory not found: {Path}", _applicationDirectory);

            return Task.FromResult(StreamLabsObsResponse.DirectoryNotFound);
        }

        // Checked with the file system rather than the directory system, since basic.ini is a
        // single file at the root.
        if (_fileSystem.Exists(_basicIniFilePath))
        {
            var fileName = _fileSystem.GetFileName(_basicIniFilePath) ?? string.Empty;
            var destinationFilePath = _fileSystem.PathCombine(output, 
                _fileSystem.PathCombine("AppData", "slobs-client", fileName));
            _fileSystem.Copy(_basicIniFilePath, destinationFilePath);
        }

        foreach (var directoryName in _listDirectoryNeedToCollect)
        {
            var sourceDirectory = _fileSystem.PathCombine(_applicationDirectory, directoryName);

            if (!_directorySystem.Exists(sourceDirectory))
            {
                _logger.LogWarning(
                    "Directory not found: {Path}", sourceDirectory);

                // One missing folder does not stop the rest of the list.
                continue;
            }

            var destinationDirectory = _fileSystem.PathCombine(output, 
                _fileSystem.PathCombine("AppData", "slobs-client", directoryName));

            _directorySystem.Copy(sourceDirectory, destinationDirectory);
        }

        _logger.LogInformation("Collect StreamLabs OBS end!");
        return Task.FromResult(StreamLabsObsResponse.Success);
    }
}
