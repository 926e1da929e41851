/*
 * Avalonia button subclass that adds text-styling properties (breakpoint, color, size, variant,
 * weight), reusing the TextBlock enums so a link can look like text. These five are styled
 * properties, so themes and control templates can set or read them. Url is a direct property kept
 * in a plain field. The class only stores these values and has no behavior of its own.
 */
using Avalonia;
using Avalonia.Controls;
using MiraDex.UI.Controls.TextBlock;

namespace MiraDex.UI.Controls.Button
{

    public class ObvotoHyperlinkButton : Avalonia.Controls.Button
    {

        /// <summary>
        /// The defaults are XL breakpoint, OnDark color, S size, Display variant and Regular
        /// weight; each applies whenever neither a style nor a local value sets the property.
        /// </summary>
        public static readonly StyledProperty<ObvotoTextBlockBreakpointEnum> BreakpointProperty = AvaloniaProperty.Register<ObvotoHyperlinkButton, ObvotoTextBlockBreakpointEnum>(nameof(Breakpoint), ObvotoTextBlockBreakpointEnum.XL);

        public ObvotoTextBlockBreakpointEnum Breakpoint
        {
            get => GetValue(BreakpointProperty);
            set => SetValue(BreakpointProperty, value);
        }

        public static readonly StyledProperty<ObvotoTextBlockColorEnum> ColorProperty = AvaloniaProperty.Register<ObvotoHyperlinkButton, ObvotoTextBlockColorEnum>(nameof(Color), ObvotoTextBlockColorEnum.OnDark);

        public ObvotoTextBlockColorEnum Color
        {
            get => GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public static readonly StyledProperty<ObvotoTextBlockSizeEnum> SizeProperty = AvaloniaProperty.Register<ObvotoHyperlinkButton, ObvotoTextBlockSizeEnum>(nameof(Size), ObvotoTextBlockSizeEnum.S);

        public ObvotoTextBlockSizeEnum Size
        {
            get => GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public static readonly StyledProperty<ObvotoTextBlockVariantEnum> VariantProperty = AvaloniaProperty.Register<ObvotoHyperlinkButton, ObvotoTextBlockVariantEnum>(nameof(Variant), ObvotoTextBlockVariantEnum.Display);

        public ObvotoTextBlockVariantEnum Variant
        {
            get => GetValue(VariantProperty);
            set => SetValue(VariantProperty, value);
        }

        public static readonly StyledProperty<ObvotoTextBlockWeightEnum> WeightProperty = AvaloniaProperty.Register<ObvotoHyperlinkButton, ObvotoTextBlockWeightEnum>(nameof(Weight), ObvotoTextBlockWeightEnum.Regular);

        public ObvotoTextBlockWeightEnum Weight
        {
            get => GetValue(WeightProperty);
            set => SetValue(WeightProperty, value);
        }

        /// <summary>
        /// A direct property keeps its value in _url rather than in Avalonia's value store, so
        /// styles cannot set it; bindings still work through these getter and setter lambdas.
        /// </summary>
        public static readonly DirectProperty<ObvotoHyperlinkButton, string> UrlProperty =
            AvaloniaProperty.RegisterDirect<ObvotoHyperlinkButton, string>(
                nameof(Url),
                o => o.Url,
                (o, v) => o.Url = v);

        /// <summary>
        /// Starts as an empty string rather than null, so code reading Url before any assignment
        /// gets an empty string.
        /// </summary>
        private string _url = string.Empty;

        public string Url
        {
            get => _url;
            // SetAndRaise writes the field and raises a change notification only when the new
            // value differs from the current one.
            set => SetAndRaise(UrlProperty, ref _url, value);
        }
    }
}
