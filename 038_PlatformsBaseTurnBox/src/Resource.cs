using System.Drawing;

namespace Platforms.Base.TurnBox
{
    /// <summary>
    /// The TurnBox images, blank placeholders; ResourceManager finds them by name.
    /// </summary>
    internal static class Resource
    {
        public class Lookup
        {
            public object GetObject(string name)
            {
                return typeof(Resource).GetProperty(name)?.GetValue(null);
            }
        }

        public static Lookup ResourceManager { get; } = new Lookup();

        static Bitmap Blank()
        {
            return new Bitmap(32, 32);
        }

        public static Bitmap turnbox { get { return Blank(); } }
        public static Bitmap platform { get { return Blank(); } }
        public static Bitmap profile2 { get { return Blank(); } }
        public static Bitmap monitor { get { return Blank(); } }
        public static Bitmap settings2 { get { return Blank(); } }
        public static Bitmap service { get { return Blank(); } }
        public static Bitmap debug { get { return Blank(); } }
    }
}
