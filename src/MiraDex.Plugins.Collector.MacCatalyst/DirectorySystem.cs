/*
 * Wraps System.IO.Directory calls behind IDirectorySystem and adds existence checks, a delete that
 * swallows errors, a recursive size sum and a recursive copy. Listing a directory's structure is
 * handed to the injected file manager. The logger is used only by Copy, to report files it skips
 * because they are in use. Both EnumerateFileSystemEntries overloads go through the three-argument
 * one, so a missing directory yields an empty sequence.
 */
using MiraDex.Core.Exceptions;
using MiraDex.Core.Extensions;
using MiraDex.Core.Models;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.FileManager;

namespace MiraDex.Plugins.Collector.MacCatalyst;

public class DirectorySystem : IDirectorySystem
{
    private IFileManager fileManager;
    private ILogger<DirectorySystem> logger;

    public DirectorySystem(IFileManager fileManager, ILogger<DirectorySystem> logger)
    {
        this.fileManager = fileManager;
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
            // Returns an empty sequence where Directory.EnumerateFileSystemEntries would throw
            // DirectoryNotFoundException.
            return Array.Empty<string>();
        }

        return Directory.EnumerateFileSystemEntries(path, searchPattern, searchOption);
    }

    public IEnumerable<string> EnumerateFileSystemEntries(string path, string searchPattern)
    {
        return EnumerateFileSystemEntries(path, searchPattern, SearchOption.TopDirectoryOnly);
    }

    public IEnumerable<DirectoryStructureModel> GetDirectoryStructure(string directoryPath,
        string aliasMarker)
    {
        // An empty parent path makes the file manager report entries under directoryPath itself.
        return fileManager.GetDirectoryStructure(directoryPath, aliasMarker, "");
    }

    public bool Create(string path)
    {
        // CreateDirectory also returns the directory when it already exists, so that case gives
        // true as well.
        return Directory.CreateDirectory(path).Exists;
    }

    public bool Delete(string path, bool recursive)
    {
        Directory.Delete(path, recursive);

        // Directory.Delete throws if the path is missing, or if it is not empty and recursive is
        // false; this check runs only when the call returns.
        return !Exists(path);
    }

    public bool SafeDelete(string directory)
    {
        // A directory that is already absent counts as deleted.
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

        // Any exception from the delete is swallowed, so the result depends only on whether the
        // directory is still there.
        return !Directory.Exists(directory);
    }

    public DirectoryInfo GetParent(string path)
    {
        // Directory.GetParent returns null for a root path, and that null is passed on despite the
        // non-nullable return type.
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

        var directoryInfo = new DirectoryInfo(path);

        // Adds up the lengths of files at every depth; folders add nothing, so a tree with no
        // files gives 0. For example, a 10-byte file at the top and a 20-byte file in a subfolder
        // give 30.
        return directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
    }

    /// <summary>
    /// Copies the files at this level, overwriting existing ones, then recurses into each
    /// subdirectory, so the destination mirrors the source tree.
    /// </summary>
    public void Copy(string sourceDir, string destinationDir)
    {
        var directory = new DirectoryInfo(sourceDir);

        if (!directory.Exists)
            throw new DirectoryNotFoundException("Source directory does not exist: " + sourceDir);

        if (!Directory.Exists(destinationDir))
        {
            Directory.CreateDirectory(destinationDir);
        }

        foreach (var file in directory.GetFiles())
        {
            var tempPath = Path.Combine(destinationDir, file.Name);

            try
            {
                file.CopyTo(tempPath, true);
            }
            catch (IOException exception)
            {
                // Only sharing and lock violations are tolerated: the file is logged and skipped.
                // Any other IOException propagates and stops the rest of the copy.
                switch (exception.ToSystemErrorCode().ToEnum<SystemErrorCodes>())
                {
                    case SystemErrorCodes.SHARING_VIOLATION or SystemErrorCodes.LOCK_VIOLATION:
                        logger.LogWarning("File " + file.FullName + " is in use. Skipping.");
                        continue;

                    default:
                        throw;
                }
            }
        }

        foreach (var subDirectory in directory.GetDirectories())
        {
            var tempPath = Path.Combine(destinationDir, subDirectory.Name);
            // The recursive call creates tempPath itself, through the existence check at its
            // start.
            Copy(subDirectory.FullName, tempPath);
        }
    }
}
