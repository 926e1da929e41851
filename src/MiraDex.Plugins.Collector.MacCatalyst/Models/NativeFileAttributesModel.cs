using MiraDex.UseCases.MacCatalyst.Plugins.FileManager;
using System;
using System.Collections.Generic;
using System.Text;

namespace MiraDex.Plugins.Collector.MacCatalyst.Models;

/// <summary>
/// Record equality compares every private field, so two models are equal only when all parsed
/// values, flags and the link target match.
/// </summary>
public record NativeFileAttributesModel
{
    readonly int fileOwnerAccountId;
    readonly int fileExtensionHidden;
    readonly long fileSize;
    readonly int fileGroupOwnerAccountId;
    readonly DateTime fileCreationDate;
    readonly string fileOwnerAccountName;
    readonly string fileType;
    readonly string fileGroupOwnerAccountName;
    readonly DateTime fileModificationDate;
    readonly string path;
    readonly int filePosixPermissions;
    readonly string symbolicPermissions;
    readonly bool isSymbolicLink;
    readonly bool isAlias;
    readonly string linkTarget;
    readonly bool isExist;
    readonly bool isDirectory;

    public NativeFileAttributesModel(
        IReadOnlyDictionary<string, string> dictionary,
        string path,
        bool isSymbolicLink,
        bool isAlias,
        string linkTarget,
        bool isExist,
        bool isDirectory)
    {
        this.path = path;
        this.isSymbolicLink = isSymbolicLink;
        this.isAlias = isAlias;
        this.linkTarget = linkTarget;
        this.isExist = isExist;
        this.isDirectory = isDirectory;

        // A missing or unparsable value becomes 0, so a failed parse cannot be told apart from a
        // real ID of 0.
        this.fileOwnerAccountId = int.TryParse(GetDictionaryValue(dictionary, "NSFileOwnerAccountID"), out var fileOwnerAccountId) ? fileOwnerAccountId : 0;
        this.fileExtensionHidden = int.TryParse(GetDictionaryValue(dictionary, "NSFileExtensionHidden"), out var fileExtensionHidden) ? fileExtensionHidden : 0;
        this.fileSize = long.TryParse(GetDictionaryValue(dictionary, "NSFileSize"), out var fileSize) ? fileSize : 0;
        this.fileGroupOwnerAccountId = int.TryParse(GetDictionaryValue(dictionary, "NSFileGroupOwnerAccountID"), out var fileGroupOwnerAccountId) ? fileGroupOwnerAccountId : 0;
        // DateTime.TryParse uses the current culture, so the stored text must be readable in that
        // culture. On failure the date is DateTime.MinValue.
        this.fileCreationDate = DateTime.TryParse(GetDictionaryValue(dictionary, "NSFileCreationDate"), out var fileCreationDate) ? fileCreationDate : DateTime.MinValue;
        this.fileOwnerAccountName = GetDictionaryValue(dictionary, "NSFileOwnerAccountName");
        this.fileType = GetDictionaryValue(dictionary, "NSFileType");
        this.fileGroupOwnerAccountName = GetDictionaryValue(dictionary, "NSFileGroupOwnerAccountName");
        this.fileModificationDate = DateTime.TryParse(GetDictionaryValue(dictionary, "NSFileModificationDate"), out var fileModificationDate) ? fileModificationDate : DateTime.MinValue;
        this.filePosixPermissions = int.TryParse(GetDictionaryValue(dictionary, "NSFilePosixPermissions"), out var filePosixPermissions) ? filePosixPermissions : 0;
        // This must stay after filePosixPermissions and isDirectory are set, because
        // GetSymbolicPermissions reads both through their properties.
        this.symbolicPermissions = GetSymbolicPermissions();
    }

    public int FileOwnerAccountId => fileOwnerAccountId;

    public int FileExtensionHidden => fileExtensionHidden;

    public long FileSize => fileSize;

    public int FileGroupOwnerAccountId => fileGroupOwnerAccountId;

    public DateTime FileCreationDate => fileCreationDate;

    public string FileOwnerAccountName => fileOwnerAccountName;

    public string FileType => fileType;

    public string FileGroupOwnerAccountName => fileGroupOwnerAccountName;

    public DateTime FileModificationDate => fileModificationDate;

    public string Path => path;

    public int FilePosixPermissions => filePosixPermissions;

    public string SymbolicPermissions => symbolicPermissions;

    public bool IsSymbolicLink => isSymbolicLink;

