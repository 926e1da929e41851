using System.Threading;
using System.Threading.Tasks;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.VideoCapture;

/// <summary>
/// VideoCapturePreferences use case class
/// </summary>
public class VideoCapturePreferencesUseCase : IVideoCapturePreferencesUseCase
{
    /// <summary>
    /// VideoCapturePreferences property list file path
    /// </summary>
    private const string VideoCapturePreferencesPath = "~/Library/Preferences/com.obvoto.VideoCapture.plist";

    /// <summary>
    /// VideoCapturePreferences property list file name
    /// </summary>
    private const string VideoCapturePreferencesFileName = "com.obvoto.VideoCapture.plist";

    /// <summary>
    /// Logger interface instance
    /// </summary>
    private readonly ILogger<VideoCapturePreferencesUseCase> _logger;

    /// <summary>
    /// File system plugin interface instance
    /// </summary>
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// VideoCapturePreferencesUseCase Constructor
    /// </summary>
    /// <param name="logger">Logger plugin interface</param>
    /// <param name="fileSystem">File System plugin interface</param>
    public VideoCapturePreferencesUseCase(
        ILogger<VideoCapturePreferencesUseCase> logger,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Collect VideoCapturePreferences property list file
    /// </summary>
    /// <param name="output">Report Path</param>
    /// <param name="cancellationToken">Cancellation token instance</param>
    /// <returns>VideoCapturePreferences Reponse type</returns>
    public Task<VideoCapturePreferencesResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Video Capture Preferences...");

        // The token is observed once, before the path is resolved. Cancelling after this point
        // does not interrupt the copy.
        cancellationToken.ThrowIfCancellationRequested();

        // The leading "~" in the constant is expanded to the user's home directory, and the
        // resolved path is used for both the check and the copy.
        string file = _fileSystem.ResolvePath(VideoCapturePreferencesPath);
        // Absence of the plist is reported as FileNotFound rather than thrown, and the report
        // folder is left unchanged.
        if (!_fileSystem.Exists(file))
        {
            _logger.LogWarning("Video Capture Preferences file not found!");
            return Task.FromResult(VideoCapturePreferencesResponse.FileNotFound);
        }

        // Copy Video Capture Preferences file to report
        _fileSystem.Copy(file, output + "/" + VideoCapturePreferencesFileName);

        // An exception from Copy is not caught here and reaches the caller, so Success means the
        // copy call returned.
        _logger.LogInformation("Collect Video Capture Preferences end!");
        return Task.FromResult(VideoCapturePreferencesResponse.Success);
    }
}
