// Stand-in for MonoMac (see ObjCRuntime.cs). MonoMac.Foundation: NSUrl, NSFileManager, NSDictionary,
// NSData, NSString, NSError and NSObject, answered from the real file system through lstat/stat
// (Mono.Unix). Linux has no Finder aliases: as on macOS, the alias flag is also set for symbolic links,
// and a link's bookmark is the path it resolves to.
using System.Collections;
using System.Globalization;
using System.Text;
using Mono.Unix;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation;

public class NSObject
{
    private IntPtr _handle;

    public IntPtr Handle => _handle != IntPtr.Zero ? _handle : _handle = Runtime.Register(this);

    public override string ToString() => GetType().Name;

    internal virtual IntPtr Send(string selector, IntPtr arg1, bool arg2) =>
        throw new InvalidOperationException($"Unrecognized selector sent to {GetType().Name}: {selector}");
}

public class NSString(string value) : NSObject
{
    public static IntPtr CreateNative(string str) => Runtime.Register(new NSString(str));

    public static void ReleaseNative(IntPtr handle) => Runtime.Release(handle);

    public override string ToString() => value;
}

internal class NSNumber(long value) : NSObject
{
    public long Value => value;

    public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
}

internal class NSDate(DateTime utc) : NSObject
{
    public DateTime Utc => utc;

    // NSDate's description, e.g. "2024-05-06 12:34:56 +0000".
    public override string ToString() => utc.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " +0000";
}

public class NSData : NSObject
{
    internal byte[] Bytes { get; }

    internal NSData(byte[] bytes) => Bytes = bytes;

    public static NSData FromString(string s) => new(Encoding.UTF8.GetBytes(s));

    public override string ToString() => Encoding.UTF8.GetString(Bytes);
}

public class NSError : NSObject
{
    internal NSError(string domain, int code, string description)
    {
        Domain = domain;
        Code = code;
        LocalizedDescription = description;
    }

    public string Domain { get; }
    public int Code { get; }
    public string LocalizedDescription { get; }

    public override string ToString() => $"{Domain} {Code}: {LocalizedDescription}";

    internal static NSError NoSuchFile(string path) => new("NSCocoaErrorDomain", 4, $"The file \"{path}\" doesn't exist.");
}

