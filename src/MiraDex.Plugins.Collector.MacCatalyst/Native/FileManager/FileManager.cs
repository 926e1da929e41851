/*
 * Reads file attributes and walks directory trees through macOS Foundation via MonoMac, treating
 * both symbolic links and Finder aliases as links to resolve. GetAttributes gathers the raw
 * attribute dictionary, the link and alias flags, the resolved target and existence into one
 * model. GetDirectoryStructure calls GetAttributes for each entry and descends into linked
 * directories, adding the caller's marker to the paths of link entries. A thread-static set of
 * targets being walked stops link cycles from recursing without end.
 */
using MiraDex.Core.Models;
using MiraDex.Plugins.Collector.MacCatalyst.Models;
using MiraDex.UseCases.MacCatalyst.Plugins.FileManager;
using MonoMac.Foundation;

namespace MiraDex.Plugins.Collector.MacCatalyst.Native.FileManager;

public class FileManager : IFileManager
{
    /// <summary>
    /// Holds the link targets being descended on this thread. Each target is added before its walk
    /// and removed afterwards, so a target cannot be re-entered from inside its own walk, but can
    /// be walked again later through another link.
    /// </summary>
    [ThreadStatic] private static HashSet<string>? _walkedTargets;
    private static bool IsAlias(string path)
    {
        // If TryGetResource fails, value stays null and the result is false.
        NSUrl.FromFilename(path).TryGetResource(NSUrl.IsAliasFileKey, out var value);

        return value?.ToString() == "1";
    }

    public FileAttributesModel GetAttributes(string path)
    {
        try
        {
            var isDirectory = false;

            // Keys and values become strings; a null dictionary gives an empty map.
            var attributes = GetAttributesDictionary(path)
                ?.ToDictionary(x => x.Key.ToString(), x => x.Value?.ToString() ?? string.Empty) ??
                             new Dictionary<string, string>();

            var isLink = IsSymbolicLink(path);

            var isAlias = IsAlias(path);

            // A target is resolved only for links and aliases; other paths get an empty string.
            var linkPath = isLink || isAlias ? LinkTarget(path) : string.Empty;

            // For an alias, existence and isDirectory come from its resolved target, and an alias
            // with no resolved target counts as missing. Otherwise FileExists follows a symbolic
            // link, so a dangling link reports false.
            var fileExists = isAlias ? !string.IsNullOrEmpty(linkPath) &&
                                       NSFileManager.DefaultManager.FileExists(linkPath, ref isDirectory)
                : NSFileManager.DefaultManager.FileExists(path, ref isDirectory);

            var fileAttributesModel =
                new NativeFileAttributesModel(attributes, path, isLink, isAlias, linkPath, fileExists, isDirectory);

            return fileAttributesModel.ToFileAttributesModel();
        }
        catch (Exception)
        {
            // Any exception gives a model marked missing, with zero or empty fields and both paths
            // set to the input, so GetDirectoryStructure treats it as a non-directory.
            return new FileAttributesModel
            {
                Path = path, AbsolutePath = path, IsExist = false,
                FileOwnerAccountId = 0, FileExtensionHidden = 0, FileSize = 0, FileGroupOwnerAccountId = 0,
                FileCreationDate = DateTime.MinValue, FileOwnerAccountName = string.Empty, FileType = string.Empty,
                FileGroupOwnerAccountName = string.Empty, FileModificationDate = DateTime.MinValue, NumericPermissions = 0,
                SymbolicPermissions = string.Empty, IsSymbolicLink = false, IsAlias = false, LinkTarget = string.Empty,
                IsDirectory = false
            };
        }
    }

    /// <summary>
    /// Sends fileAttributesAtPath:traverseLink: through the Objective-C runtime. With traverseLink
    /// false, a link's own attributes are read rather than its target's.
    /// </summary>
    private static NSDictionary? GetAttributesDictionary(string path, bool traverseLink = false)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        var nativePath = NSString.CreateNative(path);

        var value =
            MonoMac.ObjCRuntime.Runtime.GetNSObject<NSDictionary>(
                MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSend_IntPtr_bool(
                    NSFileManager.DefaultManager.Handle, MonoMac.ObjCRuntime.Selector.GetHandle("fileAttributesAtPath:traverseLink:"),
                    nativePath, traverseLink));

        // The native string is released only after GetNSObject has wrapped the returned
        // dictionary.
        NSString.ReleaseNative(nativePath);

