/*
 * Defines a button subclass with styleable settings for look, size, variant, icons at either end
 * and a loading flag. The class holds no logic of its own, so what each setting changes on screen
 * depends on the styles and template that read these properties.
 */
using Avalonia;
using Avalonia.Controls;

namespace MiraDex.UI.Controls.Button;

public class ObvotoButton : Avalonia.Controls.Button
{
    #region Properties

    /// <summary>
    /// Registered as a styled property, so styles, bindings and themes can set it. Solid is used
    /// when nothing does.
    /// </summary>
    public static readonly StyledProperty<ObvotoButtonContextEnum> ContextProperty =
        AvaloniaProperty.Register<ObvotoButton, ObvotoButtonContextEnum>(nameof(Context), ObvotoButtonContextEnum.Solid);

    public ObvotoButtonContextEnum Context
    {
        get => GetValue(ContextProperty);
        set => SetValue(ContextProperty, value);
    }

    public static readonly StyledProperty<ObvotoButtonSizeEnum> SizeProperty =
        AvaloniaProperty.Register<ObvotoButton, ObvotoButtonSizeEnum>(nameof(Size), ObvotoButtonSizeEnum.M);

    public ObvotoButtonSizeEnum Size
    {
        get => GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    public static readonly StyledProperty<ObvotoButtonVariantEnum> VariantProperty =
        AvaloniaProperty.Register<ObvotoButton, ObvotoButtonVariantEnum>(nameof(Variant), ObvotoButtonVariantEnum.Standard);

    public ObvotoButtonVariantEnum Variant
    {
        get => GetValue(VariantProperty);
        set => SetValue(VariantProperty, value);
    }

    /// <summary>
    /// Both icon properties default to null, and no rendering code reads them here. Only styles or
    /// the template can give them an effect.
    /// </summary>
    public static readonly StyledProperty<string?> IconStartProperty =
        AvaloniaProperty.Register<ObvotoButton, string?>(nameof(IconStart));

    public string? IconStart
    {
        get => GetValue(IconStartProperty);
        set => SetValue(IconStartProperty, value);
    }

    public static readonly StyledProperty<string?> IconEndProperty =
        AvaloniaProperty.Register<ObvotoButton, string?>(nameof(IconEnd));

    public string? IconEnd
    {
        get => GetValue(IconEndProperty);
        set => SetValue(IconEndProperty, value);
    }

    /// <summary>
    /// Only stores the flag. Nothing in this class reacts to it.
    /// </summary>
    public static readonly StyledProperty<bool> IsLoadingProperty =
        AvaloniaProperty.Register<ObvotoButton, bool>(nameof(ObvotoButton.IsLoading), false);

    public bool IsLoading
    {
        get => GetValue(IsLoadingProperty);
        set => SetValue(IsLoadingProperty, value);
    }

    #endregion Properties
}
