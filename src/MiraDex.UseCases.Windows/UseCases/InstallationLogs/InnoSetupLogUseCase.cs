/*
 * Gathers setup.log files from Inno Setup working folders in the system temp folder. It looks for
 * subfolders named "is-...tmp" and copies each one's setup.log into its own folder under
 * InstallationLogs in the output folder. A missing temp folder is reported as
 * SourceDirectoryNotFound; otherwise the result is Success, even when nothing was copied.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.InstallationLogs
{
    public class InnoSetupLogUseCase
        : IInnoSetupLogUseCase
    {
        private const string InnoSetupLogFileName = "setup.log";
        /// <summary>
        /// This folder name is shared with the other installation-log collectors, so their output
        /// ends up side by side.
        /// </summary>
        private const string DestinationFolder = "InstallationLogs";

        private readonly IDirectorySystem _directorySystem;
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<InnoSetupLogUseCase> _logger;

        public InnoSetupLogUseCase(
            IDirectorySystem directorySystem,
            IFileSystem fileSystem,
            ILogger<InnoSetupLogUseCase> logger)
        {
            _directorySystem = directorySystem;
            _fileSystem = fileSystem;
            _logger = logger;
        }

        public Task<InstallationLogsResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect Inno Setup logs...");

            cancellationToken.ThrowIfCancellationRequested();

            var tempPath = _fileSystem.GetTempPath();
            if (!_directorySystem.Exists(tempPath))
            {
                _logger.LogWarning("Temp directory not found: {TempPath}", tempPath);
                return Task.FromResult(InstallationLogsResponse.SourceDirectoryNotFound);
            }

            // The filter is lazy and runs as the loop below enumerates it.
            var innoDirs = _directorySystem.GetDirectories(tempPath)
                .Where(d =>
                {
                    var name = Path.GetFileName(d);
                    // The match ignores case: "IS-AB12C.TMP" passes, while "is-abc" with no ".tmp"
                    // ending does not.
                    return name.StartsWith("is-", StringComparison.OrdinalIgnoreCase)
                           && name.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase);
                });

            foreach (var innoDir in innoDirs)
            {
                // Cancellation is checked for each folder, so a long scan can stop between copies.
                cancellationToken.ThrowIfCancellationRequested();

                var setupLogPath = _fileSystem.PathCombine(innoDir, InnoSetupLogFileName);
                // Folders without a setup.log are skipped and logged, not treated as errors.
                if (!_fileSystem.Exists(setupLogPath))
                {
                    _logger.LogInformation("No setup.log found in {InnoDir}", innoDir);
                    continue;
                }

                var folderName = Path.GetFileName(innoDir);
                // The source folder's own name is kept as a subfolder, e.g.
                // output\InstallationLogs\is-AB12C.tmp\setup.log, because every copied file has
                // the same name and would clash in one folder.
                var outputFolder = _fileSystem.PathCombine(output, DestinationFolder, folderName);
                _directorySystem.Create(outputFolder);

                var destFile = _fileSystem.PathCombine(outputFolder, InnoSetupLogFileName);
                _fileSystem.Copy(setupLogPath, destFile);

                _logger.LogInformation("Copied Inno Setup log from {InnoDir}", folderName);
            }

            _logger.LogInformation("Collect Inno Setup logs end!");

            return Task.FromResult(InstallationLogsResponse.Success);
        }
    }
}
