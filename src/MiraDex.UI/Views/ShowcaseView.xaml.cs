/*
 * Cycles the app language through the IsoLanguageCode values, one per button click, using a
 * counter kept in the view.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using MiraDex.Core.Models;
using MiraDex.UI.Utils;

namespace MiraDex.UI.Views;

public partial class ShowcaseView : UserControl
{
    private int _languageIndex;

    public ShowcaseView()
    {
        InitializeComponent();
    }
    
    private void Button_OnClick(object? sender, RoutedEventArgs e)
    {
        // Wraps to zero at the first undefined value; with codes 0 to 2, the fourth click gets 3
        // and resets to 0.
        if (!Enum.IsDefined(typeof(IsoLanguageCode), _languageIndex))
        {
            _languageIndex = 0;
        }
            
        LanguageUtils.ChangeLanguage((IsoLanguageCode)_languageIndex);
            
        _languageIndex++;
    }
}
