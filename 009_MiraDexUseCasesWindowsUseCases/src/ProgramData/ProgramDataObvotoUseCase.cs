namespace MiraDex.UseCases.Windows.UseCases.ProgramData;

using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using System;

public class ProgramDataObvotoUseCase : IProgramDataObvotoUseCase
{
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

    public Task<ProgramDataResponse> Collect(string output, CancellationToken cancellationToken = default(CancellationToken))
    {
        _logger.LogInformation("Collect Obvoto Program Data...");
        cancellationToken.ThrowIfCancellationRequested();
        string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        string text = _fileSystem.PathCombine(folderPath, "Obvoto");
        // A missing source folder is reported as DirectoryNotFound, not as an error.
        if (!_directorySystem.Exists(text))
        {
            _logger.LogWarning("{Path} not found", text);
            return Task.FromResult(ProgramDataResponse.DirectoryNotFound);
        }
        // The copy goes to output/ProgramData/Obvoto, mirroring the source folder layout.
        string text2 = _fileSystem.PathCombine(output, "ProgramData", "Obvoto");
        _directorySystem.Copy(text, text2);
        // The copy is treated as successful when the target folder exists afterwards; the files
        // inside are not checked.
        if (_directorySystem.Exists(text2))
        {
            _logger.LogInformation("Collect Obvoto Program Data end!");
            return Task.FromResult(ProgramDataResponse.Success);
        }
        _logger.LogWarning("{Path} not found", text2);
        return Task.FromResult(ProgramDataResponse.DirectoryNotFound);
    }
}
