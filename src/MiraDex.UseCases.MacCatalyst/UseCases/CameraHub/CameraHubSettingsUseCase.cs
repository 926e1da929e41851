/*
 * Copies Camera Hub's Settings.json into the output directory as CameraHubSettings.json and
 * reports FileNotFound or Success through the returned response. All work is done synchronously,
 * and the method hands back an already-completed task.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
namespace MiraDex.UseCases.MacCatalyst.UseCases.CameraHub;

public class CameraHubSettingsUseCase : ICameraHubSettingsUseCase
{
    private const string CameraHubSettingsPath = "~/Library/Application Support/Obvoto/Camera Hub/Settings.json";
    private const string CameraHubSettingsFileName = "CameraHubSettings.json";
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<CameraHubSettingsUseCase> _logger;

    public CameraHubSettingsUseCase(ILogger<CameraHubSettingsUseCase> logger,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }
    public Task<CameraHubSettingsResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Camera Hub Settings...");
        cancellationToken.ThrowIfCancellationRequested();
        // The ~ in the constant is resolved before use, so the existence check and the copy both
        // read the same location.
        var cameraHubSettingsPath = _fileSystem.ResolvePath(CameraHubSettingsPath);
        if (!_fileSystem.Exists(cameraHubSettingsPath))
        {
            _logger.LogWarning("Camera Hub Settings file not found!");
            return Task.FromResult(CameraHubSettingsResponse.FileNotFound);
        }

        // copy Camera Hub Settings
        _fileSystem.Copy(cameraHubSettingsPath, $"{output}/{CameraHubSettingsFileName}");
        _logger.LogInformation("Collect Camera Hub Settings end!");
        // Success means Copy returned without throwing; an exception from Copy propagates to the
        // caller instead.
        return Task.FromResult(CameraHubSettingsResponse.Success);
    }
}
