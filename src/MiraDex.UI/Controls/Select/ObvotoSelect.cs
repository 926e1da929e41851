/*
 * Extends the Avalonia combo box with one styled boolean error flag, which stays false until
 * markup, code or styles set it.
 */
using Avalonia;
using Avalonia.Controls;

namespace MiraDex.UI.Controls.Select
{
  public class ObvotoSelect : ComboBox
  {
    public static readonly StyledProperty<bool> IsErrorProperty = AvaloniaProperty.Register<ObvotoSelect, bool>(nameof(IsError));
    public bool IsError
    {
      get => GetValue(IsErrorProperty);
      set => SetValue(IsErrorProperty, value);
    }
  }
}
