/*
 * Collects the Studio package folder under local application data. Only its LocalState and
 * TempState children are taken; every other child is ignored. LocalState is always copied whole,
 * and TempState is copied whole only when isCrashDumps is true. Otherwise
 * CollectTempStateExcludingReports copies TempState piece by piece and hands SentryNative to
 * CollectSentryNativeWithoutReports, which skips its reports child. Collect returns
 * DirectoryNotFound when the package folder is missing and Success otherwise, even if neither
 * child exists.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.AppData;

/// <summary>
/// Collects the Studio package's LocalState and TempState folders into
/// "&lt;output&gt;\AppData\Obvoto\Studio". Crash reports are left out unless isCrashDumps is set.
/// </summary>
public class StudioUseCase : IStudioUseCase
{
    private readonly string _applicationDirectory;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<StudioUseCase> _logger;

    public StudioUseCase(ILogger<StudioUseCase> logger, IDirectorySystem directorySystem, IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;

        var appDataPath = _fileSystem.GetApplicationLocalDataPath();
        // The package folder name is used exactly as written; no other package folder is searched.
        _applicationDirectory = _fileSystem.PathCombine(appDataPath, "Packages", "Obvoto.Studio_g54w8ztgkx496");
    }

    public Task<StudioResponse> Collect(string output, bool isCrashDumps = false, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Studio with IsCrashDumps: {IsCrashDumps}...", isCrashDumps);

        cancellationToken.ThrowIfCancellationRequested();

        if (!_directorySystem.Exists(_applicationDirectory))
        {
            _logger.LogWarning("Directory not found: " + _applicationDirectory);
            return Task.FromResult(StudioResponse.DirectoryNotFound);
        }

        foreach (var directoryPath in _directorySystem.GetDirectories(_applicationDirectory))
        {
            var isPackageCacheDirectory = directoryPath.EndsWith(Constants.PathSeparator + "LocalState");
            var isCrashDirectory = directoryPath.EndsWith(Constants.PathSeparator + "TempState");

            if (isPackageCacheDirectory || isCrashDirectory)
            {
                var curVariables = directoryPath.Split(Constants.PathSeparator);
                // Length of the one-dimensional array, so lastIndex - 1 is the folder's own name;
                // for "...\TempState" the destination is
                // "<output>\AppData\Obvoto\Studio\TempState".
                var lastIndex = curVariables.GetLength(0);
                var destination = _fileSystem.PathCombine(output, "AppData", "Obvoto", "Studio", curVariables[lastIndex - 1]);

                // The branches give three outcomes: LocalState is copied whole regardless of the
                // flag, TempState is copied whole when isCrashDumps is true, and TempState is
                // filtered when it is false.
                if (isPackageCacheDirectory || (isCrashDirectory && isCrashDumps))
                {
                    // Copy entire directory
                    _logger.LogInformation("Copying " + directoryPath + " to " + destination);
                    _directorySystem.Copy(directoryPath, destination);
                }
                else
                {
                    // Copy TempState but skip SentryNative\reports
                    CollectTempStateExcludingReports(directoryPath, destination);
                }
            }
        }

        return Task.FromResult(StudioResponse.Success);
    }

    private void CollectTempStateExcludingReports(string tempStateDir, string destinationDir)
    {
        _logger.LogInformation($"Copying {tempStateDir} to {destinationDir} (excluding SentryNative\\reports)");

        // Copy files directly in TempState
        foreach (var filePath in _directorySystem.GetFiles(tempStateDir))
        {
            var fileName = _fileSystem.GetFileName(filePath) ?? string.Empty;
            var destFile = _fileSystem.PathCombine(destinationDir, fileName);

            // The destination folder is created only on the first file, so a TempState with no
            // top-level files leaves creation to the subfolder copies below.
            if (!_directorySystem.Exists(destinationDir))
            {
                _directorySystem.Create(destinationDir);
            }
            _fileSystem.Copy(filePath, destFile);
        }

        // Process subdirectories
        foreach (var subDirPath in _directorySystem.GetDirectories(tempStateDir))
        {
            // EndsWith is case-sensitive, so only a child named exactly "SentryNative" gets the
            // filtered copy.
            if (subDirPath.EndsWith(Constants.PathSeparator + "SentryNative"))
            {
                // Special handling: copy SentryNative but exclude reports subdirectory
                CollectSentryNativeWithoutReports(subDirPath, destinationDir);
            }
            else
            {
                // Copy other subdirectories normally
                var curVariables = subDirPath.Split(Constants.PathSeparator);
                var lastIndex = curVariables.GetLength(0);
                // Other children keep their own name directly under the TempState destination and
                // are copied with everything inside them.
                var destSubDir = _fileSystem.PathCombine(destinationDir, curVariables[lastIndex - 1]);
                _directorySystem.Copy(subDirPath, destSubDir);
            }
        }
    }

    private void CollectSentryNativeWithoutReports(string sentryNativeDir, string tempStateDestDir)
    {
        var curVariables = sentryNativeDir.Split(Constants.PathSeparator);
        var lastIndex = curVariables.GetLength(0);
        // Files go to "<TempState destination>\SentryNative", so the filtered copy keeps the same
        // layout a full copy would.
        var sentryNativeDestDir = _fileSystem.PathCombine(tempStateDestDir, curVariables[lastIndex - 1]);

        // Copy files directly in SentryNative
        foreach (var filePath in _directorySystem.GetFiles(sentryNativeDir))
        {
            var fileName = _fileSystem.GetFileName(filePath) ?? string.Empty;
            var destFile = _fileSystem.PathCombine(sentryNativeDestDir, fileName);

            // Created lazily, as in the TempState helper, so it exists before the first file copy.
            if (!_directorySystem.Exists(sentryNativeDestDir))
            {
                _directorySystem.Create(sentryNativeDestDir);
            }
            _fileSystem.Copy(filePath, destFile);
        }

        // Process subdirectories of SentryNative (excluding reports)
        foreach (var subDirPath in _directorySystem.GetDirectories(sentryNativeDir))
        {
            // Only the direct child named "reports" is skipped; a folder of that name deeper
            // inside another child is copied with its parent.
            if (subDirPath.EndsWith(Constants.PathSeparator + "reports"))
            {
                // Skip reports subdirectory
                _logger.LogInformation("Skipping crash dump reports directory: " + subDirPath);
                continue;
            }

            // Copy other subdirectories
            var subVariables = subDirPath.Split(Constants.PathSeparator);
            var subLastIndex = subVariables.GetLength(0);
            var destSubDir = _fileSystem.PathCombine(sentryNativeDestDir, subVariables[subLastIndex - 1]);
            _directorySystem.Copy(subDirPath, destSubDir);
        }
    }
}
