/*
 * Extends a combo box item with styled settings for a prefix, a size and a suffix text, which the
 * item's template and styles can read. The class only stores these values.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Svg.Skia;

namespace MiraDex.UI.Controls.Menu
{
    /// <summary>
    /// Because it derives from ComboBoxItem, it can be placed among a ComboBox's items and keeps
    /// that base class's selection behaviour.
    /// </summary>
    public class ObvotoMenuItem : ComboBoxItem
    {
        /// <summary>
        /// Defaults to None. The icon and image properties below are stored separately from this
        /// choice, and nothing in this class checks that they match it.
        /// </summary>
        public static readonly StyledProperty<ObvotoMenuItemPrefixEnum> PrefixProperty =
            AvaloniaProperty.Register<ObvotoMenuItem, ObvotoMenuItemPrefixEnum>(nameof(Prefix), ObvotoMenuItemPrefixEnum.None);

        public ObvotoMenuItemPrefixEnum Prefix
        {
            get => GetValue(PrefixProperty);
            set => SetValue(PrefixProperty, value);
        }

        public static readonly StyledProperty<string?> PrefixIconProperty =
            AvaloniaProperty.Register<ObvotoMenuItem, string?>(nameof(PrefixIcon));

        public string? PrefixIcon
        {
            get => GetValue(PrefixIconProperty);
            set => SetValue(PrefixIconProperty, value);
        }

        public static readonly StyledProperty<IImage?> PrefixImageSourceProperty =
            AvaloniaProperty.Register<ObvotoMenuItem, IImage?>(nameof(PrefixImageSource));

        public IImage? PrefixImageSource
        {
            get => GetValue(PrefixImageSourceProperty);
            set => SetValue(PrefixImageSourceProperty, value);
        }

        /// <summary>
        /// Defaults to M when it is not set.
        /// </summary>
        public static readonly StyledProperty<ObvotoMenuItemSizeEnum> SizeProperty =
            AvaloniaProperty.Register<ObvotoMenuItem, ObvotoMenuItemSizeEnum>(nameof(Size), ObvotoMenuItemSizeEnum.M);

        public ObvotoMenuItemSizeEnum Size
        {
            get => GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        /// <summary>
        /// It has no default, so Suffix stays null until it is assigned.
        /// </summary>
        public static readonly StyledProperty<string?> SuffixProperty =
            AvaloniaProperty.Register<ObvotoMenuItem, string?>(nameof(Suffix));

        public string? Suffix
        {
            get => GetValue(SuffixProperty);
            set => SetValue(SuffixProperty, value);
        }
    }
}
