using MiraDex.Core.Exceptions;
using MiraDex.Core.Extensions;
using MiraDex.Core.Models;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.Plugins.Collector.Windows;

/// <summary>
/// Directory operations over System.IO.
/// </summary>
public class DirectorySystem : IDirectorySystem
{
    private ILogger<DirectorySystem> logger;

    public DirectorySystem(ILogger<DirectorySystem> logger)
    {
        this.logger = logger;
    }

    public bool Exists(string path)
    {
        return Directory.Exists(path);
    }

    public IEnumerable<string> EnumerateFileSystemEntries(string path, string searchPattern, SearchOption searchOption)
    {
        if (!Exists(path))
        {
            return Array.Empty<string>();
        }

        return Directory.EnumerateFileSystemEntries(path, searchPattern, searchOption);
    }

    public IEnumerable<string> EnumerateFileSystemEntries(string path, string searchPattern)
    {
        return EnumerateFileSystemEntries(path, searchPattern, SearchOption.TopDirectoryOnly);
    }

    /// <summary>
    /// Lists the tree recursively. Windows has no aliases: symbolic links and junctions are listed
    /// with the marker in front of their path and are not followed.
    /// </summary>
    public IEnumerable<DirectoryStructureModel> GetDirectoryStructure(string directoryPath, string aliasMarker)
    {
        var options = new EnumerationOptions { RecurseSubdirectories = true, AttributesToSkip = 0 };

        foreach (var entry in new DirectoryInfo(directoryPath).EnumerateFileSystemInfos("*", options))
        {
            var isLink = entry.LinkTarget != null;

            yield return new DirectoryStructureModel
            {
                AbsolutePath = (isLink ? aliasMarker : string.Empty) + entry.FullName,
                IsSymbolicLink = isLink,
                LinkTarget = entry.LinkTarget ?? string.Empty
            };
        }
    }

    public bool Create(string path)
    {
        return Directory.CreateDirectory(path).Exists;
    }

    public bool Delete(string path, bool recursive)
    {
        Directory.Delete(path, recursive);

        return !Exists(path);
    }

    /// <summary>
    /// Returns true when the directory is already absent. Delete failures are swallowed.
    /// </summary>
    public bool SafeDelete(string directory)
    {
        if (!Directory.Exists(directory))
        {
            return true;
        }

        try
        {
            Directory.Delete(directory, true);
        }
        catch
        {
            // ignored
        }

        return !Directory.Exists(directory);
    }

    public DirectoryInfo GetParent(string path)
    {
        return Directory.GetParent(path)!;
    }

    public string[] GetFiles(string path, string searchPattern)
    {
        return Directory.GetFiles(path, searchPattern);
    }

    public string[] GetFiles(string path)
    {
        return Directory.GetFiles(path);
    }

    public string[] GetDirectories(string path)
    {
        return Directory.GetDirectories(path);
    }

    public long GetDirectorySize(string path)
    {
        if (!Exists(path))
        {
            throw new DirectoryNotFoundException("Directory not found: " + path);
        }

        return new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
    }

    /// <summary>
    /// Recursive copy that overwrites existing files. Files locked by another process are logged
    /// and skipped; other I/O errors propagate.
    /// </summary>
    public void Copy(string sourceDir, string destinationDir)
    {
        var directory = new DirectoryInfo(sourceDir);

        if (!directory.Exists)
            throw new DirectoryNotFoundException("Source directory does not exist: " + sourceDir);

        Directory.CreateDirectory(destinationDir);

        foreach (var file in directory.GetFiles())
        {
            try
            {
                file.CopyTo(Path.Combine(destinationDir, file.Name), true);
            }
            catch (IOException exception) when (exception.ToSystemErrorCode().ToEnum<SystemErrorCodes>() is
                                                    SystemErrorCodes.SHARING_VIOLATION or SystemErrorCodes.LOCK_VIOLATION)
            {
                logger.LogWarning("File " + file.FullName + " is in use. Skipping.");
            }
        }

        foreach (var subDirectory in directory.GetDirectories())
        {
            Copy(subDirectory.FullName, Path.Combine(destinationDir, subDirectory.Name));
        }
    }
}
