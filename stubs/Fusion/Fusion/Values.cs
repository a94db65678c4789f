// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// A length value type and the typed base of value converters.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Fusion
{
    public struct Length
    {
    }
}

namespace Fusion.UI
{
    /// <summary>A value converter from <typeparamref name="TSource"/> to <typeparamref name="TTarget"/> and back.</summary>
    public abstract class TwoWayValueConverter<TSource, TTarget> : IValueConverter
    {
        public abstract TTarget Convert(TSource value, object parameter, CultureInfo culture);

        public abstract TSource ConvertBack(TTarget value, object parameter, CultureInfo culture);

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Convert(value is TSource source ? source : default, parameter, culture);

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            ConvertBack(value is TTarget target ? target : default, parameter, culture);
    }
}
