namespace MiraDex.Core.Plugins.Plist;

/// <summary>
/// Represents an abstraction for reading, writing, and accessing property list (plist) files.
/// Plist files are commonly used for storing application configuration and structured data, especially in macOS environments.
/// </summary>
/// <remarks>
/// The IPlist interface defines methods for interacting with plist files, including reading entire files, writing data, and accessing individual objects within the file.
/// Implementations are responsible for handling the underlying file format conversions and error handling, providing a consistent interface for plist operations across different application contexts.
/// This interface is mainly used for Mac.
/// </remarks>
public interface IPlist
{
    /// <summary>
    /// Values come back as plain objects, so callers must cast them to the expected type.
    /// </summary>
    Dictionary<string, object> Read(string path);
    
    /// <summary>
    /// Writes the whole dictionary to the path, not just changed keys.
    /// </summary>
    void Write(string path, Dictionary<string, object> data);

    /// <summary>
    /// Reads a single key from the file at the path; the return is untyped like Read.
    /// </summary>
    object GetObject(string path, string key);
}
