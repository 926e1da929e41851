namespace MiraDex.Core.Models;

/// <summary>
/// One entry of a directory tree, with where it points when it is an alias or a symbolic link.
/// </summary>
public class DirectoryStructureModel
{
    public string AbsolutePath { get; set; } = string.Empty;

    public bool IsAlias { get; set; }

    public bool IsSymbolicLink { get; set; }

    public string LinkTarget { get; set; } = string.Empty;
}
