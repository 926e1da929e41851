/*
 * Copies the Stream Deck preferences plist from the user's Preferences folder into the output
 * folder under the same name. It returns FileNotFound without copying when the file is missing,
 * and Success otherwise.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.StreamDeck;

public class StreamDeckPreferencesUseCase : IStreamDeckPreferencesUseCase
{
    private const string StreamDeckPreferencesPath = "~/Library/Preferences/com.obvoto.StreamDeck.plist";
    private const string StreamDeckPreferencesFileName = "com.obvoto.StreamDeck.plist";
    private readonly ILogger<StreamDeckPreferencesUseCase> _logger;
    private readonly IFileSystem _fileSystem;

    public StreamDeckPreferencesUseCase(ILogger<StreamDeckPreferencesUseCase> logger, IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }

    public Task<StreamDeckPreferencesResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Stream Deck Preferences...");

        cancellationToken.ThrowIfCancellationRequested();

        // The tilde path goes through ResolvePath, and the resolved value is used for both the
        // check and the copy.
        var streamDeckPreferencesPath = _fileSystem.ResolvePath(StreamDeckPreferencesPath);
        if (!_fileSystem.Exists(streamDeckPreferencesPath))
        {
            _logger.LogWarning("Stream Deck Preferences file not found!");
            return Task.FromResult(StreamDeckPreferencesResponse.FileNotFound);
        }

        // The target is <output>/com.obvoto.StreamDeck.plist, and the response tells callers
        // whether anything was copied.
        _fileSystem.Copy(streamDeckPreferencesPath, $"{output}/{StreamDeckPreferencesFileName}");

        _logger.LogInformation("Collect Stream Deck Preferences end!");
        return Task.FromResult(StreamDeckPreferencesResponse.Success);
    }
}
