/*
 * Subclasses the Avalonia scroll viewer without adding members, giving it its own type.
 */
namespace MiraDex.UI.Controls.ScrollViewer
{
  public class ObvotoScrollViewer : Avalonia.Controls.ScrollViewer {}
}
