/*
 * Copies setup log text files from the system temp folder into an InstallationLogs folder inside
 * the output folder. Files are found with the "Setup Log *.txt" pattern and copied flat, keeping
 * their names, into the same folder the other installation-log collectors use. A missing temp
 * folder gives SourceDirectoryNotFound; otherwise the result is Success, even with zero matches.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.InstallationLogs
{
    public class SetupInstallLogUseCase
        : ISetupInstallLogUseCase
    {
        /// <summary>
        /// The pattern needs the literal text "Setup Log " including its space, e.g. "Setup Log
        /// 1.txt" matches while "SetupLog.txt" does not.
        /// </summary>
        private const string SearchPattern = "Setup Log *.txt";
        private const string DestinationFolder = "InstallationLogs";

        private readonly IDirectorySystem _directorySystem;
        private readonly IFileSystem _fileSystem;

        private readonly ILogger<SetupInstallLogUseCase> _logger;

        public SetupInstallLogUseCase(
            IDirectorySystem directorySystem,
            IFileSystem fileSystem,
            ILogger<SetupInstallLogUseCase> logger)
        {
            _directorySystem = directorySystem;
            _fileSystem = fileSystem;

            _logger = logger;
        }

        public Task<InstallationLogsResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect Setup install logs...");

            cancellationToken.ThrowIfCancellationRequested();

            var tempPath = _fileSystem.GetTempPath();
            if (!_directorySystem.Exists(tempPath))
            {
                _logger.LogWarning("Temp directory not found: {TempPath}", tempPath);
                return Task.FromResult(InstallationLogsResponse.SourceDirectoryNotFound);
            }

            // The target path is only computed here; the folder is not created until a matching
            // file turns up.
            var destinationFolderPath = _fileSystem.PathCombine(output, DestinationFolder);
            var logFiles = _directorySystem.GetFiles(tempPath, SearchPattern);

            foreach (var logFile in logFiles)
            {
                // Cancellation is checked before each copy, so stopping partway leaves the files
                // already copied in place.
                cancellationToken.ThrowIfCancellationRequested();

                var fileName = _fileSystem.GetFileName(logFile);
                var destinationFilePath = _fileSystem.PathCombine(destinationFolderPath, fileName);

                // Create is repeated for each file, so it must not fail when the folder is already
                // there.
                _directorySystem.Create(destinationFolderPath);

                // Files go directly into InstallationLogs, which the MSI collector also fills, so
                // names are not prefixed or moved into subfolders.
                _fileSystem.Copy(logFile, destinationFilePath);

                _logger.LogInformation("Copied Setup log: {File}", fileName);
            }

            _logger.LogInformation("Collect Setup install logs end!");

            return Task.FromResult(InstallationLogsResponse.Success);
        }
    }
}
