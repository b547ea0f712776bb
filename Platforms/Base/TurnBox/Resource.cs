/*
 * Serves each TurnBox image as a static Bitmap property that builds a new empty 32 by 32 bitmap on
 * every read, next to a ResourceManager created over this class's type.
 */
using System.Drawing;
using System.Resources;
using PlatformCommon;

namespace Platforms.Base.TurnBox
{
    /// <summary>
    /// The TurnBox images, blank placeholders; ResourceManager gives them by name.
    /// </summary>
    internal static class Resource
    {
        public static ResourceManager ResourceManager { get; } = new PropertyResourceManager(typeof(Resource));

        /// <summary>
        /// Every image property calls this, so two reads of the same image give two separate
        /// bitmaps, and each one is the caller's to dispose.
        /// </summary>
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
