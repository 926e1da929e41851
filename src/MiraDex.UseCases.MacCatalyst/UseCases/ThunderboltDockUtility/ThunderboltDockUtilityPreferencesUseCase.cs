using System.Threading;
using System.Threading.Tasks;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.ThunderboltDockUtility;

/// <summary>
/// ThunderboltDockUtilityPreferences use case class
/// </summary>
public class ThunderboltDockUtilityPreferencesUseCase : IThunderboltDockUtilityPreferencesUseCase
{
    /// <summary>
    /// ThunderboltDockUtilityPreferences property list file path
    /// </summary>
    private const string ThunderboltDockUtilityPreferencesPath = "~/Library/Preferences/com.obvoto.Obvoto-Thunderbolt-Dock-Utility.plist";

    /// <summary>
    /// ThunderboltDockUtilityPreferences property list file name
    /// </summary>
    private const string ThunderboltDockUtilityPreferencesFileName = "com.obvoto.Obvoto-Thunderbolt-Dock-Utility.plist";

    /// <summary>
    /// Logger interface instance
    /// </summary>
    private readonly ILogger<ThunderboltDockUtilityPreferencesUseCase> _logger;

    /// <summary>
    /// File system plugin interface instance
    /// </summary>
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// ThunderboltDockUtilityPreferencesUseCase Constructor
    /// </summary>
    /// <param name="logger">Logger plugin interface</param>
    /// <param name="fileSystem">File System plugin interface</param>
    public ThunderboltDockUtilityPreferencesUseCase(
        ILogger<ThunderboltDockUtilityPreferencesUseCase> logger,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Collect ThunderboltDockUtilityPreferences property list file
    /// </summary>
    /// <param name="output">Report Path</param>
    /// <param name="cancellationToken">Cancellation token instance</param>
    /// <returns>ThunderboltDockUtilityPreferences Reponse type</returns>
    public Task<ThunderboltDockUtilityPreferencesResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Thunderbolt Dock Utility Preferences...");

        // Cancellation is checked only once, before any file access. The copy below then runs to
        // completion whatever the token does later.
        cancellationToken.ThrowIfCancellationRequested();

        // The constant starts with "~", so it is expanded to the current user's home before it is
        // used for the existence check and the copy.
        string file = _fileSystem.ResolvePath(ThunderboltDockUtilityPreferencesPath);
        // A missing plist is an expected outcome. It is reported as FileNotFound, and nothing is
        // written to the report folder.
        if (!_fileSystem.Exists(file))
        {
            _logger.LogWarning("Thunderbolt Dock Utility Preferences file not found!");
            return Task.FromResult(ThunderboltDockUtilityPreferencesResponse.FileNotFound);
        }

        // Copy Thunderbolt Dock Utility Preferences file to report
        _fileSystem.Copy(file, output + "/" + ThunderboltDockUtilityPreferencesFileName);

        // Nothing here catches exceptions, so a failing Copy propagates to the caller. Success is
        // returned only after the copy has returned.
        _logger.LogInformation("Collect Thunderbolt Dock Utility Preferences end!");
        return Task.FromResult(ThunderboltDockUtilityPreferencesResponse.Success);
    }
}
