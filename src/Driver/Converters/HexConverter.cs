/*
 * Turns byte and 32-bit unsigned values into uppercase hexadecimal text for WPF bindings, with no
 * prefix or padding, and parses hexadecimal text back into a uint.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Driver.Converters
{
    public class HexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is byte byteValue)
            {
                // A byte of 10 shows as "A" and one of 255 as "FF"; there are no leading zeros.
                return byteValue.ToString("X");
            }
            else if (value is UInt32 uintValue)
            {
                return uintValue.ToString("X");
            }

            // Any other type, including null or a signed int, shows as empty text instead of
            // failing the binding.
            return String.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always returns a uint, also 0 on failure, whatever targetType asks for.
            if (UInt32.TryParse((string)value, System.Globalization.NumberStyles.HexNumber, culture, out UInt32 result))
                return result;
            else
                return 0u;
        }
    }
}
