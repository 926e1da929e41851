/*
 * Holds one accepted file's name, full path and lowercase MD5 hex as change-notifying properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MiraDex.UI.Controls.DropZone;

public partial class ObvotoDropZoneItemModel : ObservableObject
{
    [ObservableProperty] private string? _fileName;

    [ObservableProperty] private string? _filePath;

    [ObservableProperty] private string? _md5;
}
