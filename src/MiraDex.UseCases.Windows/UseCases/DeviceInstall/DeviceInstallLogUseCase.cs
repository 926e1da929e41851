/*
 * Copies one device-install log file from an "inf" folder under the operating-system path into the
 * output folder. The source path is fixed when the object is built; each Collect call then checks
 * the source, makes sure the target folder exists and copies the file. Missing source and failed
 * folder creation come back as distinct response values instead of exceptions.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.Common;

namespace MiraDex.UseCases.Windows.UseCases.DeviceInstall
{
    public class DeviceInstallLogUseCase
        : IDeviceInstallLogUseCase
    {
        private readonly string _sourceLogFilePath;
        private readonly IDirectorySystem _directorySystem;
        private readonly IFileSystem _fileSystem;

        private readonly ILogger<DeviceInstallLogUseCase> _logger;

        public DeviceInstallLogUseCase(
            IDirectorySystem directorySystem,
            IFileSystem fileSystem,
            ILogger<DeviceInstallLogUseCase> logger)
        {
            _directorySystem = directorySystem;
            _fileSystem = fileSystem;
            _logger = logger;

            var osPath = _fileSystem.GetOsPath();
            // The path of the source log file, worked out once when the object is built.
            _sourceLogFilePath = _fileSystem.PathCombine(osPath, "inf", Constants.DeviceInstallLogFileName);
        }

        public Task<DeviceInstallResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect Device Install Log...");

            cancellationToken.ThrowIfCancellationRequested();

            // From here on, output holds the full target file path, not the folder passed in.
            output = _fileSystem.PathCombine(output, Constants.DeviceInstallLogFileName);

            // The source check comes first, so nothing is created in the output folder when there
            // is no log to copy.
            if (!_fileSystem.Exists(_sourceLogFilePath))
            {
                _logger.LogWarning("Directory not found: {FilePath}", output);
                return Task.FromResult(DeviceInstallResponse.FileNotFound);
            }

            // Path.GetDirectoryName undoes the combine above and yields the original output
            // folder; Create reports failure through its bool result, which is turned into
            // DirectoryCreationFailed.
            if (!_directorySystem.Create(Path.GetDirectoryName(output)))
            {
                _logger.LogWarning("Create directory failed {FilePath}", output);
                return Task.FromResult(DeviceInstallResponse.DirectoryCreationFailed);
            }

            _fileSystem.Copy(_sourceLogFilePath, output);

            _logger.LogInformation("Collect Device Install Log end!");

            return Task.FromResult(DeviceInstallResponse.Success);
        }
    }
}
