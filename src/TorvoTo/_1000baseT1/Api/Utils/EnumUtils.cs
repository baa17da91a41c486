using System.ComponentModel;
using System.Reflection;

namespace TorvoTo._1000baseT1.Api.Utils
{
    public static class EnumUtils
    {
        /// <summary>
        /// The member marked [DefaultValue(true)], or default(T) when none is marked.
        /// </summary>
        public static T GetDefaultValue<T>() where T : struct, Enum
        {
            return Enum.GetValues<T>().FirstOrDefault(value =>
                typeof(T).GetField(value.ToString())?.GetCustomAttribute<DefaultValueAttribute>()?.Value is true);
        }

        /// <summary>
        /// The values of the enum that are not marked [Browsable(false)], i.e. for internal use only.
        /// </summary>
        public static IEnumerable<Enum> GetExternalUsageValues(Type enumType)
        {
            return enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => field.GetCustomAttribute<BrowsableAttribute>()?.Browsable != false)
                .Select(field => (Enum)field.GetValue(null)!);
        }
    }
}
