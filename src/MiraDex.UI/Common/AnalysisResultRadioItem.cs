/*
 * Builds one shared two-option radio list, work first and then not-work, whose chip items carry
 * only a language key taken from Constants.
 */
using MiraDex.UI.Controls.Chips;
using System.Collections.ObjectModel;

namespace MiraDex.UI.Common;

public static class AnalysisResultRadioItem
{
    private static readonly ObvotoChipPopoverItemModel NotWork = new()
    {
        LanguageKey = Constants.ChipsRadioNotWorkOptionKey,
    };

    private static readonly ObvotoChipPopoverItemModel WorkOption = new()
    {
        LanguageKey = Constants.ChipsRadioWorkOptionText,
    };

    /// <summary>
    /// Being static, this single collection backs every binding that uses it.
    /// </summary>
    public static ObservableCollection<ObvotoChipPopoverItemModel> AnalysisResultRadioItems { get; } = new()
    {
        WorkOption,
        NotWork
    };
}
