using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;

namespace PlatformCommon
{
    /// <summary>
    /// Relays the platform's pose to another program over UDP (the GeometryOutput* settings,
    /// 127.0.0.1:30000 by default). Type 0 sends a text line "pitch,roll,yaw,heave" (degrees,
    /// inches); type 1 sends the four values as little-endian doubles.
    /// </summary>
    public class GeometryRelayManager
    {
        readonly UdpClient udp = new UdpClient();
        readonly int type;

        public GeometryRelayManager(string address, int port, int type)
        {
            this.type = type;
            udp.Connect(address, port);
        }

        public void Send(GeometryInfo pose)
        {
            byte[] data;
            if (type == 1)
            {
                data = new byte[32];
                Buffer.BlockCopy(new[] { pose.PitchDegrees, pose.RollDegrees, pose.YawDegrees, pose.HeaveInches }, 0, data, 0, 32);
            }
            else
                data = Encoding.ASCII.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0:0.###},{1:0.###},{2:0.###},{3:0.###}\n",
                    pose.PitchDegrees, pose.RollDegrees, pose.YawDegrees, pose.HeaveInches));
            udp.Send(data, data.Length);
        }

        public void Close()
        {
            udp.Close();
        }
    }
}