public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
{
    private readonly List<KeyValuePair<NSObject, NSObject>> _items = new();

    internal void Add(string key, NSObject value) => _items.Add(new(new NSString(key), value));

    internal NSObject? this[string key] => _items.FirstOrDefault(x => x.Key.ToString() == key).Value;

    public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public enum NSUrlBookmarkResolutionOptions : ulong
{
    WithoutUI = 1 << 8,
    WithoutMounting = 1 << 9,
    WithSecurityScope = 1 << 10
}

public class NSUrl : NSObject
{
    public static readonly NSString IsAliasFileKey = new("NSURLIsAliasFileKey");
    public static readonly NSString IsSymbolicLinkKey = new("NSURLIsSymbolicLinkKey");

    private NSUrl(string path) => Path = path;

    public string? Path { get; }

    /// <summary>A relative path is taken from the current directory, and a trailing '/' is dropped.</summary>
    public static NSUrl FromFilename(string path) =>
        new(System.IO.Path.TrimEndingDirectorySeparator(System.IO.Path.GetFullPath(path)));

    public bool TryGetResource(NSString key, out NSObject? value)
    {
        value = null;
        var entry = new UnixSymbolicLinkInfo(Path!);
        if (!entry.Exists)
        {
            return false;
        }

        var keyName = key.ToString();
        if (keyName != IsAliasFileKey.ToString() && keyName != IsSymbolicLinkKey.ToString())
        {
            return false;
        }

        value = new NSNumber(entry.FileType == FileTypes.SymbolicLink ? 1 : 0);
        return true;
    }

    /// <summary>Reads the bookmark an alias holds: here the path its link finally resolves to.</summary>
    public static NSData? GetBookmarkData(NSUrl bookmarkFileUrl, out NSError? error)
    {
        var target = new FileInfo(bookmarkFileUrl.Path!).ResolveLinkTarget(true);
        error = target == null ? new NSError("NSCocoaErrorDomain", 259, "The file is not an alias file.") : null;
        return target == null ? null : new NSData(Encoding.UTF8.GetBytes(target.FullName));
    }

    public static NSUrl? FromBookmarkData(NSData data, NSUrlBookmarkResolutionOptions options, NSUrl? relativeToUrl,
        out bool isStale, out NSError? error)
    {
        ArgumentNullException.ThrowIfNull(data);
        isStale = false;
        var path = data.ToString();
        var exists = File.Exists(path) || Directory.Exists(path);
        error = exists ? null : NSError.NoSuchFile(path);
        return exists ? new NSUrl(path) : null;
    }
}

public class NSDirectoryEnumerator : NSObject
{
    private readonly IEnumerator<string> _entries;

    internal NSDirectoryEnumerator(string root) => _entries = Walk(root, string.Empty).GetEnumerator();

    /// <summary>The next path relative to the root, depth first; null at the end.</summary>
    public NSObject? NextObject() => _entries.MoveNext() ? new NSString(_entries.Current) : null;

    // Hidden entries are listed; directories reached through a symbolic link are not entered.
    private static IEnumerable<string> Walk(string root, string relative)
    {
        var options = new EnumerationOptions { AttributesToSkip = 0, IgnoreInaccessible = true };
        foreach (var entry in new DirectoryInfo(System.IO.Path.Combine(root, relative)).EnumerateFileSystemInfos("*", options))
        {
            var entryPath = relative.Length == 0 ? entry.Name : relative + "/" + entry.Name;
            yield return entryPath;

            if (entry is DirectoryInfo && entry.LinkTarget == null)
            {
                foreach (var child in Walk(root, entryPath))
                {
                    yield return child;
                }
            }
        }
    }
}

public class NSFileManager : NSObject
{
    private const string FileAttributesSelector = "fileAttributesAtPath:traverseLink:";

    public static NSFileManager DefaultManager { get; } = new();

    /// <summary>Follows links; isDirectory tells whether the (final) entry is a directory.</summary>
    public bool FileExists(string path, ref bool isDirectory)
    {
        isDirectory = Directory.Exists(path);
        return isDirectory || File.Exists(path);
    }

    public NSDirectoryEnumerator? GetEnumerator(string path) =>
        Directory.Exists(path) ? new NSDirectoryEnumerator(path) : null;

    /// <summary>
    /// Writes the file, then applies the given attributes Linux can hold: POSIX permissions, owner and
    /// group ids (where the caller may change them) and the modification date.
    /// </summary>
    public bool CreateFile(string path, NSData data, NSDictionary? attributes)
    {
        try
        {
            File.WriteAllBytes(path, data.Bytes);
            if (attributes == null)
            {
                return true;
            }

            var file = new UnixFileInfo(path);
            if (attributes["NSFileOwnerAccountID"] is NSNumber owner && attributes["NSFileGroupOwnerAccountID"] is NSNumber group)
            {
                try
                {
                    file.SetOwner(owner.Value, group.Value);
                }
                catch (UnauthorizedAccessException)
                {
                    // Only root may give a file away; the file keeps the caller's ids, as on macOS.
                }
            }

            if (attributes["NSFileModificationDate"] is NSDate modified)
            {
                File.SetLastWriteTimeUtc(path, modified.Utc);
            }

            if (attributes["NSFilePosixPermissions"] is NSNumber permissions)
            {
                file.Protection = (Mono.Unix.Native.FilePermissions)permissions.Value;
            }

            return true;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            return false;
        }
    }

    internal override IntPtr Send(string selector, IntPtr arg1, bool arg2)
    {
        if (selector != FileAttributesSelector)
        {
            return base.Send(selector, arg1, arg2);
        }

        var path = Runtime.GetNSObject<NSString>(arg1)?.ToString() ?? throw new ArgumentNullException(nameof(arg1));
        var attributes = GetFileAttributes(path, arg2);
        return attributes == null ? IntPtr.Zero : Runtime.Register(attributes, returned: true);
    }

    /// <summary>lstat (or stat when traverseLink) of the path; null when it does not exist.</summary>
    private static NSDictionary? GetFileAttributes(string path, bool traverseLink)
    {
        UnixFileSystemInfo entry = traverseLink ? new UnixFileInfo(path) : new UnixSymbolicLinkInfo(path);
        if (!entry.Exists)
        {
            return null;
        }

        var attributes = new NSDictionary();
        attributes.Add("NSFileType", new NSString(entry.FileType switch
        {
            FileTypes.Directory => "NSFileTypeDirectory",
            FileTypes.RegularFile => "NSFileTypeRegular",
            FileTypes.SymbolicLink => "NSFileTypeSymbolicLink",
            FileTypes.Socket => "NSFileTypeSocket",
            FileTypes.CharacterDevice => "NSFileTypeCharacterSpecial",
            FileTypes.BlockDevice => "NSFileTypeBlockSpecial",
            _ => "NSFileTypeUnknown"
        }));
        attributes.Add("NSFileSize", new NSNumber(entry.Length));
        attributes.Add("NSFilePosixPermissions", new NSNumber((long)entry.Protection & 0xFFF));
        attributes.Add("NSFileOwnerAccountID", new NSNumber(entry.OwnerUserId));
        attributes.Add("NSFileGroupOwnerAccountID", new NSNumber(entry.OwnerGroupId));
        // Names are left out for ids that have no passwd/group entry, as on macOS.
        if (TryGetName(() => entry.OwnerUser.UserName) is { } owner)
        {
            attributes.Add("NSFileOwnerAccountName", new NSString(owner));
        }

        if (TryGetName(() => entry.OwnerGroup.GroupName) is { } group)
        {
            attributes.Add("NSFileGroupOwnerAccountName", new NSString(group));
        }

        // Dates through System.IO, which reads a link's own entry (birth time where the file system
        // keeps one); when traversing, the final target's.
        var datesPath = traverseLink ? new FileInfo(path).ResolveLinkTarget(true)?.FullName ?? path : path;
        attributes.Add("NSFileModificationDate", new NSDate(File.GetLastWriteTimeUtc(datesPath)));
        attributes.Add("NSFileCreationDate", new NSDate(File.GetCreationTimeUtc(datesPath)));
        attributes.Add("NSFileExtensionHidden", new NSNumber(0));
        return attributes;
    }

    private static string? TryGetName(Func<string> lookup)
    {
        try
        {
            return lookup();
        }
        catch (ArgumentException)
        {
            return null;
        }
    }
}
