using MiraDex.Core.Exceptions;
using MiraDex.Core.Extensions;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.Plugins.Collector.Windows;

public class FileSystem : IFileSystem
{
    private ILogger<FileSystem> logger;

    public FileSystem(ILogger<FileSystem> logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Copies one file, creating the destination's parent folders, or a folder into destFileName
    /// under its own name ("C:\a\logs" to "D:\out" gives "D:\out\logs\..."). A file in use by
    /// another process is logged and skipped; other I/O errors propagate.
    /// </summary>
    public void Copy(string sourceFileName, string destFileName)
    {
        try
        {
            EnsureDirectoryCreated(destFileName);

            if (!Directory.Exists(sourceFileName))
            {
                File.Copy(sourceFileName, destFileName, true);
                return;
            }

            var folder = Path.Combine(destFileName, Path.GetFileName(sourceFileName.TrimEnd('\\', '/')));

            foreach (var file in Directory.EnumerateFiles(sourceFileName, "*", SearchOption.AllDirectories))
            {
                Copy(file, Path.Combine(folder, Path.GetRelativePath(sourceFileName, file)));
            }
        }
        catch (IOException exception) when (exception.ToSystemErrorCode().ToEnum<SystemErrorCodes>() == SystemErrorCodes.SHARING_VIOLATION)
        {
            logger.LogWarning("File " + sourceFileName + " is in use. Skipping.");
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

    /// <summary>
    /// Expands environment variables, so "%AppData%\Obvoto" becomes "C:\Users\me\AppData\Roaming\Obvoto".
    /// Unknown variables are left as they are.
    /// </summary>
    public string ResolvePath(string path)
    {
        return Environment.ExpandEnvironmentVariables(path);
    }

    public void EnsureDirectoryCreated(string path)
    {
        var directory = Path.GetDirectoryName(path);

        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }
    }

    /// <summary>
    /// Creates an empty file; given a source file, the new file takes its attributes and times.
    /// </summary>
    public bool CreateEmptyFile(string path, string sourceAttributesPath = "")
    {
        EnsureDirectoryCreated(path);

        File.Create(path).Close();

        if (!string.IsNullOrEmpty(sourceAttributesPath))
        {
            File.SetCreationTime(path, File.GetCreationTime(sourceAttributesPath));
            File.SetLastWriteTime(path, File.GetLastWriteTime(sourceAttributesPath));
            File.SetAttributes(path, File.GetAttributes(sourceAttributesPath));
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
        return Directory.GetParent(path)?.FullName ?? string.Empty;
    }

    public string PathCombine(params string[] paths)
    {
        return Path.Combine(paths);
    }

    /// <summary>
    /// Returns true when the file is already absent. Delete failures are swallowed.
    /// </summary>
    public bool Delete(string path)
    {
        if (!File.Exists(path))
        {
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

    /// <summary>
    /// Reports failure through the result and the log instead of throwing.
    /// </summary>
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
            throw;
        }
    }

    public IEnumerable<string> ReadAllLines(string path)
    {
        return File.ReadAllLines(path, System.Text.Encoding.UTF8);
    }

    public void AppendAllLines(string path, IEnumerable<string> contents)
    {
        EnsureDirectoryCreated(path);

        File.AppendAllLines(path, contents, System.Text.Encoding.UTF8);
    }

    public string GetTempPath()
    {
        return Path.GetTempPath();
    }
}
