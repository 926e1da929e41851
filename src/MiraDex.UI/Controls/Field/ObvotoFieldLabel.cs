/*
 * Gives a field label three settings with no logic of its own. Each CLR property only forwards to
 * Avalonia's property store, so bindings, styles and the control template can read and set
 * Indicator, IsSpacing and Weight. Their defaults are None, true and Regular.
 */
using Avalonia;
using Avalonia.Controls.Primitives;

namespace MiraDex.UI.Controls.Field
{
    public class ObvotoFieldLabel : TemplatedControl
    {
        public static readonly StyledProperty<ObvotoFieldLabelIndicatorEnum> IndicatorProperty =
            AvaloniaProperty.Register<ObvotoFieldLabel, ObvotoFieldLabelIndicatorEnum>(nameof(Indicator), ObvotoFieldLabelIndicatorEnum.None);

        public ObvotoFieldLabelIndicatorEnum Indicator
        {
            get => GetValue(IndicatorProperty);
            set => SetValue(IndicatorProperty, value);
        }

        /// <summary>
        /// Defaults to true, so spacing stays on unless a caller or a style sets it to false.
        /// </summary>
        public static readonly StyledProperty<bool> IsSpacingProperty =
            AvaloniaProperty.Register<ObvotoFieldLabel, bool>(nameof(IsSpacing), true);

        public bool IsSpacing
        {
            get => GetValue(IsSpacingProperty);
            set => SetValue(IsSpacingProperty, value);
        }

        public static readonly StyledProperty<ObvotoFieldLabelWeightEnum> WeightProperty =
            AvaloniaProperty.Register<ObvotoFieldLabel, ObvotoFieldLabelWeightEnum>(nameof(Weight), ObvotoFieldLabelWeightEnum.Regular);

        public ObvotoFieldLabelWeightEnum Weight
        {
            get => GetValue(WeightProperty);
            set => SetValue(WeightProperty, value);
        }
    }
}
