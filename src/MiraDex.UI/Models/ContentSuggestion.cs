/*
 * Observable piece of suggestion text, shown either as plain content or as a link.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MiraDex.UI.Models;

public partial class ContentSuggestion : ObservableObject
{
    [ObservableProperty]
    private bool _isLink;

    [ObservableProperty]
    private string _content = string.Empty;

    [ObservableProperty]
    private string _link = string.Empty;
}
