/*
 * Extends the Avalonia text box with styled properties for an error flag, a size, and a prefix and
 * a suffix, each described by a kind plus optional icon and text strings. Each property is
 * registered on this type with a default: false for the flag, S for the size, None for both kinds
 * and null for the four strings. The class holds no logic of its own, and values are read and
 * written only through the property system, so styles and bindings can drive them.
 */
using Avalonia;
using Avalonia.Controls;

namespace MiraDex.UI.Controls.TextField
{
  public class ObvotoTextField : TextBox
  {
    public static readonly StyledProperty<bool> IsErrorProperty = AvaloniaProperty.Register<ObvotoTextField, bool>(nameof(IsError));

    public bool IsError
    {
      get => GetValue(IsErrorProperty);
      set => SetValue(IsErrorProperty, value);
    }

    public static readonly StyledProperty<ObvotoTextFieldPrefixEnum> PrefixProperty = AvaloniaProperty.Register<ObvotoTextField, ObvotoTextFieldPrefixEnum>(nameof(Prefix), ObvotoTextFieldPrefixEnum.None);

    public ObvotoTextFieldPrefixEnum Prefix
    {
      get => GetValue(PrefixProperty);
      set => SetValue(PrefixProperty, value);
    }

    /// <summary>
    /// Stays null by default, as does the prefix text below; nothing here ties either string to the
    /// Prefix kind, so all three can be set independently.
    /// </summary>
    public static readonly StyledProperty<string?> PrefixIconProperty = AvaloniaProperty.Register<ObvotoTextField, string?>(nameof(PrefixIcon));

    public string? PrefixIcon
    {
      get => GetValue(PrefixIconProperty);
      set => SetValue(PrefixIconProperty, value);
    }
    
    public static readonly StyledProperty<string?> PrefixTextProperty = AvaloniaProperty.Register<ObvotoTextField, string?>(nameof(PrefixText));

    public string? PrefixText
    {
      get => GetValue(PrefixTextProperty);
      set => SetValue(PrefixTextProperty, value);
    }
    
    public static readonly StyledProperty<ObvotoTextFieldSizeEnum> SizeProperty = AvaloniaProperty.Register<ObvotoTextField, ObvotoTextFieldSizeEnum>(nameof(Size), ObvotoTextFieldSizeEnum.S);

    public ObvotoTextFieldSizeEnum Size
    {
      get => GetValue(SizeProperty);
      set => SetValue(SizeProperty, value);
    }
    
    public static readonly StyledProperty<ObvotoTextFieldSuffixEnum> SuffixProperty = AvaloniaProperty.Register<ObvotoTextField, ObvotoTextFieldSuffixEnum>(nameof(Suffix), ObvotoTextFieldSuffixEnum.None);

    public ObvotoTextFieldSuffixEnum Suffix
    {
      get => GetValue(SuffixProperty);
      set => SetValue(SuffixProperty, value);
    }
    
    /// <summary>
    /// Mirrors the prefix icon and text on the trailing side, with the same null defaults and the
    /// same independence from the Suffix kind.
    /// </summary>
    public static readonly StyledProperty<string?> SuffixIconProperty = AvaloniaProperty.Register<ObvotoTextField, string?>(nameof(SuffixIcon));

    public string? SuffixIcon
    {
      get => GetValue(SuffixIconProperty);
      set => SetValue(SuffixIconProperty, value);
    }
    
    public static readonly StyledProperty<string?> SuffixTextProperty = AvaloniaProperty.Register<ObvotoTextField, string?>(nameof(SuffixText));

    public string? SuffixText
    {
      get => GetValue(SuffixTextProperty);
      set => SetValue(SuffixTextProperty, value);
    }
  }
}
