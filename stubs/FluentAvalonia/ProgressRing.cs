// Stand-in for FluentAvalonia's ProgressRing (FluentAvaloniaUI is served only for Avalonia 12):
// a RangeBase with IsIndeterminate that draws its own ring, so it needs no control theme.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace FluentAvalonia.UI.Controls;

public class ProgressRing : RangeBase
{
    public static readonly StyledProperty<bool> IsIndeterminateProperty =
        AvaloniaProperty.Register<ProgressRing, bool>(nameof(IsIndeterminate), true);

    static ProgressRing()
    {
        AffectsRender<ProgressRing>(IsIndeterminateProperty, ValueProperty, MinimumProperty, MaximumProperty, ForegroundProperty);
        MaximumProperty.OverrideDefaultValue<ProgressRing>(100);
    }

    public bool IsIndeterminate
    {
        get => GetValue(IsIndeterminateProperty);
        set => SetValue(IsIndeterminateProperty, value);
    }

    protected override Size MeasureOverride(Size availableSize) => new(20, 20);

    public override void Render(DrawingContext context)
    {
        var size = Math.Min(Bounds.Width, Bounds.Height);
        if (size <= 0)
            return;
        var pen = new Pen(Foreground ?? Brushes.White, Math.Max(2, size / 10), lineCap: PenLineCap.Round);
        var radius = (size - pen.Thickness) / 2;
        var center = new Point(Bounds.Width / 2, Bounds.Height / 2);

        double start, sweep;
        if (IsIndeterminate)
        {
            // A quarter arc turning once a second; the next frame is asked for while visible.
            start = Environment.TickCount64 % 1000 * 360.0 / 1000;
            sweep = 90;
            TopLevel.GetTopLevel(this)?.RequestAnimationFrame(_ => InvalidateVisual());
        }
        else
        {
            var range = Maximum - Minimum;
            start = 0;
            sweep = range <= 0 ? 0 : Math.Clamp((Value - Minimum) / range, 0, 1) * 359.9;
        }
        if (sweep <= 0)
            return;

        static Point At(Point c, double r, double degrees)
        {
            var a = (degrees - 90) * Math.PI / 180;
            return new Point(c.X + r * Math.Cos(a), c.Y + r * Math.Sin(a));
        }

        var geometry = new StreamGeometry();
        using (var g = geometry.Open())
        {
            g.BeginFigure(At(center, radius, start), false);
            g.ArcTo(At(center, radius, start + sweep), new Size(radius, radius), 0, sweep > 180, SweepDirection.Clockwise);
            g.EndFigure(false);
        }
        context.DrawGeometry(null, pen, geometry);
    }
}
