using Avalonia.Data.Converters;
using MiraDex.Upgrader.Common;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MiraDex.Upgrader.Converters;

/// <summary>
/// Converter that returns true when the step state matches the target state.
/// </summary>
public sealed class StepStateToVisibilityConverter : IValueConverter
{
    /// <summary>
    /// The state to match. Set in XAML.
    /// </summary>
    public StepState TargetState { get; set; }

    /// <summary>
    /// Anything that is not a StepState, null included, gives false, so a bad binding hides the
    /// element and does not throw.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is StepState state)
        {
            return state == TargetState;
        }

        return false;
    }

    /// <summary>
    /// One-way only; a two-way binding that writes back would throw.
    /// </summary>
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
