using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace PlatformCommon
{
    /// <summary>
    /// A platform's ResourceManager over its Resource class: GetObject(name) answers with the static
    /// property of that name (the art the class gives).
    /// </summary>
    public class PropertyResourceManager : ResourceManager
    {
        readonly Type type;

        public PropertyResourceManager(Type type)
        {
            this.type = type;
        }

        public override object GetObject(string name, CultureInfo culture)
        {
            return type.GetProperty(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
        }

        public override object GetObject(string name)
        {
            return GetObject(name, null);
        }
    }
}
