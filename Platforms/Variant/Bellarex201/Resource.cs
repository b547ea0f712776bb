using System.Drawing;

namespace Platforms.Variant.Bellarex201
{
    /// <summary>
    /// The 202's art under the name the platform uses: a blank placeholder image.
    /// </summary>
    internal static class Resource
    {
        public static Bitmap _202 { get { return new Bitmap(256, 256); } }
    }
}
