/*
 * Exposes image properties that each build a new blank Bitmap on every read. Each caller therefore
 * gets its own object to dispose, and no two reads share an instance. Nothing is cached, so
 * reading a property repeatedly allocates each time.
 */
using System.Drawing;

namespace PlatformCommon
{
    /// <summary>
    /// The shared images. The art is not in the tree: each is a blank placeholder of its size.
    /// </summary>
    public static class ResourceCommon
    {
        public static Bitmap platform { get { return new Bitmap(32, 32); } }
        public static Bitmap Security_Shields_Critical_32xLG_color { get { return new Bitmap(32, 32); } }
        public static Bitmap StatusAnnotations_Alert_32xLG_color { get { return new Bitmap(32, 32); } }
        public static Bitmap StatusAnnotations_Blocked_32xLG_color { get { return new Bitmap(32, 32); } }
        public static Bitmap StatusAnnotations_Complete_and_ok_32xLG_color { get { return new Bitmap(32, 32); } }
        public static Bitmap StatusAnnotations_Critical_32xLG_color { get { return new Bitmap(32, 32); } }
        public static Bitmap StatusAnnotations_Help_and_inconclusive_32xLG_color { get { return new Bitmap(32, 32); } }
        public static Bitmap StatusAnnotations_Information_32xLG_color { get { return new Bitmap(32, 32); } }
        /// <summary>
        /// The only 16 by 16 image; all the others are 32 by 32.
        /// </summary>
        public static Bitmap StatusAnnotations_Warning_16xLG_color { get { return new Bitmap(16, 16); } }
    }
}
