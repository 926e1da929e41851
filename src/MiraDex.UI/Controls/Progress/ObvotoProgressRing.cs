/*
 * Gives the FluentAvalonia progress ring the same settings as the progress bar, so both indicators
 * can be configured alike. The ring's own drawing and value logic come from its base class.
 */
using Avalonia;
using FluentAvalonia.UI.Controls;

namespace MiraDex.UI.Controls.Progress
{
    /// <summary>
    /// Ring counterpart of ObvotoProgressBar, with the same four settings and defaults: Solid,
    /// layer 1, M and Standard.
    /// </summary>
    public class ObvotoProgressRing : ProgressRing
    {
        /// <summary>
        /// These are separate property objects owned by ObvotoProgressRing and not shared with
        /// ObvotoProgressBar. A style setter that names one class's Context therefore does not
        /// reach the other class.
        /// </summary>
        public static readonly StyledProperty<ObvotoProgressContextEnum> ContextProperty =
            AvaloniaProperty.Register<ObvotoProgressRing, ObvotoProgressContextEnum>(nameof(Context), ObvotoProgressContextEnum.Solid);

        public ObvotoProgressContextEnum Context
        {
            get => GetValue(ContextProperty);
            set => SetValue(ContextProperty, value);
        }

        /// <summary>
        /// As with the bar, no validation is attached, so Layer accepts any int.
        /// </summary>
        public static readonly StyledProperty<int> LayerProperty =
            AvaloniaProperty.Register<ObvotoProgressRing, int>(nameof(Layer), 1);

        public int Layer
        {
            get => GetValue(LayerProperty);
            set => SetValue(LayerProperty, value);
        }

        public static readonly StyledProperty<ObvotoProgressSizeEnum> SizeProperty =
            AvaloniaProperty.Register<ObvotoProgressRing, ObvotoProgressSizeEnum>(nameof(Size), ObvotoProgressSizeEnum.M);

        public ObvotoProgressSizeEnum Size
        {
            get => GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public static readonly StyledProperty<ObvotoProgressVariantEnum> VariantProperty =
            AvaloniaProperty.Register<ObvotoProgressRing, ObvotoProgressVariantEnum>(nameof(Variant), ObvotoProgressVariantEnum.Standard);

        public ObvotoProgressVariantEnum Variant
        {
            get => GetValue(VariantProperty);
            set => SetValue(VariantProperty, value);
        }
    }
}
