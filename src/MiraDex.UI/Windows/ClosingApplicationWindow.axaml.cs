/*
 * Code-behind for a window whose content is defined entirely in its markup.
 */
using Avalonia.Controls;
using MiraDex.UI.Controls.TextBlock;
using MiraDex.UI.Extensions;

namespace MiraDex.UI.Windows;

public partial class ClosingApplicationWindow : Window
{
    public ClosingApplicationWindow()
    {
        // Builds the controls declared in the paired .axaml file.
        InitializeComponent();
    }
}
