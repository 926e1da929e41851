/*
 * Turns a StepState into the background brush of a step marker for Avalonia bindings. Active,
 * Completed and Failed each map to a fixed parsed color, and every other state maps to
 * transparent; conversion runs one way only.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using MiraDex.Upgrader.Common;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MiraDex.Upgrader.Converters;

public sealed class StepStateToBackgroundConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is StepState state)
        {
            return state switch
            {
                StepState.Active => new SolidColorBrush(Avalonia.Media.Color.Parse("#1A735CFF"), 1),
                StepState.Completed => new SolidColorBrush(Avalonia.Media.Color.Parse("#1A28C980"), 1),
                StepState.Failed => new SolidColorBrush(Avalonia.Media.Color.Parse("#1AFF4D5E"), 1),
                _ => new SolidColorBrush(Avalonia.Media.Colors.Transparent, 1),
            };
        }

        // Null, or any value that is not a StepState (such as a binding that has not resolved
        // yet), gets the same transparent brush as the default arm.
        return new SolidColorBrush(Avalonia.Media.Colors.Transparent, 1);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
