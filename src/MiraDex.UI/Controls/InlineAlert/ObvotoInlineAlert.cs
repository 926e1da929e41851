/*
 * Holds the title, subtitle and variant of an inline alert as styled properties for its template
 * to bind, and it has no behaviour of its own.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using System.Linq.Expressions;

namespace MiraDex.UI.Controls.InlineAlert
{
    public class ObvotoInlineAlert : TemplatedControl
    {
        /// <summary>
        /// Title and Subtitle default to an empty string rather than null, though null can still be
        /// assigned to either one.
        /// </summary>
        public static readonly StyledProperty<string?> TitleProperty =
            AvaloniaProperty.Register<ObvotoInlineAlert, string?>(nameof(Title), string.Empty);

        public string? Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly StyledProperty<string?> SubtitleProperty =
            AvaloniaProperty.Register<ObvotoInlineAlert, string?>(nameof(Subtitle), string.Empty);

        public string? Subtitle
        {
            get => GetValue(SubtitleProperty);
            set => SetValue(SubtitleProperty, value);
        }

        /// <summary>
        /// Unless a setter, binding or style changes it, the alert uses the Info variant.
        /// </summary>
        public static readonly StyledProperty<ObvotoInlineAlertVariantEnum> VariantProperty =
            AvaloniaProperty.Register<ObvotoInlineAlert, ObvotoInlineAlertVariantEnum>(nameof(Variant), ObvotoInlineAlertVariantEnum.Info);

        public ObvotoInlineAlertVariantEnum Variant
        {
            get => GetValue(VariantProperty);
            set => SetValue(VariantProperty, value);
        }
    }
}
