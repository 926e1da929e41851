using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.Performance;

/// <summary>
/// Use case for collecting performance log information from a Windows device.
/// </summary>
public class PerformanceLogUseCase : IPerformanceLogUseCase
{
    /// <summary>
    /// Path to the Windows performance log data store.
    /// Contains system performance metrics and benchmark results.
    /// </summary>
    private static readonly string PefDataStorePath =
        $"Performance{Core.Constants.PathSeparator}WinSAT{Core.Constants.PathSeparator}DataStore";

    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<PerformanceLogUseCase> _logger;

    /// <summary>
    /// Initializes a new instance of the PerformanceLogUseCase class.
    /// </summary>
    public PerformanceLogUseCase(IDirectorySystem directorySystem, IFileSystem fileSystem,
        ILogger<PerformanceLogUseCase> logger)
    {
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
        _logger = logger;
    }

    /// <summary>
    /// Collects performance log information from the Windows device.
    /// Windows stores performance logs in XML format in the performance data directory.
    /// </summary>
    /// <param name="output">The output directory path where the performance log will be saved.</param>
    /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
    /// <returns>
    /// <see cref="PerformanceLogResponse.Success"/> if performance logs were found and collected,
    /// <see cref="PerformanceLogResponse.DirectoryNotFound"/> if the performance directory doesn't exist,
    /// or <see cref="PerformanceLogResponse.FileNotFound"/> if no performance log files exist.
    /// </returns>
    public Task<PerformanceLogResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Performance Log...");

        cancellationToken.ThrowIfCancellationRequested();

        output = _fileSystem.PathCombine(output, "Performance.xml");

        // The parent of the System folder is the Windows root, so the store path resolves under
        // it.
        var parent = _directorySystem.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System));
        // With no parent the root becomes empty and the store path is taken as relative to the
        // current directory.
        var rootPath = parent?.FullName ?? string.Empty;

        var fullPath = _fileSystem.PathCombine(rootPath, PefDataStorePath);

        if (!_directorySystem.Exists(fullPath))
        {
            _logger.LogWarning("{PerformanceTitle} directory not found", "Performance");
            return Task.FromResult(PerformanceLogResponse.DirectoryNotFound);
        }

        // Only files whose names contain "Formal.Assessment" count; other files in the store are
        // ignored.
        var files = _directorySystem.GetFiles(fullPath, "*Formal.Assessment*");
        if (files.Length == 0)
        {
            _logger.LogWarning("{PerformanceFileName} not found", "Performance.xml");
            return Task.FromResult(PerformanceLogResponse.FileNotFound);
        }

        //Copy recent file
        var dt = DateTime.MinValue;
        var recentFile = string.Empty;

        try
        {
            foreach (var file in files)
            {
                // Files reporting DateTime.MinValue are skipped, so if every file does, recentFile
                // stays empty and the copy throws into the catch below.
                var dt1 = _fileSystem.GetCreationTime(file);
                if (dt1 == DateTime.MinValue)
                {
                    continue;
                }

                // A strictly greater time is needed to replace the pick, so on equal creation
                // times the first file listed wins.
                if (dt1.CompareTo(dt) > 0)
                {
                    dt = dt1;
                    recentFile = file;
                }
            }

            // Any failure here, including the copy itself, is reported as GetCreationTimeFailed.
            _fileSystem.Copy(recentFile, output);
            _logger.LogInformation("Collect Performance Log end!");

            return Task.FromResult(PerformanceLogResponse.Success);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex.Message, ex);
            _logger.LogWarning("Failed to get creation time of {PerformanceFileName}", "Performance.xml");
            return Task.FromResult(PerformanceLogResponse.GetCreationTimeFailed);
        }
    }
}
