/*
 * Gathers the launch agent and daemon property lists from two system folders and the user's home
 * folder into one LaunchItems.log under the output folder. Collect walks the three folders in list
 * order and reads every .plist found in each. Each file is appended as a header line naming the
 * file, followed by its lines, each indented by a tab. Nothing is awaited, and the method returns
 * a completed task.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.LaunchTask;

public class LaunchItemsUseCase : ILaunchItemsUseCase
{
    private const string LaunchItemsFileName = "LaunchItems.log";
    /// <summary>
    /// Sections appear in the log in this order. The tilde entry goes through ResolvePath for
    /// listing, and its raw text is also compared by exact match further down to build the header
    /// prefix.
    /// </summary>
    private readonly List<string> _listLaunchItemsDirectoryPath =
    [
        "/Library/LaunchAgents",
        "/Library/LaunchDaemons",
        "~/Library/LaunchAgents"
    ];

    private readonly ILogger<ILaunchItemsUseCase> _logger;
    private readonly IFileSystem _fileSystem;
    private readonly IDirectorySystem _directorySystem;

    public LaunchItemsUseCase(ILogger<ILaunchItemsUseCase> logger, IFileSystem fileSystem,
        IDirectorySystem directorySystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
        _directorySystem = directorySystem;
    }

    public Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect LaunchItems...");

        cancellationToken.ThrowIfCancellationRequested();

        foreach (var launchItemsDirectoryPath in _listLaunchItemsDirectoryPath)
        {
            var directoryPath = _fileSystem.ResolvePath(launchItemsDirectoryPath);
            var enumeratedFiles = _directorySystem.EnumerateFileSystemEntries(directoryPath, "*.plist");

            string directoryPathReplace;
            // The header is made by removing '<folder>/' from the enumerated path. For the home
            // entry the tilde is first rewritten as /Users/<home folder name>, so
            // /Users/<name>/Library/LaunchAgents/a.plist gives header a.plist. If that prefix does
            // not occur in a path, the header keeps the full path.
            if (launchItemsDirectoryPath == "~/Library/LaunchAgents") 
            {
                var userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                var directoryName = new DirectoryInfo(userProfile).Name;
                directoryPathReplace = launchItemsDirectoryPath.Replace("~", $"/Users/{directoryName}");
            }
            else
            {
                directoryPathReplace = launchItemsDirectoryPath;
            }

            // Files from every folder go to this same output path.
            var outputPath = $"{output}{Constants.PathSeparator}{LaunchItemsFileName}";
            foreach (var file in enumeratedFiles)
            {
                var content = _fileSystem.ReadAllLines(file)
                    .Select(x => $"\t{x}")
                    .ToList();
                content.Insert(0, file.Replace($"{directoryPathReplace}/", string.Empty));
                _fileSystem.AppendAllLines(outputPath, content);
            }
        }

        _logger.LogInformation("Collect LaunchItems end!");
        return Task.CompletedTask;
    }
}
