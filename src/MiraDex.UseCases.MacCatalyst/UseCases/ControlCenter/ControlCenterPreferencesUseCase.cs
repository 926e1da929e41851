/*
 * Copies the Control Center preferences plist from the user's Library/Preferences into the output
 * directory, keeping its file name. A missing source yields FileNotFound and nothing is copied.
 * Otherwise the copy runs and Success is returned in a completed task.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
namespace MiraDex.UseCases.MacCatalyst.UseCases.ControlCenter;

public class ControlCenterPreferencesUseCase : IControlCenterPreferencesUseCase
{
    private const string ControlCenterPreferencesPath = "~/Library/Preferences/com.elmetec.ControlCenter.plist";
    private const string ControlCenterPreferencesFileName = "com.elmetec.ControlCenter.plist";
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<ControlCenterPreferencesUseCase> _logger;

    public ControlCenterPreferencesUseCase(ILogger<ControlCenterPreferencesUseCase> logger,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }

    public Task<ControlCenterPreferencesResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Control Center Preferences...");
        // Cancellation is checked only once, before path resolution, so a token cancelled later
        // does not stop the copy.
        cancellationToken.ThrowIfCancellationRequested();
        // Exists and Copy act on the path ResolvePath returns for the ~-prefixed constant, not on
        // the constant itself.
        var controlCenterPreferencesPath = _fileSystem.ResolvePath(ControlCenterPreferencesPath);
        // check exists
        if (!_fileSystem.Exists(controlCenterPreferencesPath))
        {
            _logger.LogWarning("Control Center Preferences file not found!");
            return Task.FromResult(ControlCenterPreferencesResponse.FileNotFound);
        }

        // copy
        _fileSystem.Copy(controlCenterPreferencesPath, $"{output}/{ControlCenterPreferencesFileName}");
        _logger.LogInformation("Collect Control Center Preferences end!");
        return Task.FromResult(ControlCenterPreferencesResponse.Success);
    }
}
