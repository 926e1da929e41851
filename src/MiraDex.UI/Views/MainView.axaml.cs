/*
 * Avalonia user control that only loads its layout from the paired markup.
 */
using Avalonia.Controls;

namespace MiraDex.UI.Views;

public partial class MainView : UserControl
{
    /// <summary>
    /// Named child controls stay unset until InitializeComponent runs.
    /// </summary>
    public MainView() { InitializeComponent(); }
}
