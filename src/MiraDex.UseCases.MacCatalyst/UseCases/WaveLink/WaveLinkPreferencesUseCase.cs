/*
 * Copies the Wave Link preferences plist from the user's Preferences folder into the root of the
 * support output, keeping its file name. When the file is absent, it logs a warning and returns
 * FileNotFound without copying anything.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.WaveLink;

public class WaveLinkPreferencesUseCase : IWaveLinkPreferencesUseCase
{
    private const string WaveLinkPreferencesPath = "~/Library/Preferences/com.obvoto.WaveLink.plist";

    private const string WaveLinkPreferencesFileName = "com.obvoto.WaveLink.plist";

    private readonly ILogger<WaveLinkPreferencesUseCase> _logger;

    private readonly IFileSystem _fileSystem;

    public WaveLinkPreferencesUseCase(ILogger<WaveLinkPreferencesUseCase> logger, IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Runs synchronously and returns an already completed task, checking cancellation once before
    /// touching any file.
    /// </summary>
    public Task<WaveLinkPreferencesResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Wave Link Preferences...");

        cancellationToken.ThrowIfCancellationRequested();

        string waveLinkPreferencesPath = _fileSystem.ResolvePath(WaveLinkPreferencesPath);

        if (!_fileSystem.Exists(waveLinkPreferencesPath))
        {
            _logger.LogWarning("Wave Link Preferences file not found!");

            return Task.FromResult(WaveLinkPreferencesResponse.FileNotFound);
        }

        // Written at the output root rather than in the ObvotoWaveLink subfolder that the Wave
        // Link 3 collectors share.
        _fileSystem.Copy(waveLinkPreferencesPath, $"{output}/{WaveLinkPreferencesFileName}");

        _logger.LogInformation("Collect Wave Link Preferences end!");

        return Task.FromResult(WaveLinkPreferencesResponse.Success);
    }
}
