using System.Reflection;

namespace TorvoTo._1000baseT1.PcApp.Misc {
    /// <summary>
    /// The Driver's ModelBase, with a way to clear what was read from the device.
    /// </summary>
    public class ModelBase : Driver.ModelBase {
        /// <summary>
        /// Sets every public settable property to its type's default (null where it can be), so
        /// the view shows nothing after a disconnect.
        /// </summary>
        public virtual void ResetProperties() {
            foreach(PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
                if(property.SetMethod?.IsPublic == true && property.GetIndexParameters().Length == 0)
                    property.SetValue(this, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
            }
        }
    }
}
