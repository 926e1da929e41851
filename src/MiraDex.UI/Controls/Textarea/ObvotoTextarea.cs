/*
 * Extends the Avalonia text box with an error flag and a size, and lets the user resize it by
 * dragging the PART_Thumb element that its template must define. Each drag step grows or shrinks
 * the box while keeping it inside the window's client area.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;

namespace MiraDex.UI.Controls.Textarea
{
  public class ObvotoTextarea : TextBox
  {
    public static readonly StyledProperty<bool> IsErrorProperty = AvaloniaProperty.Register<ObvotoTextarea, bool>(nameof(IsError));
    public bool IsError
    {
      get => GetValue(IsErrorProperty);
      set => SetValue(IsErrorProperty, value);
    }

    public static readonly StyledProperty<ObvotoTextareaSizeEnum> SizeProperty = AvaloniaProperty.Register<ObvotoTextarea, ObvotoTextareaSizeEnum>(nameof(Size), ObvotoTextareaSizeEnum.S);
    public ObvotoTextareaSizeEnum Size
    {
      get => GetValue(SizeProperty);
      set => SetValue(SizeProperty, value);
    }
    
    private Thumb? _thumb;

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
      base.OnApplyTemplate(e);

      _thumb = e.NameScope.Get<Thumb>("PART_Thumb");

      _thumb.DragDelta += Thumb_OnDragDelta;
    }

    private void Thumb_OnDragDelta(object? sender, VectorEventArgs e)
    {
      TopLevel? topLevel = TopLevel.GetTopLevel(this);
      var controlPosition = this.TranslatePoint(new Point(0, 0), topLevel);
      
      // Both caps are recomputed on each step as the room left between the control's top-left
      // corner and the client edge: a client width of 1000 with the control at X 300 gives 700.
      // Without a top level, the caps become infinite.
      MaxWidth = topLevel?.ClientSize.Width - controlPosition?.X ?? double.PositiveInfinity;
      MaxHeight = topLevel?.ClientSize.Height - controlPosition?.Y ?? double.PositiveInfinity;
      
      // An unset size reads as NaN, so in that case the drag starts from the minimum instead.
      var width = double.IsNaN(Width) ? MinWidth : Width;
      var height = double.IsNaN(Height) ? MinHeight : Height;
      
      var newWidth = width + e.Vector.X;
      var newHeight = height + e.Vector.Y;

      // Each axis is checked on its own. A step that would reach or go below the minimum, or
      // exceed the cap, is dropped rather than clamped.
      if (newWidth > MinWidth && newWidth <= MaxWidth)
      {
          Width = newWidth;
      }
      
      if (newHeight > MinHeight && newHeight <= MaxHeight)
      {
        Height = newHeight;
      }
    }
  }
}