        return value!;
    }

    public void CreateEmptyFile(string destination, string sourceAttributesPath)
    {
        var attributes = GetAttributesDictionary(sourceAttributesPath);

        // Empty data gives a zero-length file, created with the source path's attribute
        // dictionary.
        NSFileManager.DefaultManager.CreateFile(destination, NSData.FromString(string.Empty), attributes);
    }

    /// <summary>
    /// Yields entries lazily. A non-empty parentPath means the walk is inside a linked directory:
    /// reported paths are rebuilt under parentPath, and LinkTarget holds the real path.
    /// </summary>
    public IEnumerable<DirectoryStructureModel> GetDirectoryStructure(string directoryPath,
        string aliasMarker, string parentPath = "")
    {
        var directory = new DirectoryInfo(directoryPath);
        var directoryFullName = directory.FullName;

        var attributes = GetAttributes(directoryFullName);

        if (!attributes.IsDirectory)
        {
            // A non-directory, or a path whose attributes could not be read, yields nothing.
            yield break;
        }

        // When the start path is itself a link, its target is enumerated but entries are reported
        // under the link. For a link /x/l pointing to /y/d, entry f appears as /x/l/f with
        // LinkTarget /y/d/f.
        if (attributes.IsSymbolicLink || attributes.IsAlias)
        {
            parentPath = directoryFullName;
            directory = new DirectoryInfo(attributes.AbsolutePath);
            directoryFullName = directory.FullName;
        }

        // The enumerator also descends into subfolders and returns paths relative to the root,
        // such as "sub/f.txt", which are appended to the root path below.
        var directoryEnumerator = NSFileManager.DefaultManager.GetEnumerator(directoryFullName);

        while (directoryEnumerator?.NextObject() is { } file)
        {
            var fileName = file.ToString();
            var fileFullPath = directoryFullName + "/" + fileName;

            var currentFileFullPath = string.IsNullOrEmpty(parentPath)
                ? fileFullPath
                : parentPath + "/" + fileName;

            var newFileLinkPath = string.IsNullOrEmpty(parentPath) ? string.Empty : fileFullPath;
            var entryAttributes = GetAttributes(fileFullPath);

            // Plain entries, and link entries whose AbsolutePath is empty, are yielded as they
            // are, without the marker.
            if (entryAttributes is { IsSymbolicLink: false, IsAlias: false } ||
                string.IsNullOrEmpty(entryAttributes.AbsolutePath))
            {
                yield return new DirectoryStructureModel
                {
                    AbsolutePath = currentFileFullPath,
                    IsAlias = entryAttributes.IsAlias,
                    IsSymbolicLink = entryAttributes.IsSymbolicLink,
                    LinkTarget = newFileLinkPath
                };
            }
            else if (directoryPath != entryAttributes.AbsolutePath &&
                     !directoryPath.StartsWith(entryAttributes.AbsolutePath))
            {
                // Reached only when the link's AbsolutePath is neither directoryPath nor a prefix
                // of it. Links to the walked folder or to one of its ancestors are neither yielded
                // nor followed.
                if (!entryAttributes.IsDirectory)
                {
                    // A link to a file is yielded with the marker prefix and is not followed.
                    yield return new DirectoryStructureModel
                    {
                        AbsolutePath = aliasMarker + currentFileFullPath,
                        IsAlias = entryAttributes.IsAlias,
                        IsSymbolicLink = entryAttributes.IsSymbolicLink,
                        LinkTarget = newFileLinkPath
                    };
                }
                else
                {
                    yield return new DirectoryStructureModel
                    {
                        AbsolutePath = aliasMarker + currentFileFullPath,
                        IsAlias = entryAttributes.IsAlias,
                        IsSymbolicLink = entryAttributes.IsSymbolicLink,
                        LinkTarget = newFileLinkPath
                    };

                    _walkedTargets ??= new HashSet<string>();
                    // When this target is already being walked further up the chain, the link
                    // entry has still been yielded, but it is not descended into again.
                    if (!_walkedTargets.Add(entryAttributes.AbsolutePath))
                    {
                        continue;
                    }

                    List<DirectoryStructureModel> structure;
                    try
                    {
                        // ToList runs the lazy nested walk inside the try. Without it, finally
                        // would remove the target before any nested entry is enumerated, and the
                        // cycle guard would not hold.
                        structure = GetDirectoryStructure(entryAttributes.AbsolutePath, aliasMarker,
                            currentFileFullPath).ToList();
                    }
                    finally
                    {
                        // Removing the target confines the guard to the current chain of nested
                        // walks.
                        _walkedTargets.Remove(entryAttributes.AbsolutePath);
                    }

                    foreach (var item in structure)
                    {
                        yield return item;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resolves an alias through its bookmark data and a symbolic link through FileInfo.LinkTarget;
    /// any other path gives an empty string.
    /// </summary>
    private string LinkTarget(string path)
    {
        var url = NSUrl.FromFilename(path);

        var symbolicLinkUrl = NSUrl.FromFilename(path);

        var isAlias = false;

        var isSymbolicLink = IsSymbolicLink(path);

        if (!isSymbolicLink)
        {
            // Alias status is checked only when the path is not a symbolic link, so a symbolic
            // link is never resolved as an alias.
            isAlias = IsAlias(path);
        }

        if (!isSymbolicLink && !isAlias)
        {
            return string.Empty;
        }

        if (isAlias)
        {
            // Reads the alias file's bookmark data and resolves it without showing UI; if nothing
            // resolves, the result is an empty string.
            var bookmarkData = NSUrl.GetBookmarkData(url!, out NSError? _);

            var resolvedBookmark = NSUrl.FromBookmarkData(bookmarkData,
                NSUrlBookmarkResolutionOptions.WithoutUI, url, out var _, out _);

            return resolvedBookmark?.Path ?? string.Empty;
        }
        else
        {
            var fileInfo = new FileInfo(symbolicLinkUrl!.Path!);

            // For a symbolic link, this gives the stored target resolved against the link's folder, or
            // the link's full name if none is found.
            var target = fileInfo.LinkTarget;
            return target == null ? fileInfo.FullName : Path.GetFullPath(target, fileInfo.DirectoryName!);
        }
    }

    private static bool IsSymbolicLink(string path)
    {
        NSUrl.FromFilename(path).TryGetResource(NSUrl.IsSymbolicLinkKey, out var value);

        // Reads the symbolic-link flag the same way IsAlias reads the alias flag: only the string
        // "1" counts as true.
        return value?.ToString() == "1";
    }
}
