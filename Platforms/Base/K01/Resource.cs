/*
 * Gives K01's art its names as static properties. Each bitmap getter returns a new blank image of
 * fixed size on every call. Each sound getter writes a fresh silent WAV into a new memory stream,
 * positioned at its start. The caller owns every returned Bitmap or Stream and disposes it.
 */
using System.Drawing;
using System.IO;
using System.Resources;
using PlatformCommon;

namespace Platforms.Base.K01
{
    /// <summary>
    /// K01's art under the names the code uses: blank placeholder images, and the door-ajar and
    /// beep sounds as short silent WAV streams.
    /// </summary>
    public static class Resource
    {
        public static ResourceManager ResourceManager { get; } = new PropertyResourceManager(typeof(Resource));

        public static Bitmap _401cr_new { get { return new Bitmap(256, 256); } }
        public static Bitmap profile2 { get { return new Bitmap(32, 32); } }
        public static Bitmap monitor { get { return new Bitmap(32, 32); } }
        public static Bitmap session { get { return new Bitmap(32, 32); } }
        public static Bitmap connect { get { return new Bitmap(32, 32); } }
        public static Bitmap terminal2 { get { return new Bitmap(32, 32); } }
        public static Bitmap settings2 { get { return new Bitmap(32, 32); } }
        public static Bitmap service { get { return new Bitmap(32, 32); } }
        public static Bitmap debug { get { return new Bitmap(32, 32); } }
        public static Stream car_door_ajar { get { return SilentWave(1000); } }
        public static Stream beep { get { return SilentWave(200); } }

        /// <summary>
        /// A WAV stream of the given length of silence (8 kHz, 8 bit, mono).
        /// </summary>
        static Stream SilentWave(int milliseconds)
        {
            // At 8000 samples per second, each millisecond is 8 one-byte samples. For 1000 ms that
            // gives 8000 data bytes, and the RIFF size field becomes 36 + 8000 = 8036.
            int samples = 8 * milliseconds;
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // BinaryWriter writes these ASCII chars one byte each under its default UTF-8
            // encoding.
            writer.Write(new[] { 'R', 'I', 'F', 'F' });
            writer.Write(36 + samples);
            writer.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
            // The fmt chunk is 16 bytes: PCM format 1, one channel, 8000 Hz, a byte rate of 8000
            // (8000 × 1 channel × 1 byte), block align 1 and 8 bits per sample.
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(8000);
            writer.Write(8000);
            writer.Write((short)1);
            writer.Write((short)8);
            writer.Write(new[] { 'd', 'a', 't', 'a' });
            writer.Write(samples);
            for (int i = 0; i < samples; i++)
                writer.Write((byte)0x80);
            // Rewound so the reader starts at the RIFF header rather than at the end.
            stream.Position = 0;
            return stream;
        }
    }
}
