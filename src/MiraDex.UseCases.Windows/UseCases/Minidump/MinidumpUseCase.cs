using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.UseCases.Windows.UseCases.Minidump;

/// <summary>
/// Use case for collecting Windows minidump files from a Windows device for system crash analysis and debugging.
/// </summary>
public class MinidumpUseCase : IMinidumpUseCase
{
    private ILogger<MinidumpUseCase> _logger;
    private IDirectorySystem _directorySystem;
    private IFileSystem _fileSystem;
    private ISpawnProcess _spawnProcess;

    /// <summary>
    /// Initializes a new instance of the MinidumpUseCase class.
    /// </summary>
    public MinidumpUseCase(ILogger<MinidumpUseCase> logger, IDirectorySystem directorySystem, IFileSystem fileSystem, ISpawnProcess spawnProcess)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
        _spawnProcess = spawnProcess;
    }

    /// <summary>
    /// Collects minidump files from the Windows device.
    /// Windows stores crash dumps in the Minidump directory in the system root.
    /// If access is denied (non-elevated), falls back to elevated PowerShell via UAC.
    /// </summary>
    /// <param name="output">The output directory path where the minidump file will be saved.</param>
    /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
    /// <returns>
    /// <see cref="MinidumpResponse.Success"/> if minidump files were found and collected,
    /// <see cref="MinidumpResponse.DirectoryNotFound"/> if the minidump directory doesn't exist,
    /// or <see cref="MinidumpResponse.FileNotFound"/> if no minidump files exist.
    /// </returns>
    public async Task<MinidumpResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Minidump...");

        cancellationToken.ThrowIfCancellationRequested();

        output = _fileSystem.PathCombine(output, "Minidump.dmp");

        _logger.LogInformation("Prepare Minidump file " + output);

        var parent = _directorySystem.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System));
        // Unlike the performance log, a missing parent is not handled here and throws.
        var rootPath = parent.FullName;

        var fullPath = _fileSystem.PathCombine(rootPath, "Minidump");

        if (!_directorySystem.Exists(fullPath))
        {
            _logger.LogWarning("{MiniDumpTitle} directory not found", "Minidump");
            return MinidumpResponse.DirectoryNotFound;
        }

        // Attempt direct access first
        string[] files;
        try
        {
            // Listing is tried without elevation first; only an access-denied error takes the
            // elevated route.
            files = _directorySystem.GetFiles(fullPath);
        }
        catch (UnauthorizedAccessException)
        {
            // Access denied — fall back to elevated process
            _logger.LogWarning("Access denied to {MiniDumpTitle} directory, falling back to elevated process", "Minidump");
            // The elevated path does its own newest-file pick in PowerShell and skips the
            // empty-folder check below.
            return await CollectElevated(fullPath, output, cancellationToken);
        }

        if (files.Length == 0)
        {
            _logger.LogWarning("{MiniDumpFileName} not found", "Minidump.dmp");
            return MinidumpResponse.FileNotFound;
        }

        //Copy recent file

        var dt = DateTime.MinValue;
        var recentFile = string.Empty;

        foreach (var file in files)
        {
            var dt1 = _fileSystem.GetCreationTime(file);
            // If every file reports DateTime.MinValue, recentFile stays empty and the copy call
            // receives an empty source path.
            if (dt1 == DateTime.MinValue)
            {
                continue;
            }

            if (dt1.CompareTo(dt) > 0)
            {
                dt = dt1;
                recentFile = file;
            }
        }

        _fileSystem.Copy(recentFile, output);
        _logger.LogInformation("Collect Minidump end!");

        return MinidumpResponse.Success;
    }

    private async Task<MinidumpResponse> CollectElevated(string dmpDirectory, string output, CancellationToken cancellationToken)
    {
        // Single quotes are doubled because PowerShell single-quoted strings use '' as an escaped
        // quote; the paths are embedded in such strings.
        var escapedDirectory = dmpDirectory.Replace("'", "''");
        var escapedOutput = output.Replace("'", "''");
        // Sorting by CreationTime descending and taking the first item matches the newest-file
        // choice of the direct path.
        var command = $"Get-ChildItem '{escapedDirectory}' -File | Sort-Object CreationTime -Descending | Select-Object -First 1 | Copy-Item -Destination '{escapedOutput}'";
        // The whole command is wrapped in double quotes for powershell.exe, so a double quote in
        // either path would break the argument.
        var exitCode = await _spawnProcess.ExecuteElevated("powershell.exe", $"-NoProfile -Command \"{command}\"", cancellationToken);

        if (exitCode != 0)
        {
            _logger.LogWarning("Elevated minidump collection failed with exit code {ExitCode}", exitCode);
            // A nonzero exit is reported as FileNotFound, the same code as a missing file.
            return MinidumpResponse.FileNotFound;
        }

        // An empty folder gives exit code 0 with nothing copied, so the output file is checked to
        // tell success apart.
        if (!_fileSystem.Exists(output))
        {
            _logger.LogWarning("{MiniDumpFileName} not created after elevated collection", "Minidump.dmp");
            return MinidumpResponse.FileNotFound;
        }

        _logger.LogInformation("Collect Minidump via elevated process end!");
        return MinidumpResponse.Success;
    }
}
