/*
 * Picks the border brush of a step from its StepState. Active, Completed and Failed get their own
 * colors, and every other state shares one neutral color, which is also returned for input that is
 * not a StepState. Each call builds a new brush, and binding back is refused.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using MiraDex.Upgrader.Common;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MiraDex.Upgrader.Converters;

public sealed class StepStateToBorderBrushConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is StepState state)
        {
            return state switch
            {
                StepState.Active => new SolidColorBrush(Avalonia.Media.Color.Parse("#735CFF"), 1),
                StepState.Completed => new SolidColorBrush(Avalonia.Media.Color.Parse("#28C980"), 1),
                StepState.Failed => new SolidColorBrush(Avalonia.Media.Color.Parse("#FF4D5E"), 1),
                _ => new SolidColorBrush(Avalonia.Media.Color.Parse("#414141"), 1),
            };
        }

        // This is the same neutral color as the default arm, so a step with no usable state is
        // drawn like one in an unlisted state.
        return new SolidColorBrush(Avalonia.Media.Color.Parse("#414141"), 1);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
