/*
 * Builds the upgrader window and registers the step-state converters in its resources under their
 * class names. This happens before InitializeComponent, so the XAML can find them by key while it
 * loads.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using MiraDex.Upgrader.Converters;

namespace MiraDex.Upgrader.Windows;

public partial class UpgraderWindow : Window
{
    public UpgraderWindow()
    {
        AddConverterResources();
        InitializeComponent();
        // The Opened handler is attached last, after the layout has been loaded.
        Opened += UpgraderWindow_Opened;
    }

    private void AddConverterResources()
    {
        Resources["StepStateToBorderBrushConverter"] = new StepStateToBorderBrushConverter();
        Resources["StepStateToBackgroundConverter"] = new StepStateToBackgroundConverter();
        Resources["StepStateToForegroundConverter"] = new StepStateToForegroundConverter();
        Resources["StepStateToLineColorConverter"] = new StepStateToLineColorConverter();
        Resources["StepStateToOpacityConverter"] = new StepStateToOpacityConverter();
    }
}
