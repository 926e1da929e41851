/*
 * Recolours an SVG in the control template to match Foreground by writing a CSS rule onto the Svg
 * part. The part is looked up once the template is applied. The rule is rebuilt at that point and
 * again whenever Foreground changes, including changes inherited from a parent element.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Svg.Skia;

namespace MiraDex.UI.Controls.Icons
{
    public class ObvotoIcon : TemplatedControl
    {
        public static readonly StyledProperty<string?> DataProperty =
            AvaloniaProperty.Register<ObvotoIcon, string?>(nameof(Data));

        public string? Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        private Avalonia.Svg.Skia.Svg? _svgControl;

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);

            // This is null if the template has no Svg named PART_Svg, and the null-conditional
            // SetValue in UpdateSvgCss then does nothing.
            _svgControl = e.NameScope.Find<Avalonia.Svg.Skia.Svg>("PART_Svg");
            UpdateSvgCss();
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == TemplatedControl.ForegroundProperty)
            {
                UpdateSvgCss();
            }
        }

        private void UpdateSvgCss()
        {
            string color = string.Empty;

            var immutableColor = (Foreground as ImmutableSolidColorBrush)?.Color;
            if (immutableColor != null)
            {
                // Alpha is written as the raw byte, so opaque red gives rgba(255, 0, 0, 255).
                color = $"rgba({immutableColor.Value.R}, {immutableColor.Value.G}, {immutableColor.Value.B}, {immutableColor.Value.A})";
            }

            var solidColor = (Foreground as SolidColorBrush)?.Color;
            if (solidColor != null)
            {
                color = $"rgba({solidColor.Value.R}, {solidColor.Value.G}, {solidColor.Value.B}, {solidColor.Value.A})";
            }

            // Any other brush type leaves color empty and produces path { fill: ; }. The rule
            // targets every path element in the SVG.
            _svgControl?.SetValue(Avalonia.Svg.Skia.Svg.CssProperty, $"path {{ fill: {color}; }}");
        }
    }
}
