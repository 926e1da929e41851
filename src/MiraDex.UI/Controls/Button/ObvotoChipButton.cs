/*
 * Defines a chip-style button with a size and a selected flag as styled properties. Nothing here
 * changes IsSelected on click, so callers or bindings must toggle it.
 */
using Avalonia;
using Avalonia.Controls;

namespace MiraDex.UI.Controls.Button;

/// <summary>
/// Shares ObvotoButtonSizeEnum with ObvotoButton so chip buttons use the same size steps.
/// </summary>
public class ObvotoChipButton : Avalonia.Controls.Button
{
    #region Properties

    public static readonly StyledProperty<ObvotoButtonSizeEnum> SizeProperty =
        AvaloniaProperty.Register<ObvotoChipButton, ObvotoButtonSizeEnum>(nameof(ObvotoChipButton.Size), ObvotoButtonSizeEnum.M);

    public ObvotoButtonSizeEnum Size
    {
        get => GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    /// <summary>
    /// Defaults to false, and styles can target it to draw the selected look.
    /// </summary>
    public static readonly StyledProperty<bool> IsSelectedProperty =
        AvaloniaProperty.Register<ObvotoChipButton, bool>(nameof(ObvotoChipButton.IsSelected), false);

    public bool IsSelected
    {
        get => GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    #endregion Properties
}
