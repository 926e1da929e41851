/*
 * Copies the Obvoto folder from the machine-wide application data directory into the collection
 * output and reports the result as a ProgramDataResponse. The work runs synchronously, so the
 * returned Task is already completed. Cancellation is checked only once, before any filesystem
 * access.
 */
namespace MiraDex.UseCases.Windows.UseCases.ProgramData;

using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using System;

public class ProgramDataObvotoUseCase : IProgramDataObvotoUseCase
{
    /// <summary>
    /// This folder name is used both under the common application data folder and under the
    /// output's ProgramData subfolder.
    /// </summary>
    private const string ObvotoAppDirectoryPath = "Obvoto";

    private readonly IDirectorySystem _directorySystem;

    private readonly IFileSystem _fileSystem;

    private readonly ILogger<ProgramDataObvotoUseCase> _logger;

    public ProgramDataObvotoUseCase(ILogger<ProgramDataObvotoUseCase> logger, IDirectorySystem directorySystem, IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    public Task<ProgramDataResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Obvoto Program Data...");
        cancellationToken.ThrowIfCancellationRequested();
        string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        string inputPath = _fileSystem.PathCombine(folderPath, ObvotoAppDirectoryPath);
        // A missing source is not treated as an error: a warning is logged and DirectoryNotFound
        // is returned without touching the output.
        if (!_directorySystem.Exists(inputPath))
        {
            _logger.LogWarning("{Path} not found", inputPath);
            return Task.FromResult(ProgramDataResponse.DirectoryNotFound);
        }
        // The copy goes to output/ProgramData/Obvoto, mirroring the source folder layout.
        string outputPath = _fileSystem.PathCombine(output, "ProgramData", ObvotoAppDirectoryPath);
        _directorySystem.Copy(inputPath, outputPath);
        // Success is judged only by whether the destination exists after the copy, so a copy that
        // leaves nothing behind also returns DirectoryNotFound.
        if (_directorySystem.Exists(outputPath))
        {
            _logger.LogInformation("Collect Obvoto Program Data end!");
            return Task.FromResult(ProgramDataResponse.Success);
        }
        _logger.LogWarning("{Path} not found", outputPath);
        return Task.FromResult(ProgramDataResponse.DirectoryNotFound);
    }
}
