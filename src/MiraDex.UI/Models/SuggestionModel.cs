/*
 * Observable state of one suggestion entry: its raw and displayed text, a height, and flags for
 * show-more, expansion and two selection choices.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace MiraDex.UI.Models;

public partial class SuggestionModel : ObservableObject
{
    /// <summary>
    /// Nullable, so an entry can exist before it has a position.
    /// </summary>
    [ObservableProperty]
    private int? _index;

    [ObservableProperty]
    private string _suggestion = null!;

    [ObservableProperty]
    private string _displaySuggestion = null!;

    [ObservableProperty]
    private double _height;

    [ObservableProperty]
    private bool _isShowMore;

    [ObservableProperty]
    private bool _isExpand;

    [ObservableProperty]
    private bool _isResolvedSelected;

    [ObservableProperty]
    private bool _isNoChangeSelected;

    /// <summary>
    /// Starts empty so items can be added at once.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ContentSuggestion> _contentSuggestions = [];
}
