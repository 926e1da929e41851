/*
 * A content control that adds a Position styled property, defaulting to None, which styles and
 * templates can read to decide where the tooltip content is placed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media.Transformation;
using Avalonia.Styling;

namespace MiraDex.UI.Controls.ToolTip
{
    public class ObvotoToolTip : ContentControl
    {
        /// <summary>
        /// A styled property, so styles and bindings can set it as well as code.
        /// </summary>
        public static readonly StyledProperty<ObvotoToolTipPositionEnum> PositionProperty = AvaloniaProperty.Register<ObvotoToolTip, ObvotoToolTipPositionEnum>(nameof(Position), ObvotoToolTipPositionEnum.None);

        public ObvotoToolTipPositionEnum Position
        {
            get => GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }
    }
}
