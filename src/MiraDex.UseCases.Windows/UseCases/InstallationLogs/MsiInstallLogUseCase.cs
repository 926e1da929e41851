/*
 * Copies MSI installer log files from the system temp folder into an InstallationLogs folder
 * inside the output folder. The files are found with the "MSI*.log" pattern and copied flat,
 * keeping their names. A missing temp folder gives SourceDirectoryNotFound; otherwise the result
 * is Success, even when no file matched.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.InstallationLogs
{
    public class MsiInstallLogUseCase
        : IMsiInstallLogUseCase
    {
        /// <summary>
        /// Matches names such as "MSI1a2b3.LOG"; only the temp folder itself is searched, through
        /// GetFiles.
        /// </summary>
        private const string SearchPattern = "MSI*.log";
        private const string DestinationFolder = "InstallationLogs";

        private readonly IDirectorySystem _directorySystem;
        private readonly IFileSystem _fileSystem;

        private readonly ILogger<MsiInstallLogUseCase> _logger;

        public MsiInstallLogUseCase(
            IDirectorySystem directorySystem,
            IFileSystem fileSystem,
            ILogger<MsiInstallLogUseCase> logger)
        {
            _directorySystem = directorySystem;
            _fileSystem = fileSystem;

            _logger = logger;
        }

        public Task<InstallationLogsResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect MSI install logs...");

            cancellationToken.ThrowIfCancellationRequested();

            var tempPath = _fileSystem.GetTempPath();
            if (!_directorySystem.Exists(tempPath))
            {
                _logger.LogWarning("Temp directory not found: {TempPath}", tempPath);
                return Task.FromResult(InstallationLogsResponse.SourceDirectoryNotFound);
            }

            // The target folder path is built once, but it is only created inside the loop, so no
            // empty InstallationLogs folder is left when no file matches.
            var destinationFolderPath = _fileSystem.PathCombine(output, DestinationFolder);
            var msiLogFiles = _directorySystem.GetFiles(tempPath, SearchPattern);

            foreach (var msiLogFile in msiLogFiles)
            {
                // Checked before each file, so cancelling stops between copies and leaves the
                // files already copied in place.
                cancellationToken.ThrowIfCancellationRequested();

                var fileName = _fileSystem.GetFileName(msiLogFile);
                var destinationFilePath = _fileSystem.PathCombine(destinationFolderPath, fileName);

                // Create runs for every file; the loop relies on it succeeding when the folder
                // already exists.
                _directorySystem.Create(destinationFolderPath);

                // The copied file keeps its source name, so two sources with the same name would
                // map to the same target.
                _fileSystem.Copy(msiLogFile, destinationFilePath);

                _logger.LogInformation("Copied MSI log: {File}", fileName);
            }

            _logger.LogInformation("Collect MSI install logs end!");

            return Task.FromResult(InstallationLogsResponse.Success);
        }
    }
}
