/*
 * Defines a card that derives from Button, so it is clickable and supports Click and Command. It
 * carries a size plus optional title and subtitle text for its template to show.
 */
using Avalonia;
using Avalonia.Controls;

namespace MiraDex.UI.Controls.Card;

public class ObvotoCard : Avalonia.Controls.Button
{
    #region Properties

    public static readonly StyledProperty<ObvotoCardSizeEnum> SizeProperty =
        AvaloniaProperty.Register<ObvotoCard, ObvotoCardSizeEnum>(nameof(Size), ObvotoCardSizeEnum.M);

    public ObvotoCardSizeEnum Size
    {
        get => GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    /// <summary>
    /// Title and Subtitle default to null and are plain styled properties, so they can be bound or
    /// set from styles.
    /// </summary>
    public static readonly StyledProperty<string?> TitleProperty =
        AvaloniaProperty.Register<ObvotoCard, string?>(nameof(Title));

    public string? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public static readonly StyledProperty<string?> SubtitleProperty =
        AvaloniaProperty.Register<ObvotoCard, string?>(nameof(Subtitle));

    public string? Subtitle
    {
        get => GetValue(SubtitleProperty);
        set => SetValue(SubtitleProperty, value);
    }

    #endregion Properties
}
