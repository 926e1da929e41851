using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.WaveLink;

/// <summary>
/// Copies the Wave Link 3 config file into the ObvotoWaveLink subfolder of the support output,
/// renamed so it is clear which app it came from.
/// </summary>
public class WaveLink3ConfigUseCase : IWaveLink3ConfigUseCase
{
    private readonly ILogger<WaveLink3ConfigUseCase> _logger;
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// The "~" is not expanded by file APIs, which is why ResolvePath is applied before the path is
    /// used.
    /// </summary>
    private const string WaveLink3ConfigPath = "~/Library/Application Support/com.obvoto.WaveLink3/config.json";
    private const string WaveLink3ConfigFileName = "WaveLink3Config.json";

    public WaveLink3ConfigUseCase(
        ILogger<WaveLink3ConfigUseCase> logger,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }

    public Task<WaveLink3ConfigResponse> Collect(
        string output,
        CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Wave Link 3 Config...");

        cancellationToken.ThrowIfCancellationRequested();

        string waveLink3ConfigPath = _fileSystem.ResolvePath(WaveLink3ConfigPath);

        // A missing config is an expected case on machines without the app. It returns
        // FileNotFound rather than throwing, so the parallel collection carries on.
        if (!_fileSystem.Exists(waveLink3ConfigPath))
        {
            _logger.LogWarning("Wave Link 3 Config file not found!");

            return Task.FromResult(WaveLink3ConfigResponse.FileNotFound);
        }

        // Shares the ObvotoWaveLink folder with WaveLink3UseCase. The fixed file name here is
        // different from config.json so the two collectors' files sit side by side.
        _fileSystem.Copy(waveLink3ConfigPath, $"{output}/ObvotoWaveLink/{WaveLink3ConfigFileName}");

        _logger.LogInformation("Collect Wave Link 3 Config end!");

        return Task.FromResult(WaveLink3ConfigResponse.Success);
    }
}
