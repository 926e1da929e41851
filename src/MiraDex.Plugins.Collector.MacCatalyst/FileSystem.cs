/*
 * Wraps System.IO file operations behind IFileSystem, creating missing parent folders before
 * writes and resolving "~/" paths against the user profile folder. Copy asks the injected file
 * manager for the source's attributes. For a directory source it also asks for the directory
 * structure, then copies each plain file by calling itself. Errors are handled differently by each
 * method: Delete and WriteAllBytes return false, ReadAllText logs and rethrows, and Copy logs and
 * skips a file hit by a sharing violation.
 */
using MiraDex.Core.Exceptions;
using MiraDex.Core.Extensions;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.FileManager;

namespace MiraDex.Plugins.Collector.MacCatalyst;

public class FileSystem : IFileSystem
{
    /// <summary>
    /// ResolvePath strips these two characters before combining the rest with the user profile
    /// folder.
    /// </summary>
    private const string UserPath = "~/";
    private IFileManager fileManager;
    private ILogger<FileSystem> logger;

    public FileSystem(IFileManager fileManager, ILogger<FileSystem> logger)
    {
        this.fileManager = fileManager;
        this.logger = logger;
    }

    public void Copy(string sourceFileName, string destFileName)
    {
        try
        {
            // The destination's parent folder is created even when the source turns out to be a
            // dangling link and nothing is copied.
            EnsureDirectoryCreated(destFileName);

            var attributes = fileManager.GetAttributes(sourceFileName);

            // A symbolic link whose target is missing is skipped without a log entry.
            if (attributes is { IsSymbolicLink: true, IsExist: false })
            {
                return;
            }

            if (!attributes.IsDirectory)
            {
                File.Copy(sourceFileName, destFileName, true);
            }
            else
            {
                // Directory contents go under destFileName plus the source folder's name, so
                // copying /a/docs to /b yields /b/docs/...; EnsureDirectoryCreated creates only
                // that path's parent, which is destFileName itself.
                var fileName = Path.GetFileName(sourceFileName);

                EnsureDirectoryCreated(Path.Combine(destFileName, fileName));

                // The whole structure is read into a list before any file is copied.
                var structure = fileManager.GetDirectoryStructure(attributes.AbsolutePath, "alias", "").ToList();

                foreach (var directoryStructureModel in structure)
                {
                    // Links, aliases and directories are not copied themselves; each folder a
                    // copied file needs is created when the recursive call ensures its parent
                    // exists.
                    if (!directoryStructureModel.IsSymbolicLink && !directoryStructureModel.IsAlias &&
                        !fileManager.GetAttributes(directoryStructureModel.AbsolutePath).IsDirectory)
                    {
                        // Maps a source entry to the destination by swapping the source root for
                        // the new root, so /a/docs/x.txt becomes /b/docs/x.txt.
                        var newDestFileName = directoryStructureModel.AbsolutePath.Replace(attributes.AbsolutePath,
                            Path.Combine(destFileName, fileName));

                        Copy(directoryStructureModel.AbsolutePath, newDestFileName);
                    }
                }
            }
        }
        catch (IOException exception)
        {
            var code = exception.ToSystemErrorCode().ToEnum<SystemErrorCodes>();

            // Only a sharing violation is skipped here, whereas DirectorySystem.Copy also skips
            // lock violations. Each recursive call has its own try, so a file in use inside a
            // directory does not stop the other files.
            if (code == SystemErrorCodes.SHARING_VIOLATION)
            {
                logger.LogWarning("File " + sourceFileName + " is in use. Skipping.");
            }
            else
            {
                throw;
            }
        }
    }

    public bool Exists(string path)
    {
        return File.Exists(path);
    }

    public string GetFileName(string path)
    {
        return Path.GetFileName(path);
    }

    public string ResolvePath(string path)
    {
        // Any path without the "~/" prefix, including a bare "~", is returned unchanged;
        // "~/Library/x" becomes the profile folder combined with "Library/x".
        if (!path.StartsWith(UserPath))
        {
            return path;
        }

        var directory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        return Path.Combine(directory, path.Substring(2, path.Length - 2));
    }

    public void EnsureDirectoryCreated(string path)
    {
        // Only the parent of path is checked and created, so a folder path must end in a file name
        // for its last segment to be created.
        if (Directory.Exists(Path.GetDirectoryName(path) ?? string.Empty))
        {
            return;
        }

        Directory.CreateDirectory(Path.GetDirectoryName(path) ?? string.Empty);
    }

    public bool CreateEmptyFile(string path, string sourceAttributesPath = "")
    {
        EnsureDirectoryCreated(path);

        // Without a source path, File.Create makes a zero-length file, or truncates an existing
        // one. With a source path, the file manager creates the file using that source's
        // attributes.
        if (string.IsNullOrEmpty(sourceAttributesPath))
        {
            // Close releases the stream that File.Create opens, so the file is not held open.
            File.Create(path).Close();
        }
        else
        {
            fileManager.CreateEmptyFile(path, sourceAttributesPath);
        }

        return File.Exists(path);
    }

    public bool CreateFile(string path, string content)
    {
        EnsureDirectoryCreated(path);

        File.WriteAllText(path, content, encoding: System.Text.Encoding.UTF8);

        return File.Exists(path);
    }

    public string GetParentPath(string path)
    {
        // Gives an empty string instead of null when the path has no parent.
        return Directory.GetParent(path)?.FullName ?? string.Empty;
    }

    public string PathCombine(params string[] paths)
    {
        return Path.Combine(paths);
    }

    public bool Delete(string path)
    {
        if (!File.Exists(path))
        {
            // A file that is already absent counts as deleted.
            return true;
        }

        try
        {
            File.Delete(path);
        }
        catch
        {
            // ignored
        }

        // Delete errors are swallowed, so the result comes only from the final existence check.
        return !File.Exists(path);
    }

    public DateTime GetCreationTime(string path)
    {
        return File.GetCreationTime(path);
    }

    public string GetApplicationDataPath()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    }

    public string GetApplicationLocalDataPath()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
    }

    public string GetOsPath()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.Windows);
    }

    public long GetFileSize(string path)
    {
        return new FileInfo(path).Length;
    }

    public bool WriteAllBytes(string path, byte[] bytes)
    {
        try
        {
            EnsureDirectoryCreated(path);

            File.WriteAllBytes(path, bytes);

            return true;
        }
        catch (Exception exception)
        {
            // Failures while creating the folder or writing the file are logged and reported as
            // false, not thrown.
            logger.LogError(exception, "Failed to write bytes to file {Path}", path);

            return false;
        }
    }

    public string ReadAllText(string path)
    {
        try
        {
            return File.ReadAllText(path, System.Text.Encoding.UTF8);
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Failed to read text from file {Path}", path);
            // The exception is logged, then rethrown with its original stack trace.
            throw;
        }
    }

    public IEnumerable<string> ReadAllLines(string path)
    {
        return File.ReadAllLines(path);
    }

    public void AppendAllLines(string path, IEnumerable<string> contents)
    {
        EnsureDirectoryCreated(path);

        // AppendAllLines creates the file if it does not exist.
        File.AppendAllLines(path, contents);
    }

    public string GetTempPath()
    {
        return Path.GetTempPath();
    }
}
