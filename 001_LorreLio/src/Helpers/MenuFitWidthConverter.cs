using System;
using System.Globalization;
using Xamarin.Forms;

namespace ContextMenuSample.Converters
{
    /// <summary>
    /// Width of the list less the parameter, so a row's content fits the visible width of the
    /// list. Before the list is laid out (width -1) it gives -1, the automatic size.
    /// </summary>
    public class MenuFitWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var width = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            var less = System.Convert.ToDouble(parameter ?? 0, CultureInfo.InvariantCulture);
            return width > less ? width - less : -1d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
