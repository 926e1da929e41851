/*
 * Extends the Avalonia radio button with two styled properties, a numeric layer defaulting to 1
 * and a variant defaulting to Standard, which can be set from XAML, styles or bindings like any
 * built-in property.
 */
using Avalonia;
using Avalonia.Controls;

namespace MiraDex.UI.Controls.RadioButton
{
  public class ObvotoRadioButton : Avalonia.Controls.RadioButton
  {
    public static readonly StyledProperty<int> LayerProperty = AvaloniaProperty.Register<ObvotoRadioButton, int>(nameof(Layer), 1);
    public int Layer
    {
      get => GetValue(LayerProperty);
      set => SetValue(LayerProperty, value);
    }
    
    public static readonly StyledProperty<ObvotoRadioButtonVariantEnum> VariantProperty = AvaloniaProperty.Register<ObvotoRadioButton, ObvotoRadioButtonVariantEnum>(nameof(Variant), ObvotoRadioButtonVariantEnum.Standard);
    public ObvotoRadioButtonVariantEnum Variant
    {
      get => GetValue(VariantProperty);
      set => SetValue(VariantProperty, value);
    }
  }
}
