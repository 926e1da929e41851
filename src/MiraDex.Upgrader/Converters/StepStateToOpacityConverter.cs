/*
 * Dims a step while it is Pending by returning 0.4 as a boxed double. Every other state gives full
 * opacity 1.0.
 */
using Avalonia.Data.Converters;
using MiraDex.Upgrader.Common;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MiraDex.Upgrader.Converters;

public sealed class StepStateToOpacityConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is StepState state)
        {
            return state switch
            {
                StepState.Pending => 0.4,
                _ => 1.0,
            };
        }

        // The element stays fully opaque when the value is not a StepState.
        return 1.0;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