    public bool IsAlias => isAlias;

    public string LinkTarget => linkTarget;

    public bool IsExist => isExist;

    public bool IsDirectory => isDirectory;

    /// <summary>
    /// Links and aliases resolve to LinkTarget even when it is empty, and other entries resolve to
    /// Path.
    /// </summary>
    public string AbsolutePath => IsSymbolicLink || IsAlias ? LinkTarget : Path;

    /// <summary>
    /// Gets the value of the extended attribute for the corresponding key from the dictionary.
    /// </summary>
    /// <param name="dictionary">The dictionary containing the extended attributes.</param>
    /// <param name="key">The key for which to retrieve the value.</param>
    /// <returns>The value of the extended attribute corresponding to the specified key, or an empty string if the key is not found.</returns>
    static string GetDictionaryValue(IReadOnlyDictionary<string, string> dictionary, string key)
    {
        // A missing key gives an empty string, so the name and type fields are never null when the
        // dictionary holds only non-null values.
        return dictionary.TryGetValue(key, out var value) ? value : string.Empty;
    }

    /// <summary>
    /// Gets the symbolic permissions as a string based on the POSIX permissions.
    /// </summary>
    /// <returns>The symbolic permissions string in the format 'drwxrwxrwx'.</returns>
    string GetSymbolicPermissions()
    {
        StringBuilder result = new();

        // The value is the decimal form of the mode, for example 493 for octal 755.
        int permissions = FilePosixPermissions;
        // This holds the group bits after %8. For 493, 493/8 = 61, and 61%8 = 5 gives r-x.
        int groupDigit = permissions / 8;
        // For 493, 61/8 = 7, and 7%8 = 7 gives rwx for the owner. Bits above 0777, such as setuid,
        // are dropped by the %8 checks.
        int ownerDigit = groupDigit / 8;

        // Indicating whether it is a directory
        result.Append(IsDirectory ? 'd' : '-');

        // Owner read, write, execute permission
        char ownerRead = (ownerDigit % 8 & 4) == 4 ? 'r' : '-';
        // Each digit is tested bit by bit: 4 is read, 2 is write and 1 is execute.
        char ownerWrite = (ownerDigit % 8 & 2) == 2 ? 'w' : '-';
        char ownerExecute = (ownerDigit % 8 & 1) == 1 ? 'x' : '-';
        result.Append(ownerRead).Append(ownerWrite).Append(ownerExecute);

        // The read, write, and execute permission of the group the file belongs to
        char groupRead = (groupDigit % 8 & 4) == 4 ? 'r' : '-';
        char groupWrite = (groupDigit % 8 & 2) == 2 ? 'w' : '-';
        char groupExecute = (groupDigit % 8 & 1) == 1 ? 'x' : '-';
        result.Append(groupRead).Append(groupWrite).Append(groupExecute);

        // Read, write, and execute permissions for other people
        char otherRead = (permissions % 8 & 4) == 4 ? 'r' : '-';
        char otherWrite = (permissions % 8 & 2) == 2 ? 'w' : '-';
        char otherExecute = (permissions % 8 & 1) == 1 ? 'x' : '-';
        result.Append(otherRead).Append(otherWrite).Append(otherExecute);

        return result.ToString();
    }

    /// <summary>
    /// Converts the NativeFileAttributesModel instance to a FileAttributesModel instance.
    /// </summary>
    /// <returns>A FileAttributesModel instance with properties mapped from the current NativeFileAttributesModel.</returns>
    public FileAttributesModel ToFileAttributesModel() => new()
    {
        FileOwnerAccountId = FileOwnerAccountId,
        FileExtensionHidden = FileExtensionHidden,
        FileSize = FileSize,
        FileGroupOwnerAccountId = FileGroupOwnerAccountId,
        FileCreationDate = FileCreationDate,
        FileOwnerAccountName = FileOwnerAccountName,
        FileType = FileType,
        FileGroupOwnerAccountName = FileGroupOwnerAccountName,
        FileModificationDate = FileModificationDate,
        Path = Path,
        NumericPermissions = FilePosixPermissions,
        SymbolicPermissions = SymbolicPermissions,
        IsSymbolicLink = IsSymbolicLink,
        IsAlias = IsAlias,
        LinkTarget = LinkTarget,
        AbsolutePath = AbsolutePath,
        IsExist = IsExist,
        IsDirectory = IsDirectory,
    };
}
