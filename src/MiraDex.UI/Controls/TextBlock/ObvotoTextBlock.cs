/*
 * Extends the Avalonia text block with five enum-typed styled properties that describe its
 * appearance: breakpoint, color, size, variant and weight. Each is registered with a default, so
 * an element that sets none of them reads as XL, OnDark, S, Display and Regular. No code shown
 * here reads them. Their values live in Avalonia's property store and can be set per element, by
 * styles or through bindings.
 */
using Avalonia;

namespace MiraDex.UI.Controls.TextBlock
{
  public class ObvotoTextBlock : Avalonia.Controls.TextBlock
  {
    /// <summary>
    /// Only this type carries the property, since it is registered on ObvotoTextBlock; reading it
    /// returns XL until something sets it.
    /// </summary>
    public static readonly StyledProperty<ObvotoTextBlockBreakpointEnum> BreakpointProperty = AvaloniaProperty.Register<ObvotoTextBlock, ObvotoTextBlockBreakpointEnum>(nameof(Breakpoint), ObvotoTextBlockBreakpointEnum.XL);
    public ObvotoTextBlockBreakpointEnum Breakpoint
    {
      get => GetValue(BreakpointProperty);
      set => SetValue(BreakpointProperty, value);
    }

    public static readonly StyledProperty<ObvotoTextBlockColorEnum> ColorProperty = AvaloniaProperty.Register<ObvotoTextBlock, ObvotoTextBlockColorEnum>(nameof(Color), ObvotoTextBlockColorEnum.OnDark);
    public ObvotoTextBlockColorEnum Color
    {
      get => GetValue(ColorProperty);
      set => SetValue(ColorProperty, value);
    }
    
    public static readonly StyledProperty<ObvotoTextBlockSizeEnum> SizeProperty = AvaloniaProperty.Register<ObvotoTextBlock, ObvotoTextBlockSizeEnum>(nameof(Size), ObvotoTextBlockSizeEnum.S);
    public ObvotoTextBlockSizeEnum Size
    {
      get => GetValue(SizeProperty);
      set => SetValue(SizeProperty, value);
    }

    public static readonly StyledProperty<ObvotoTextBlockVariantEnum> VariantProperty = AvaloniaProperty.Register<ObvotoTextBlock, ObvotoTextBlockVariantEnum>(nameof(Variant), ObvotoTextBlockVariantEnum.Display);
    public ObvotoTextBlockVariantEnum Variant
    {
      get => GetValue(VariantProperty);
      set => SetValue(VariantProperty, value);
    }
    
    public static readonly StyledProperty<ObvotoTextBlockWeightEnum> WeightProperty = AvaloniaProperty.Register<ObvotoTextBlock, ObvotoTextBlockWeightEnum>(nameof(Weight), ObvotoTextBlockWeightEnum.Regular);
    public ObvotoTextBlockWeightEnum Weight
    {
      get => GetValue(WeightProperty);
      set => SetValue(WeightProperty, value);
    }
  }
}
