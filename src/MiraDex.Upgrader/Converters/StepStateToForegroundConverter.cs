/*
 * Gives a step's text its brush from its StepState. Active, Completed and Failed use the same
 * three colors as the border converter, while every other state and anything that is not a
 * StepState get a separate neutral color.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using MiraDex.Upgrader.Common;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MiraDex.Upgrader.Converters;

public sealed class StepStateToForegroundConverter : IValueConverter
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
                _ => new SolidColorBrush(Avalonia.Media.Color.Parse("#646464"), 1),
            };
        }

        // This matches the default arm, so a missing state renders the same as an unlisted one.
        return new SolidColorBrush(Avalonia.Media.Color.Parse("#646464"), 1);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
