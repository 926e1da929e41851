/*
 * Defines a check box subclass that adds one styled Variant setting, Standard by default, for
 * styles to pick a look. Checking behaviour is inherited unchanged from the base check box.
 */
using Avalonia;
using Avalonia.Controls.Primitives;

namespace MiraDex.UI.Controls.CheckBox;

public class ObvotoCheckBox : global::Avalonia.Controls.CheckBox
{
    #region Properties

    public static readonly StyledProperty<ObvotoCheckBoxVariantEnum> VariantProperty =
        AvaloniaProperty.Register<ObvotoCheckBox, ObvotoCheckBoxVariantEnum>(nameof(Variant), ObvotoCheckBoxVariantEnum.Standard);

    public ObvotoCheckBoxVariantEnum Variant
    {
        get => GetValue(VariantProperty);
        set => SetValue(VariantProperty, value);
    }

    #endregion Properties
}
