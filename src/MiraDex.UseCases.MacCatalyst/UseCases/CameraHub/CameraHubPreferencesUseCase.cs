/*
 * Copies the Camera Hub preferences plist from the user's Library/Preferences into the output
 * directory under its original file name. It returns FileNotFound when the source is missing and
 * Success once the copy call returns. Cancellation is checked only before any work starts.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
namespace MiraDex.UseCases.MacCatalyst.UseCases.CameraHub;

public class CameraHubPreferencesUseCase : ICameraHubPreferencesUseCase
{
    private const string CameraHubPreferencesPath = "~/Library/Preferences/com.obvoto.CameraHub.plist";
    private const string CameraHubPreferencesFileName = "com.obvoto.CameraHub.plist";
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<CameraHubPreferencesUseCase> _logger;

    public CameraHubPreferencesUseCase(ILogger<CameraHubPreferencesUseCase> logger,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }
    public Task<CameraHubPreferencesResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Camera Hub Preferences...");
        cancellationToken.ThrowIfCancellationRequested();
        // The ~-prefixed constant is resolved first, and Exists and Copy both receive the resolved
        // path, never the raw one.
        var cameraHubPreferencesPath = _fileSystem.ResolvePath(CameraHubPreferencesPath);
        if (!_fileSystem.Exists(cameraHubPreferencesPath))
        {
            _logger.LogWarning("Camera Hub Preferences file not found!");
            // No copy is attempted here, so output gets no plist when the source is absent.
            return Task.FromResult(CameraHubPreferencesResponse.FileNotFound);
        }
        // copy Camera Hub Preferences
        _fileSystem.Copy(cameraHubPreferencesPath, $"{output}/{CameraHubPreferencesFileName}");
        _logger.LogInformation("Collect Camera Hub Preferences end!");
        return Task.FromResult(CameraHubPreferencesResponse.Success);
    }
}
