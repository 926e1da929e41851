/*
 * Copies a single preferences plist from ~/Library/Preferences into the output folder. Collect
 * resolves the home-relative path and returns FileNotFound with a warning when the file is absent.
 * Otherwise it copies the file and returns Success.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.GameCaptureHd;

public class GameCaptureHdPreferencesUseCase : IGameCaptureHdPreferencesUseCase
{
    private const string GameCaptureHdPreferencesPath = "~/Library/Preferences/com.obvoto.GameCaptureHD.plist";
    private const string GameCaptureHdPreferencesFileName = "com.obvoto.GameCaptureHD.plist";

    private readonly ILogger<GameCaptureHdPreferencesUseCase> _logger;
    private readonly IFileSystem _fileSystem;

    public GameCaptureHdPreferencesUseCase(ILogger<GameCaptureHdPreferencesUseCase> logger, IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }

    public Task<GameCaptureHdPreferencesResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Game Capture HD Preferences...");
        cancellationToken.ThrowIfCancellationRequested();

        var filePath = _fileSystem.ResolvePath(GameCaptureHdPreferencesPath);
        if (!_fileSystem.Exists(filePath))
        {
            _logger.LogWarning("Game Capture HD Preferences file not found!");
            return Task.FromResult(GameCaptureHdPreferencesResponse.FileNotFound);
        }

        // The file name constant matches the last segment of the source path, so the copy keeps
        // the original name.
        _fileSystem.Copy(filePath, $"{output}/{GameCaptureHdPreferencesFileName}");

        _logger.LogInformation("Collect Game Capture HD Preferences end!");
        return Task.FromResult(GameCaptureHdPreferencesResponse.Success);
    }
}
