/*
 * Holds a popover entry's checked state and language key as toolkit-generated properties that
 * raise change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MiraDex.UI.Controls.Chips;

public partial class ObvotoChipPopoverItemModel : ObservableObject
{

    [ObservableProperty] private bool _isChecked;

    [ObservableProperty] private string? _languageKey;

}
