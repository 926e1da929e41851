/*
 * Builds a fresh working folder tree for one collection run and returns its paths. Create deletes
 * the whole base temp folder if it is present, which removes the output of any earlier run. It
 * then names a run folder from the local time and computes the support-info and attachments
 * folders and the two zip file paths inside it. It creates the folders, including crashLogs and
 * Others under support info, which match the subfolders the crash and /tmp collectors write into.
 * The zip paths are only computed, not created. The response carries every path and the timestamp
 * for later steps.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.CreateTempDirectory;

namespace MiraDex.UseCases.MacCatalyst.UseCases.CreateDirectory;

public class CreateTempDirectoryUseCase : ICreateTempDirectoryUseCase
{
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<CreateTempDirectoryUseCase> _logger;
    private readonly TimeProvider _timeProvider;

    public CreateTempDirectoryUseCase(ILogger<CreateTempDirectoryUseCase> logger, IDirectorySystem directorySystem,
        IFileSystem fileSystem, TimeProvider timeProvider)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
        _timeProvider = timeProvider;
    }

    public Task<CreateTempDirectoryUseCaseResponse> Create(CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Create Temp Directory...");
        cancellationToken.ThrowIfCancellationRequested();

        // Clean Temp Directory
        var baseTempDirectoryPath = Constants.MacTempDirectory;
        if (_directorySystem.Exists(baseTempDirectoryPath))
        {
            _logger.LogWarning("Base Temp Directory {BaseTempDirectory} existed, delete base directory.",
                baseTempDirectoryPath);
            // The delete is recursive, so it clears every earlier timestamped run under the base
            // folder, not just one with the same name.
            _directorySystem.Delete(baseTempDirectoryPath, true);
        }

        // The same timestamp string names the run folder and is substituted into both zip file
        // name formats, which ties the archives to this run's folder.
        var timestamp = _timeProvider.GetLocalNow().ToString(Constants.TimestampDirectoryFormat);
        var baseDirectoryPath = _fileSystem.PathCombine(baseTempDirectoryPath, timestamp);
        var supportInfoDirectoryPath = _fileSystem.PathCombine(baseDirectoryPath, Constants.SupportInfoDirectoryName);
        var attachmentsDirectoryPath = _fileSystem.PathCombine(baseDirectoryPath, Constants.AttachmentsDirectoryName);
        var supportInfoZipFileName = string.Format(Constants.SupportInfoFileNameFormat, timestamp);
        var supportInfoZipFilePath = _fileSystem.PathCombine(baseDirectoryPath, supportInfoZipFileName);
        var attachmentsZipFileName = string.Format(Constants.AttachmentsFileNameFormat, timestamp);
        var attachmentsZipFilePath = _fileSystem.PathCombine(baseDirectoryPath, attachmentsZipFileName);

        // Makes sure the timestamped folder starts empty even if it still exists after the cleanup
        // above.
        if (_directorySystem.Exists(baseDirectoryPath))
        {
            _logger.LogWarning("Temp directory {TempPath} existed, delete temp directory.", baseDirectoryPath);
            _directorySystem.Delete(baseDirectoryPath, true);
        }

        // The parent is created before its children, following the nesting of the paths; crashLogs
        // and Others sit inside the support-info folder, so that folder comes first.
        _directorySystem.Create(baseDirectoryPath);
        _directorySystem.Create(supportInfoDirectoryPath);
        _directorySystem.Create(attachmentsDirectoryPath);
        _directorySystem.Create(_fileSystem.PathCombine(supportInfoDirectoryPath, "crashLogs"));
        _directorySystem.Create(_fileSystem.PathCombine(supportInfoDirectoryPath, "Others"));

        _logger.LogInformation("Create Temp Directory end: {TempPath}", baseDirectoryPath);
        return Task.FromResult(new CreateTempDirectoryUseCaseResponse
        {
            BaseDirectoryPath = baseDirectoryPath,
            SupportInfoDirectoryPath = supportInfoDirectoryPath,
            SupportInfoZipFilePath = supportInfoZipFilePath,
            AttachmentsDirectoryPath = attachmentsDirectoryPath,
            AttachmentsZipFilePath = attachmentsZipFilePath,
            Timestamp = timestamp
        });
    }
}
