/*
 * Copies Camera Hub's AppSettings.json from the user's Library into the output directory. It
 * returns FileNotFound without copying when the source is absent, and Success after the copy. All
 * work is synchronous, and the result is wrapped with Task.FromResult.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
namespace MiraDex.UseCases.MacCatalyst.UseCases.CameraHub;

public class CameraHubAppSettingsUseCase : ICameraHubAppSettingsUseCase
{
    private const string CameraHubAppSettingsPath = "~/Library/Application Support/Obvoto/Camera Hub/AppSettings.json";
    /// <summary>
    /// The destination name is prefixed, so this file and the Settings.json copied by
    /// CameraHubSettingsUseCase end up in output under distinct names.
    /// </summary>
    private const string CameraHubAppSettingsFileName = "CameraHubAppSettings.json";
    private readonly ILogger<CameraHubAppSettingsUseCase> _logger;
    private readonly IFileSystem _fileSystem;

    public CameraHubAppSettingsUseCase(ILogger<CameraHubAppSettingsUseCase> logger,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }
    public Task<CameraHubAppSettingsResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Camera Hub App Settings...");
        cancellationToken.ThrowIfCancellationRequested();
        // The constant starts with ~, so it goes through ResolvePath, and the resolved path is
        // used for both the existence check and the copy.
        var cameraHubAppSettingsPath = _fileSystem.ResolvePath(CameraHubAppSettingsPath);
        if (!_fileSystem.Exists(cameraHubAppSettingsPath))
        {
            _logger.LogWarning("Camera Hub App Settings file not found!");
            return Task.FromResult(CameraHubAppSettingsResponse.FileNotFound);
        }

        // copy Camera Hub App Settings
        _fileSystem.Copy(cameraHubAppSettingsPath, $"{output}/{CameraHubAppSettingsFileName}");
        _logger.LogInformation("Collect Camera Hub App Settings end!");
        return Task.FromResult(CameraHubAppSettingsResponse.Success);
    }
}
