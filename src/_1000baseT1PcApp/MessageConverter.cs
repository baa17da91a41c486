/*
 * Passes bound values through unchanged, except that DependencyProperty.UnsetValue becomes null;
 * ConvertBack throws, so only one-way binding works.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace _1000baseT1PcApp
{
    class MessageConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue) return null;
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
