/*
 * Copies the XSplit Broadcaster log folder from the machine-wide application data directory into
 * the output folder, under a matching ProgramData subpath. The work runs synchronously and its
 * result is returned as an already completed task. DirectoryNotFound is reported when the source
 * folder is missing, or when no destination folder exists after the copy.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MiraDex.Core;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.ProgramData;

public class ProgramDataXSplitUseCase : IProgramDataXSplitUseCase
{
    /// <summary>
    /// Relative path, built with Constants.PathSeparator and appended to the common application
    /// data folder.
    /// </summary>
    private static readonly string XSplitDirectoryPath = $"XSplit{Constants.PathSeparator}Broadcaster{Constants.PathSeparator}logs";

    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<ProgramDataXSplitUseCase> _logger;

    public ProgramDataXSplitUseCase(ILogger<ProgramDataXSplitUseCase> logger, IDirectorySystem directorySystem, IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    public Task<ProgramDataResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect XSplit Program Data...");
        // Cancellation is checked only here, before any file work; the copy call receives no
        // token.
        cancellationToken.ThrowIfCancellationRequested();

        string pathProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        string inputPath = _fileSystem.PathCombine(pathProgramData, XSplitDirectoryPath);

        // A missing source returns early, so no output folder is created.
        if (!_directorySystem.Exists(inputPath))
        {
            _logger.LogWarning("{Path} not found", inputPath);

            return Task.FromResult(ProgramDataResponse.DirectoryNotFound);
        }

        string outputPath = _fileSystem.PathCombine(output, "ProgramData", "XSplit", "Broadcaster", "logs");

        _directorySystem.Copy(inputPath, outputPath);

        // Success is judged only by the destination folder existing, not by what was copied into
        // it.
        if (_directorySystem.Exists(outputPath))
        {
            _logger.LogInformation("Collect XSplit Program Data end!");

            return Task.FromResult(ProgramDataResponse.Success);
        }

        _logger.LogWarning("{Path} not found", outputPath);

        return Task.FromResult(ProgramDataResponse.DirectoryNotFound);
    }
}
