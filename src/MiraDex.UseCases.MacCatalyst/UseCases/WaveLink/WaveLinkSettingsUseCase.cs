using System.Threading;
using System.Threading.Tasks;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.WaveLink;

/// <summary>
/// Wave Link Settings File Util use case class
/// </summary>
public class WaveLinkSettingsUseCase : IWaveLinkSettingsUseCase
{
    /// <summary>
    /// Wave Link Mixer configuration JSON file path
    /// </summary>
    private const string WaveLinkSettingsPath = "~/Library/Application Support/Obvoto/Wave Link/MixerConfiguration.json";

    /// <summary>
    /// Wave Link Mixer configuration JSON file name
    /// </summary>
    private const string WaveLinkSettingsFileName = "WaveLinkSettings.json";

    /// <summary>
    /// Logger interface instance
    /// </summary>
    private readonly ILogger<WaveLinkSettingsUseCase> _logger;

    /// <summary>
    /// File system plugin interface instance
    /// </summary>
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// WaveLinkSettingsUseCase constructor
    /// </summary>
    /// <param name="logger">Logger plugin interface</param>
    /// <param name="fileSystem">File System plugin interface</param>
    public WaveLinkSettingsUseCase(ILogger<WaveLinkSettingsUseCase> logger, IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Collect Wave Link Mixer configuration JSON file
    /// </summary>
    /// <param name="output">Report path</param>
    /// <param name="cancellationToken">Cancellation token instance</param>
    /// <returns>WaveLinkSettings Response type</returns>
    public Task<WaveLinkSettingsResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Wave Link Settings...");

        // Cancellation is checked only here, before the path is resolved and the file is copied.
        cancellationToken.ThrowIfCancellationRequested();

        string file = _fileSystem.ResolvePath(WaveLinkSettingsPath);
        // A missing configuration file yields FileNotFound, and no file is added to the report.
        if (!_fileSystem.Exists(file))
        {
            _logger.LogWarning("Wave Link Settings file not found!");
            return Task.FromResult(WaveLinkSettingsResponse.FileNotFound);
        }

        // The file is copied under a different name: the report holds WaveLinkSettings.json, not
        // MixerConfiguration.json. Any exception from Copy reaches the caller.
        _fileSystem.Copy(file, output + "/" + WaveLinkSettingsFileName);

        _logger.LogInformation("Collect Wave Link Settings end!");
        return Task.FromResult(WaveLinkSettingsResponse.Success);
    }
}
