using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.AppData;

/// <summary>
/// Collects the Wave Link package's LocalState folder (its logs) into
/// "&lt;output&gt;\AppData\Obvoto\WaveLink3", where the Wave Link summary looks for them. TempState, which
/// holds the crash data, is taken only when isCrashDumps is set.
/// </summary>
public class WaveLinkUseCase : IWaveLinkUseCase
{
    // The package folder under %LocalAppData%\Packages is "<name>_<publisher id>"; it is found by
    // its name.
    private const string PackageNamePrefix = "Obvoto.WaveLink";
    private readonly string _packagesDirectory;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<WaveLinkUseCase> _logger;

    public WaveLinkUseCase(ILogger<WaveLinkUseCase> logger, IDirectorySystem directorySystem, IFileSystem fileSystem)
    {
        // The Packages root is worked out once, when the object is built, and every Collect call
        // searches that same folder.
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;

        _packagesDirectory = _fileSystem.PathCombine(_fileSystem.GetApplicationLocalDataPath(), "Packages");
    }

    public Task<WaveLinkResponse> Collect(string output, bool isCrashDumps = false, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Wave Link with IsCrashDumps: {IsCrashDumps}...", isCrashDumps);

        cancellationToken.ThrowIfCancellationRequested();

        // The trailing underscore keeps a longer name such as "Obvoto.WaveLinkX_..." from
        // matching, and case is ignored. If several folders match, only the first one
        // GetDirectories returns is collected.
        var applicationDirectory = _directorySystem.Exists(_packagesDirectory)
            ? _directorySystem.GetDirectories(_packagesDirectory)
                .FirstOrDefault(x => _fileSystem.GetFileName(x).StartsWith(PackageNamePrefix + "_", StringComparison.OrdinalIgnoreCase))
            : null;

        if (applicationDirectory == null)
        {
            _logger.LogWarning("Directory not found: {Path}", _fileSystem.PathCombine(_packagesDirectory, PackageNamePrefix + "_*"));
            return Task.FromResult(WaveLinkResponse.DirectoryNotFound);
        }

        foreach (var directoryPath in _directorySystem.GetDirectories(applicationDirectory))
        {
            var directoryName = _fileSystem.GetFileName(directoryPath);

            // Folder names are compared case-sensitively here, and every other subfolder of the
            // package is skipped.
            if (directoryName == "LocalState" || (directoryName == "TempState" && isCrashDumps))
            {
                var destination = _fileSystem.PathCombine(output, "AppData", "Obvoto", "WaveLink3", directoryName);
                _logger.LogInformation("Copying " + directoryPath + " to " + destination);
                _directorySystem.Copy(directoryPath, destination);
            }
        }

        // Success is returned even when the package folder has neither LocalState nor TempState,
        // so nothing was copied.
        _logger.LogInformation("Collect Wave Link end!");
        return Task.FromResult(WaveLinkResponse.Success);
    }
}
