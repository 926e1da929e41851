/*
 * Avalonia button subclass that exposes five styled properties (context, rounding, size, variant
 * and an icon string) so themes and templates can pick the visuals. It only holds these values and
 * adds no logic of its own.
 */
using Avalonia;
using Avalonia.Controls;

namespace MiraDex.UI.Controls.Button
{
    /// <summary>
    /// Icon button sharing the look options of the regular button.
    /// </summary>
    public class ObvotoIconButton : Avalonia.Controls.Button
    {
        /// <summary>
        /// The defaults are Solid context, Default rounding, M size and Standard variant; a style
        /// or a local value overrides them.
        /// </summary>
        public static readonly StyledProperty<ObvotoButtonContextEnum> ContextProperty = AvaloniaProperty.Register<ObvotoIconButton, ObvotoButtonContextEnum>(nameof(Context), ObvotoButtonContextEnum.Solid);
        public ObvotoButtonContextEnum Context
        {
            get => GetValue(ContextProperty);
            set => SetValue(ContextProperty, value);
        }

        public static readonly StyledProperty<ObvotoButtonRoundingEnum> RoundingProperty = AvaloniaProperty.Register<ObvotoIconButton, ObvotoButtonRoundingEnum>(nameof(Rounding), ObvotoButtonRoundingEnum.Default);
        public ObvotoButtonRoundingEnum Rounding
        {
            get => GetValue(RoundingProperty);
            set => SetValue(RoundingProperty, value);
        }

        public static readonly StyledProperty<ObvotoButtonSizeEnum> SizeProperty = AvaloniaProperty.Register<ObvotoIconButton, ObvotoButtonSizeEnum>(nameof(Size), ObvotoButtonSizeEnum.M);
        public ObvotoButtonSizeEnum Size
        {
            get => GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public static readonly StyledProperty<ObvotoButtonVariantEnum> VariantProperty = AvaloniaProperty.Register<ObvotoIconButton, ObvotoButtonVariantEnum>(nameof(Variant), ObvotoButtonVariantEnum.Standard);
        public ObvotoButtonVariantEnum Variant
        {
            get => GetValue(VariantProperty);
            set => SetValue(VariantProperty, value);
        }

        /// <summary>
        /// Registered with no default, so Icon is null until it is set, and templates that read it
        /// must allow for that.
        /// </summary>
        public static readonly StyledProperty<string> IconProperty = AvaloniaProperty.Register<ObvotoIconButton, string>(nameof(Icon));
        public string Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
