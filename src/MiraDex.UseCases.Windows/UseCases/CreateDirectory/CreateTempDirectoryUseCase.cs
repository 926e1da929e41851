/*
 * Prepares a fresh working folder tree for one collection run and returns where everything should
 * go. It first removes the whole base folder from Constants.WindowsTempDirectory if present, so
 * earlier runs' output does not pile up. It then builds a timestamped run folder from the injected
 * TimeProvider and creates two subfolders inside it, one for support info and one for attachments.
 * Zip file paths carrying the same timestamp are worked out and returned but not created. The
 * response is the one place later steps learn these paths, so they depend on this call having run
 * first.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.CreateTempDirectory;

namespace MiraDex.UseCases.Windows.UseCases.CreateDirectory
{
    public class CreateTempDirectoryUseCase
        : ICreateTempDirectoryUseCase
    {
        /// <summary>
        /// Folder checks, deletes and creates all go through this abstraction.
        /// </summary>
        private readonly IDirectorySystem _directorySystem;
        /// <summary>
        /// Used here only to join path parts.
        /// </summary>
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<CreateTempDirectoryUseCase> _logger;
        /// <summary>
        /// The clock comes from the caller, so the timestamp in every returned path follows
        /// whatever TimeProvider is injected.
        /// </summary>
        private readonly TimeProvider _timeProvider;

        public CreateTempDirectoryUseCase(
            ILogger<CreateTempDirectoryUseCase> logger,
            IDirectorySystem directorySystem,
            IFileSystem fileSystem,
            TimeProvider timeProvider)
        {
            _logger = logger;

            _directorySystem = directorySystem;
            _fileSystem = fileSystem;
            _timeProvider = timeProvider;
        }

        public Task<CreateTempDirectoryUseCaseResponse> Create(CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Create Temp Directory...");

            // Cancellation is only checked here, before any delete, so a cancelled call leaves the
            // disk untouched; once past this point, the method runs to the end.
            cancellationToken.ThrowIfCancellationRequested();

            var obvotoPath = Constants.WindowsTempDirectory;

            // Deleting recursively clears every earlier timestamp folder under the base path, not
            // just a clashing one.
            if (_directorySystem.Exists(obvotoPath))
            {
                _directorySystem.Delete(obvotoPath, true);
            }

            // The one timestamp string is reused for the folder name, both zip names and the
            // response, so they always match each other.
            var timeStamp = _timeProvider.GetLocalNow().ToString(Constants.TimestampDirectoryFormat);
            var tempPath = _fileSystem.PathCombine(obvotoPath, timeStamp);
            var supportInfoDirectoryPath = _fileSystem.PathCombine(tempPath, Constants.SupportInfoDirectoryName);
            var attachmentsDirectoryPath = _fileSystem.PathCombine(tempPath, Constants.AttachmentsDirectoryName);

            // The zip names come from format strings with the timestamp as argument {0}; the zip
            // paths sit directly in the run folder, beside the two subfolders and not inside them.
            var supportInfoZipFileName = string.Format(Constants.SupportInfoFileNameFormat, timeStamp);
            var supportInfoZipFullPath = _fileSystem.PathCombine(tempPath, supportInfoZipFileName);
            var attachmentsZipFileName = string.Format(Constants.AttachmentsFileNameFormat, timeStamp);
            var attachmentsZipFullPath = _fileSystem.PathCombine(tempPath, attachmentsZipFileName);

            // This guards against a run folder with the same timestamp being present when this
            // point is reached.
            if (_directorySystem.Exists(tempPath))
            {
                _directorySystem.Delete(tempPath, true);
            }

            // The run folder is created before its two subfolders.
            _directorySystem.Create(tempPath);
            _directorySystem.Create(supportInfoDirectoryPath);
            _directorySystem.Create(attachmentsDirectoryPath);

            _logger.LogInformation("Create Temp Directory end! {TempPath}", tempPath);

            var response = new CreateTempDirectoryUseCaseResponse
            {
                BaseDirectoryPath = tempPath,
                SupportInfoDirectoryPath = supportInfoDirectoryPath,
                SupportInfoZipFilePath = supportInfoZipFullPath,
                AttachmentsDirectoryPath = attachmentsDirectoryPath,
                AttachmentsZipFilePath = attachmentsZipFullPath,
                Timestamp = timeStamp
            };

            // The work is synchronous; the result is only wrapped in a finished Task to match the
            // interface.
            return Task.FromResult(response);
        }
    }
}
