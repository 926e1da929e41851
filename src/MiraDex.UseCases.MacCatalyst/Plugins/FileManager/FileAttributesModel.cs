/*
 * Immutable record describing one file-system entry: its owner and group, size, dates, type,
 * permissions, link and alias state, and whether it exists or is a directory. Every property can
 * be set only once, through an object initializer.
 */
namespace MiraDex.UseCases.MacCatalyst.Plugins.FileManager;

public record FileAttributesModel()
{
    public required int FileOwnerAccountId { get; init; }
    /// <summary>
    /// Stored as an int, not a bool.
    /// </summary>
    public required int FileExtensionHidden { get; init; }
    public required long FileSize { get; init; }
    public required int FileGroupOwnerAccountId { get; init; }
    public required DateTime FileCreationDate { get; init; }
    /// <summary>
    /// Every property is required, so callers must set it. The empty-string defaults are therefore
    /// never what a caller ends up seeing.
    /// </summary>
    public required string FileOwnerAccountName { get; init; } = string.Empty;
    public required string FileType { get; init; } = string.Empty;
    public required string FileGroupOwnerAccountName { get; init; } = string.Empty;
    public required DateTime FileModificationDate { get; init; }
    public required string Path { get; init; } = string.Empty;
    public required int NumericPermissions { get; init; }
    public required string SymbolicPermissions { get; init; } = string.Empty;
    public required bool IsSymbolicLink { get; init; }
    public required bool IsAlias { get; init; }
    public required string LinkTarget { get; init; } = string.Empty;
    public required string AbsolutePath { get; init; } = string.Empty;
    public required bool IsExist { get; init; }
    public required bool IsDirectory { get; init; }
}
