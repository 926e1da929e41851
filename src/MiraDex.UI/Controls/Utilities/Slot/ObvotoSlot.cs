/*
 * An empty content control that only hosts whatever content is placed into it.
 */
using Avalonia.Controls;

namespace MiraDex.UI.Controls.Utilities.Slot;

public class ObvotoSlot : ContentControl
{
}
