namespace MiraDex.Core.Plugins.FileSystem;

/// <summary>
/// Provides an abstraction for common file system operations such as reading, writing, copying, deleting, and
/// manipulating files and directories.
/// </summary>
/// <remarks>
/// The IFileSystem interface defines a set of methods that encapsulate typical file system tasks, including file and
/// directory management, path resolution, and retrieving file metadata. This abstraction allows for greater testability
/// and decoupling from the underlying operating system's file APIs, enabling mocking or alternative implementations for
/// unit testing scenarios. All methods operate synchronously and may throw standard IO exceptions on failure. The
/// interface is suitable for scenarios where file system access needs to be controlled or replaced, such as in unit
/// tests or applications that support multiple storage backends.
/// </remarks>
public interface IFileSystem
{
    void Copy(string sourceFileName, string destFileName);
    
    bool Exists(string path);
    
    string GetFileName(string path);
    
    /// <summary>
    /// Returns the resolved form of the path, so callers should use the returned value rather than
    /// the input.
    /// </summary>
    string ResolvePath(string path);
    
    void EnsureDirectoryCreated(string path);
    
    /// <summary>
    /// An empty sourceAttributesPath means no source file is given to take attributes from.
    /// </summary>
    bool CreateEmptyFile(string path, string sourceAttributesPath = "");

    /// <summary>
    /// Returns false rather than throwing when the file cannot be written.
    /// </summary>
    bool CreateFile(string path, string content);

    string GetParentPath(string path);

    /// <summary>
    /// Accepts any number of segments, joined in the order given.
    /// </summary>
    string PathCombine(params string[] paths);

    bool Delete(string path);

    DateTime GetCreationTime(string path);

    string GetApplicationDataPath();
    
    string GetApplicationLocalDataPath();

    string GetOsPath();

    long GetFileSize(string path);
    
    /// <summary>
    /// Returns false rather than throwing when the bytes cannot be written.
    /// </summary>
    bool WriteAllBytes(string path, byte[] bytes);
    
    string ReadAllText(string path);

    IEnumerable<string> ReadAllLines(string path);

    /// <summary>
    /// Adds the lines to the end of the file, creating it when absent.
    /// </summary>
    void AppendAllLines(string path, IEnumerable<string> contents);

    string GetTempPath();
}
