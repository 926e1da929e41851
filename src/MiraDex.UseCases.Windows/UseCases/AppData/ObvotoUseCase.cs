/*
 * Walks "%AppData%\Obvoto" mostly two levels down: files at the root, files inside each
 * first-level folder, then each second-level folder. Each second-level folder is matched against a
 * chain of else-if rules on its parent's name and its own. The first matching rule alone decides
 * what happens to that folder: copy it whole, copy chosen files such as manifest.json or the
 * newest backup, write empty placeholder files, or only log the files it holds. Destination paths
 * are rebuilt from the last one or two segments of the source path, split on
 * Constants.PathSeparator. Cancellation is checked only once, before any copying, and the method
 * runs synchronously inside Task.FromResult.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.AppData;

/// <summary>
/// Copies the Obvoto application-data folder into "&lt;folderPath&gt;\AppData\Obvoto", with
/// per-folder rules for StreamDeck, VoiceSync, CameraHub and crash dumps. It always reports
/// success, including when the source folder is absent.
/// </summary>
public class ObvotoUseCase : IObvotoUseCase
{
    /// <summary>
    /// Resolved once in the constructor from the application-data path; every later existence check
    /// and enumeration starts from it.
    /// </summary>
    private readonly string _applicationDirectory;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<ObvotoUseCase> _logger;

    public ObvotoUseCase(ILogger<ObvotoUseCase> logger, IDirectorySystem directorySystem, IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;

        var appDataPath = _fileSystem.GetApplicationDataPath();
        _applicationDirectory = _fileSystem.PathCombine(appDataPath, "Obvoto");
    }

    /// <summary>
    /// isAddSoftDump only changes how a "Dumps" subfolder is treated: when true it is copied like
    /// other folders, and when false its files are only logged.
    /// </summary>
    public Task<ObvotoResponse> Collect(string folderPath, bool isAddSoftDump = false,
        CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Obvoto with IsAddSoftDump: {IsAddSoftDump}...", isAddSoftDump);

        cancellationToken.ThrowIfCancellationRequested();

        if (!_directorySystem.Exists(_applicationDirectory))
        {
            _logger.LogWarning(
                "Directory not found: {Directory}", _applicationDirectory);
            
            // Nothing is created in the output when the source is absent.
            return Task.FromResult(ObvotoResponse.Success);
        }

        var fullAppDataObvotoPath = _fileSystem.PathCombine(folderPath, "AppData",
            "Obvoto");

        // Created before any copy so the root-level files below have a folder to land in; deeper
        // destinations are created on demand.
        _directorySystem.Create(fullAppDataObvotoPath);

        // Files directly in the root go straight into "AppData\Obvoto" under their own names.
        foreach (var filePath in _directorySystem.GetFiles(_applicationDirectory))
        {
            var fileName = _fileSystem.GetFileName(filePath) ?? string.Empty;
            var destinationFilePath = _fileSystem.PathCombine(fullAppDataObvotoPath,
                fileName);
            _fileSystem.Copy(filePath, destinationFilePath);
        }

        // Each first-level folder is handled in two passes: its own files first, then its
        // subfolders through the rule chain.
        foreach (var directoryPath in _directorySystem.GetDirectories(_applicationDirectory))
        {
            // A "Reporter" folder is skipped entirely, files and subfolders alike.
            if (directoryPath.EndsWith(Constants.PathSeparator + "Reporter")) continue; // Ignore
            foreach (var filePath in _directorySystem.GetFiles(directoryPath))
            {
                // The check sits inside the file loop, so VoiceSync's own files are skipped but
                // its subfolders still reach the VoiceSync rule below.
                if (directoryPath.EndsWith(Constants.PathSeparator + "VoiceSync")) continue; // Ignore

                // The last path segment gives the folder name. For example,
                // "...\Obvoto\StreamDeck" yields "StreamDeck", so its files land in
                // "AppData\Obvoto\StreamDeck".
                var curVariables = directoryPath.Split(Constants.PathSeparator);
                // GetLength(0) is the length of the one-dimensional split array, so lastIndex - 1
                // indexes the last segment.
                var lastIndex = curVariables.GetLength(0);
                var fileName = _fileSystem.GetFileName(filePath) ?? string.Empty;
                // Ends as "<folderPath>\AppData\Obvoto\<first-level name>", created at most once
                // per folder by the existence check below.
                var destinationDirectoryPath = _fileSystem.PathCombine(folderPath,
                    _fileSystem.PathCombine("AppData", "Obvoto", curVariables[lastIndex - 1]));

                if (!_directorySystem.Exists(destinationDirectoryPath))
                {
                    _directorySystem.Create(destinationDirectoryPath);
                }

                _fileSystem.Copy(filePath, _fileSystem.PathCombine(destinationDirectoryPath, fileName));
            }

            // Rules are tested top to bottom. StreamDeck subfolders other than Plugins, Backup and
            // NodeJS, and CameraHub subfolders other than AiOperator and Tmp, fall through to the
            // last two rules.
            foreach (var subDirectoryPath in _directorySystem.GetDirectories(directoryPath))
            {
                if (directoryPath.EndsWith(Constants.PathSeparator + "StreamDeck") &&
                    subDirectoryPath.EndsWith(Constants.PathSeparator + "Plugins"))
                {
                    // Each plugin folder under StreamDeck\Plugins contributes only the files
                    // matching the pattern "manifest.json"; its other contents are not copied.
                    foreach (var pluginSubPath in _directorySystem.GetDirectories(subDirectoryPath))
                    foreach (var filePath in _directorySystem.GetFiles(pluginSubPath, "manifest.json"))
                    {
                        var curVariables = pluginSubPath.Split(Constants.PathSeparator);
                        var lastIndex = curVariables.GetLength(0);
                        var fileName = _fileSystem.GetFileName(filePath) ?? string.Empty;
                        // The last two segments of the plugin path keep the layout:
                        // "...\StreamDeck\Plugins\<plugin>" goes to
                        // "AppData\Obvoto\StreamDeck\Plugins\<plugin>".
                        var destinationDirectoryPath = _fileSystem.PathCombine(folderPath,
                            _fileSystem.PathCombine("AppData", "Obvoto", "StreamDeck",
                                curVariables[lastIndex - 2], curVariables[lastIndex - 1]));

                        if (!_directorySystem.Exists(destinationDirectoryPath))
                        {
                            _directorySystem.Create(destinationDirectoryPath);
                        }

                        _fileSystem.Copy(filePath,
                            _fileSystem.PathCombine(destinationDirectoryPath, fileName));
                    }
                }
                else if (directoryPath.EndsWith(Constants.PathSeparator + "StreamDeck") &&
                         subDirectoryPath.EndsWith(Constants.PathSeparator + "Backup"))
                {
                    // Starting from DateTime.MinValue means the first file always qualifies; an
                    // empty Backup folder leaves filePath empty and nothing is copied.
                    var fileCreationTime = DateTime.MinValue;
                    var filePath = string.Empty;

                    foreach (var subDirectoryFilePath in _directorySystem.GetFiles(subDirectoryPath))
                    {
                        // The >= comparison lets a later-listed file win a tie in creation time:
                        // for creation times t1 < t2 = t3, the third file is kept. Only this
                        // single newest backup is copied.
                        if (_fileSystem.GetCreationTime(subDirectoryFilePath) >= fileCreationTime)
                        {
                            fileCreationTime = _fileSystem.GetCreationTime(subDirectoryFilePath);
                            filePath = subDirectoryFilePath;
                        }
                    }

                    if (!string.IsNullOrEmpty(filePath))
                    {
                        var curVariables = subDirectoryPath.Split(Constants.PathSeparator);
                        var lastIndex = curVariables.GetLength(0);
                        var fileName = _fileSystem.GetFileName(filePath) ?? string.Empty;
                        // The chosen file goes to "AppData\Obvoto\StreamDeck\Backup" under its own
                        // name.
                        var destinationDirectoryPath = _fileSystem.PathCombine(folderPath,
                            _fileSystem.PathCombine("AppData", "Obvoto", "StreamDeck",
                                curVariables[lastIndex - 1]));

                        if (!_directorySystem.Exists(destinationDirectoryPath))
                        {
                            _directorySystem.Create(destinationDirectoryPath);
                        }

                        _fileSystem.Copy(filePath,
                            _fileSystem.PathCombine(destinationDirectoryPath, fileName));
                    }
                }
                else if (directoryPath.EndsWith(Constants.PathSeparator + "StreamDeck") &&
                         subDirectoryPath.EndsWith(Constants.PathSeparator + "NodeJS"))
                {
                    // Only files matching "manifest.json" in the NodeJS folder are copied, to
                    // "AppData\Obvoto\StreamDeck\NodeJS".
                    foreach (var filePath in _directorySystem.GetFiles(subDirectoryPath, "manifest.json"))
                    {
                        var curVariables = subDirectoryPath.Split(Constants.PathSeparator);
                        var lastIndex = curVariables.GetLength(0);
                        var fileName = _fileSystem.GetFileName(filePath) ?? string.Empty;
                        var destinationDirectoryPath = _fileSystem.PathCombine(folderPath,
                            _fileSystem.PathCombine("AppData", "Obvoto", "StreamDeck",
                                curVariables[lastIndex - 1]));

                        if (!_directorySystem.Exists(destinationDirectoryPath))
                        {
                            _directorySystem.Create(destinationDirectoryPath);
                        }

                        _fileSystem.Copy(filePath, _fileSystem.PathCombine(destinationDirectoryPath, fileName));
                    }
                }
                else if (directoryPath.EndsWith(Constants.PathSeparator + "VoiceSync"))
                {
                    // These are filled by the Backup or logs case below and checked afterwards, so
                    // one copy step serves both cases.
                    var curVariables = Array.Empty<string>();
                    var lastIndex = 0;
                    var sourceDirectoryPath = string.Empty;
                    var fullDestinationDirectoryPath = string.Empty;

                    // Every VoiceSync subfolder is caught by this rule. The continue statements
                    // move on to the next subfolder, so VoiceSync content never reaches the
                    // general copy rule.
                    if (subDirectoryPath.EndsWith(Constants.PathSeparator + "Backup"))
                    {
                        var subDirectories = _directorySystem.GetDirectories(subDirectoryPath);
                        if (subDirectories == null || subDirectories.Length == 0)
                        {
                            _logger.LogWarning("No subfolders found in VoiceSync Backup directory.");
                            continue;
                        }

                        // Only a child named "logs" is taken; if none exists, the paths stay empty
                        // and the warning below fires.
                        foreach (var subDirectoryPath2 in subDirectories)
                        {
                            if (subDirectoryPath2.EndsWith(Constants.PathSeparator + "logs"))
                            {
                                curVariables = subDirectoryPath2.Split(Constants.PathSeparator);
                                lastIndex = curVariables.GetLength(0);
                                sourceDirectoryPath = subDirectoryPath2;
                                // Keeps two segments, so "...\VoiceSync\Backup\logs" goes to
                                // "AppData\Obvoto\VoiceSync\Backup\logs".
                                fullDestinationDirectoryPath = _fileSystem.PathCombine(
                                    folderPath,
                                    _fileSystem.PathCombine("AppData", "Obvoto", "VoiceSync",
                                        curVariables[lastIndex - 2], curVariables[lastIndex - 1]));
                            }
                        }
                    }
                    else if (subDirectoryPath.EndsWith(Constants.PathSeparator + "logs"))
                    {
                        curVariables = subDirectoryPath.Split(Constants.PathSeparator);
                        lastIndex = curVariables.GetLength(0);
                        sourceDirectoryPath = subDirectoryPath;
                        // A direct logs folder keeps one segment: "...\VoiceSync\logs" goes to
                        // "AppData\Obvoto\VoiceSync\logs".
                        fullDestinationDirectoryPath = _fileSystem.PathCombine(
                           folderPath,
                            _fileSystem.PathCombine("AppData", "Obvoto", "VoiceSync",
                                curVariables[lastIndex - 1]));
                    }
                    else
                    {
                        // Any VoiceSync subfolder other than Backup or logs is logged and not
                        // copied.
                        _logger.LogWarning("Unexpected subdirectory in VoiceSync: {SubDir}", subDirectoryPath);
                        continue;
                    }

                    // Reached when Backup held subfolders but none named logs.
                    if (string.IsNullOrEmpty(sourceDirectoryPath) ||
                        string.IsNullOrEmpty(fullDestinationDirectoryPath))
                    {
                        _logger.LogWarning("Source or destination directory is empty for VoiceSync.");
                        continue;
                    }

                    if (!_directorySystem.Exists(fullDestinationDirectoryPath))
                    {
                        _directorySystem.Create(fullDestinationDirectoryPath);
                    }

                    // The whole logs folder is copied, after its destination is created if needed.
                    _directorySystem.Copy(sourceDirectoryPath, fullDestinationDirectoryPath);
                }
                else if (directoryPath.EndsWith(Constants.PathSeparator + "CameraHub") &&
                         subDirectoryPath.EndsWith(Constants.PathSeparator + "AiOperator"))
                {
                }
                else if (directoryPath.EndsWith(Constants.PathSeparator + "CameraHub") &&
                         subDirectoryPath.EndsWith(Constants.PathSeparator + "Tmp"))
                {
                    // The total size, as reported by GetDirectorySize, picks between a full copy
                    // and a names-only copy.
                    var cameraHubTmpSize = _directorySystem.GetDirectorySize(subDirectoryPath);
                    // 104857600 bytes is 100 * 1024 * 1024; a folder of exactly that size still
                    // gets the full copy because the test is <=.
                    const int hundredMegaBytes = 104857600;
                    if (cameraHubTmpSize <= hundredMegaBytes)
                    {
                        // Only subfolders of Tmp are copied; files lying directly in Tmp are not
                        // taken in either case. Each subfolder goes to
                        // "AppData\Obvoto\CameraHub\Tmp\<name>".
                        var subDirectories = _directorySystem.GetDirectories(subDirectoryPath);
                        foreach (var tmpSubDirectoryPath in subDirectories)
                        {
                            var curVariables = tmpSubDirectoryPath.Split(Constants.PathSeparator);
                            var lastIndex = curVariables.GetLength(0);

                            var destinationDirectoryPath = _fileSystem.PathCombine(folderPath,
                                _fileSystem.PathCombine("AppData", "Obvoto", "CameraHub", "Tmp",
                                    curVariables[lastIndex - 1]));

                            if (!_directorySystem.Exists(destinationDirectoryPath))
                            {
                                _directorySystem.Create(destinationDirectoryPath);
                            }

                            // The whole subfolder is copied, contents included.
                            _directorySystem.Copy(tmpSubDirectoryPath, destinationDirectoryPath);
                        }
                    }
                    else
                    {
                        // Over the limit, the same destination folders are made but only file
                        // names are kept.
                        var subDirectories = _directorySystem.GetDirectories(subDirectoryPath);
                        foreach (var tmpSubDirectoryPath in subDirectories)
                        {
                            var curVariables = tmpSubDirectoryPath.Split(Constants.PathSeparator);
                            var lastIndex = curVariables.GetLength(0);
                            var destinationDirectoryPath = _fileSystem.PathCombine(folderPath,
                                _fileSystem.PathCombine("AppData", "Obvoto", "CameraHub", "Tmp",
                                    curVariables[lastIndex - 1]));

                            if (!_directorySystem.Exists(destinationDirectoryPath))
                            {
                                _directorySystem.Create(destinationDirectoryPath);
                            }

                            foreach (var subDirectoryFilePath in _directorySystem.GetFiles(
                                         tmpSubDirectoryPath))
                            {
                                var fileName = _fileSystem.GetFileName(subDirectoryFilePath) ?? string.Empty;
                                var destinationFilePath =
                                    _fileSystem.PathCombine(destinationDirectoryPath, fileName);

                                // An empty file with the source's name records that the file
                                // existed without copying its content.
                                _fileSystem.CreateEmptyFile(destinationFilePath, "");
                            }
                        }
                    }
                }
                else if ((subDirectoryPath.EndsWith(Constants.PathSeparator + "Dumps") & isAddSoftDump) ||
                         (!subDirectoryPath.EndsWith(Constants.PathSeparator + "Dumps")
                          && !subDirectoryPath.EndsWith(Constants.PathSeparator + "Audio")
                          && !subDirectoryPath.EndsWith(Constants.PathSeparator + "IconPacks")
                          && !subDirectoryPath.EndsWith(Constants.PathSeparator + "Temp")
                          && !subDirectoryPath.EndsWith(Constants.PathSeparator + "Tmp")
                          && !subDirectoryPath.EndsWith(Constants.PathSeparator + "Sentry")
                          && !subDirectoryPath.EndsWith(Constants.PathSeparator + "SW")))
                {
                    var curVariables = subDirectoryPath.Split(Constants.PathSeparator);
                    var lastIndex = curVariables.GetLength(0);
                    // The destination keeps both the parent and child folder names. For example,
                    // "...\Obvoto\CameraHub\Logs" goes to "AppData\Obvoto\CameraHub\Logs".
                    _directorySystem.Copy(subDirectoryPath,
                        _fileSystem.PathCombine(folderPath, "AppData", "Obvoto",
                            curVariables[lastIndex - 2], curVariables[lastIndex - 1]));
                    _logger.LogInformation(
                        $"{_applicationDirectory}\\AppData\\Obvoto\\{curVariables[lastIndex - 2]}\\{curVariables[lastIndex - 1]} found");
                }
                else
                {
                    // Excluded folders, including Dumps when isAddSoftDump is false, are not
                    // copied; each of their files is only logged with its creation time and size.
                    foreach (var filePath in _directorySystem.GetFiles(subDirectoryPath))
                    {
                        var fileCreationTime = _fileSystem.GetCreationTime(filePath);
                        var fileSize = _fileSystem.GetFileSize(filePath);
                        var message = $"Crash dump existing -> {filePath} Date: {fileCreationTime} Size: {fileSize}";
                        _logger.LogInformation(message);
                    }
                }
            }
        }

        _logger.LogInformation(_applicationDirectory + "AppData\\Obvoto found");
        _logger.LogInformation("Collect Obvoto end!");
        // Success is returned whatever was found or skipped above.
        return Task.FromResult(ObvotoResponse.Success);
    }
}
