/*
 * Adds design settings to the standard progress bar. Context, layer, size and variant are stored
 * as styled properties with defaults Solid, 1, M and Standard. Value, range and indeterminate
 * handling stay those of the base ProgressBar.
 */
using Avalonia;
using Avalonia.Controls;

namespace MiraDex.UI.Controls.Progress
{
    public class ObvotoProgressBar : ProgressBar
    {
        public static readonly StyledProperty<ObvotoProgressContextEnum> ContextProperty =
            AvaloniaProperty.Register<ObvotoProgressBar, ObvotoProgressContextEnum>(nameof(Context), ObvotoProgressContextEnum.Solid);

        public ObvotoProgressContextEnum Context
        {
            get => GetValue(ContextProperty);
            set => SetValue(ContextProperty, value);
        }

        /// <summary>
        /// Registered without a validation callback, so any int, including zero or a negative
        /// number, is stored as given. The default is 1.
        /// </summary>
        public static readonly StyledProperty<int> LayerProperty =
            AvaloniaProperty.Register<ObvotoProgressBar, int>(nameof(Layer), 1);

        public int Layer
        {
            get => GetValue(LayerProperty);
            set => SetValue(LayerProperty, value);
        }

        public static readonly StyledProperty<ObvotoProgressSizeEnum> SizeProperty =
            AvaloniaProperty.Register<ObvotoProgressBar, ObvotoProgressSizeEnum>(nameof(Size), ObvotoProgressSizeEnum.M);

        public ObvotoProgressSizeEnum Size
        {
            get => GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        /// <summary>
        /// The variant stays Standard unless a setter or style overrides it.
        /// </summary>
        public static readonly StyledProperty<ObvotoProgressVariantEnum> VariantProperty =
            AvaloniaProperty.Register<ObvotoProgressBar, ObvotoProgressVariantEnum>(nameof(Variant), ObvotoProgressVariantEnum.Standard);

        public ObvotoProgressVariantEnum Variant
        {
            get => GetValue(VariantProperty);
            set => SetValue(VariantProperty, value);
        }
    }
}
