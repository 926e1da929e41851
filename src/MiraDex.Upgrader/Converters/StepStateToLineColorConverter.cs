/*
 * Colors the connector line between steps. Only Completed and Failed get their own brushes, so
 * Active falls into the default arm and draws the same as Pending.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using MiraDex.Upgrader.Common;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MiraDex.Upgrader.Converters;

public sealed class StepStateToLineColorConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is StepState state)
        {
            return state switch
            {
                StepState.Completed => new SolidColorBrush(Avalonia.Media.Color.Parse("#28C980"), 1),
                StepState.Failed => new SolidColorBrush(Avalonia.Media.Color.Parse("#FF4D5E"), 1),
                _ => new SolidColorBrush(Avalonia.Media.Color.Parse("#343641"), 1),
            };
        }

        // Non-StepState input gets that same default color, which makes unbound lines look the
        // same as pending ones.
        return new SolidColorBrush(Avalonia.Media.Color.Parse("#343641"), 1);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
