using Avalonia;
using Avalonia.Controls;

namespace MiraDex.UI.Controls.Panel;

/// <summary>
/// Adorner panel that places each child so the child's anchor point (ChildAnchorH/V, fractions of
/// its own size) sits on the panel's anchor point (RootAnchorH/V, fractions of the adorned
/// element's size), moved by OffsetH/V. Children keep their desired size and may overflow.
/// </summary>
public class AdornerAnchorPanel : Avalonia.Controls.Panel
{
    /// <summary>
    /// All six properties default to 0, which puts each child's top-left corner on the panel's
    /// top-left corner.
    /// </summary>
    public static readonly AttachedProperty<double> RootAnchorHProperty =
        AvaloniaProperty.RegisterAttached<AdornerAnchorPanel, Control, double>("RootAnchorH");
    public static readonly AttachedProperty<double> RootAnchorVProperty =
        AvaloniaProperty.RegisterAttached<AdornerAnchorPanel, Control, double>("RootAnchorV");
    public static readonly AttachedProperty<double> ChildAnchorHProperty =
        AvaloniaProperty.RegisterAttached<AdornerAnchorPanel, Control, double>("ChildAnchorH");
    public static readonly AttachedProperty<double> ChildAnchorVProperty =
        AvaloniaProperty.RegisterAttached<AdornerAnchorPanel, Control, double>("ChildAnchorV");
    public static readonly AttachedProperty<double> OffsetHProperty =
        AvaloniaProperty.RegisterAttached<AdornerAnchorPanel, Control, double>("OffsetH");
    public static readonly AttachedProperty<double> OffsetVProperty =
        AvaloniaProperty.RegisterAttached<AdornerAnchorPanel, Control, double>("OffsetV");

    /// <summary>
    /// A change to any of these on a child re-runs this panel's arrange pass only, not its measure
    /// pass.
    /// </summary>
    static AdornerAnchorPanel()
    {
        AffectsParentArrange<AdornerAnchorPanel>(RootAnchorHProperty, RootAnchorVProperty, ChildAnchorHProperty,
            ChildAnchorVProperty, OffsetHProperty, OffsetVProperty);
    }

    public static double GetRootAnchorH(Control c) => c.GetValue(RootAnchorHProperty);
    public static void SetRootAnchorH(Control c, double v) => c.SetValue(RootAnchorHProperty, v);
    public static double GetRootAnchorV(Control c) => c.GetValue(RootAnchorVProperty);
    public static void SetRootAnchorV(Control c, double v) => c.SetValue(RootAnchorVProperty, v);
    public static double GetChildAnchorH(Control c) => c.GetValue(ChildAnchorHProperty);
    public static void SetChildAnchorH(Control c, double v) => c.SetValue(ChildAnchorHProperty, v);
    public static double GetChildAnchorV(Control c) => c.GetValue(ChildAnchorVProperty);
    public static void SetChildAnchorV(Control c, double v) => c.SetValue(ChildAnchorVProperty, v);
    public static double GetOffsetH(Control c) => c.GetValue(OffsetHProperty);
    public static void SetOffsetH(Control c, double v) => c.SetValue(OffsetHProperty, v);
    public static double GetOffsetV(Control c) => c.GetValue(OffsetVProperty);
    public static void SetOffsetV(Control c, double v) => c.SetValue(OffsetVProperty, v);

    /// <summary>
    /// Children are measured with unlimited space so they report their natural size. The panel
    /// itself asks for a zero size and takes whatever size the adorned element gives it.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        foreach (var child in Children)
            child.Measure(Size.Infinity);
        return default;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        foreach (var child in Children)
        {
            var size = child.DesiredSize;
            // Example: a panel width of 200 with root anchor 0.5, and a child width of 80 with
            // child anchor 0.5 and offset 10, gives x = 100 - 40 + 10 = 70.
            var x = finalSize.Width * GetRootAnchorH(child) - size.Width * GetChildAnchorH(child) + GetOffsetH(child);
            var y = finalSize.Height * GetRootAnchorV(child) - size.Height * GetChildAnchorV(child) + GetOffsetV(child);
            child.Arrange(new Rect(new Point(x, y), size));
        }
        return finalSize;
    }
}
