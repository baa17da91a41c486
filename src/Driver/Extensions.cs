/*
 * Small helpers that read DisplayAttribute data from enum members, test bits, copy sub-arrays,
 * convert byte-sized values between hex and decimal strings, and drain a BlockingCollection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Driver
{
    public static class Extensions
    {
        public static T GetAttributeOfType<T>(this Enum value) where T : Attribute
        {
            // Looks up the member named by ToString. A value with no named member, such as an
            // undefined number or a combination of flags, leaves the array empty, and First then
            // throws InvalidOperationException.
            var attribs = value.GetType().GetMember(value.ToString()).First().GetCustomAttributes(typeof(T), false);
            return attribs.Length > 0 ? (T)attribs[0] : null;
        }

        public static ObservableCollection<KeyValuePair<string,Enum>> GetNamesValues(Type type)
        {
            if (type.IsEnum == false)
                throw new InvalidOperationException();
            var names = new ObservableCollection<KeyValuePair<string, Enum>>();
            // GetFields also returns the enum's instance backing field, so the IsLiteral test
            // keeps only the named constants.
            foreach (var f in type.GetFields())
            {
                var attribute = Attribute.GetCustomAttribute(
                        f,
                        typeof(DisplayAttribute)) as DisplayAttribute;
                if (f.IsLiteral)
                {
                    var value = f.GetValue(null);
                    var name = attribute != null ? attribute.Name : value.ToString();
                    names.Add(new KeyValuePair<string, Enum>(name, (Enum)value));
                }
            }
            return names;
        }

        /// <summary>
        /// Bit 0 is the least significant: GetBit(0x05, 2) tests 4 &amp; 5 = 4 and returns true.
        /// </summary>
        public static bool GetBit(this byte b, byte bit) => ((1 << bit) & b) != 0;

        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        public static string ConvertFromHex(this string str)
        {
            // Converts hex text to decimal text within a byte: "1F" gives "31", while invalid text
            // or anything above FF gives "0".
            if(byte.TryParse(str,NumberStyles.HexNumber,CultureInfo.CurrentCulture,out var value))
            {
                return value.ToString();
            }

            return "0";
        }

        public static string ConvertToHex(this string str)
        {
            if (byte.TryParse(str, out var value))
            {
                // "X" does not pad, so "10" gives "A" and "255" gives "FF".
                return value.ToString("X");
            }

            return "0";
        }

        public static void Clear<T>(this BlockingCollection<T> self)
        {
            if (self == null) return;
            // Takes items until none remain; items added concurrently may still arrive afterwards.
            while (self.TryTake(out T _)) { }
        }
    }
}
