// Stand-in for the USB force-feedback wheel, which this machine lacks. It takes the output
// reports the program writes ([report id][config type][payload length][payload]) and answers
// with a 36-byte state report (id, wheel X, pedals Y/Z/RZ, buttons, feedback message, firmware
// version, G27 mode). It keeps the settings and the profile it was sent, and takes a firmware
// upload: CRC, open, chunks, close with a CRC check, restart (it is gone for a moment, then comes
// back). CorruptUploadAt (or the environment variable WHEEL_CORRUPT_UPLOAD_AT) garbles one byte
// of an upload on its way in, as a bad USB line would, so its CRC check fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Wheel
{
    public class WheelDevice
    {
        public const byte ReportSetConfig = 99;
        public const byte ReportSetConfigCustom = 90;
        public const byte ReportState = 11;

        // Feedback messages (the program's StateType values).
        public const byte MessageFileReady = 1;
        public const byte MessageCmdOk = 3;
        public const byte MessageFileFailed = 4;
        public const byte MessageActive = 10;

        // Config types the wheel acts on.
        const byte OpenFirmware = 1, WriteFirmware = 2, CloseFirmware = 3, SetCrc = 4, Restart = 6, SetCenter = 7;

        /// <summary>The wheel on the USB; null when none is plugged in.</summary>
        public static WheelDevice Attached = new WheelDevice();

        /// <summary>How long a restart keeps the wheel away.</summary>
        public static int RestartMS = 1500;

        public byte Message = MessageActive;
        public short Version = 5;
        public bool G27Mode = true;
        public short Position;
        public short Center;
        public byte Y, Z, RZ, Buttons;

        /// <summary>The last payload of each config type, and the last profile.</summary>
        public readonly Dictionary<byte, byte[]> Config = new Dictionary<byte, byte[]>();
        public byte[] Profile;
        /// <summary>The offset of the upload's byte that arrives garbled; -1 for none.</summary>
        public int CorruptUploadAt = int.TryParse(Environment.GetEnvironmentVariable("WHEEL_CORRUPT_UPLOAD_AT"), out int at) ? at : -1;
        /// <summary>The last firmware image that passed its CRC check.</summary>
        public byte[] Firmware;

        bool open;
        DateTime restartEnd;
        uint firmwareCrc;
        MemoryStream upload;

        /// <summary>
        /// Opens the attached wheel; null when there is none or it is restarting.
        /// </summary>
        public static WheelDevice Open()
        {
            WheelDevice wheel = Attached;
            if (wheel == null || DateTime.UtcNow < wheel.restartEnd)
                return null;
            wheel.open = true;
            return wheel;
        }

        public void Close()
        {
            open = false;
        }

        void CheckOpen()
        {
            if (!open)
                throw new IOException("The wheel is not connected.");
        }

        public void Write(byte[] report)
        {
            CheckOpen();
            byte type = report[1];
            byte[] data = report.Skip(3).Take(report[2]).ToArray();
            if (report[0] == ReportSetConfigCustom)
            {
                Profile = data;
                Console.WriteLine("Wheel: profile " + BitConverter.ToString(data));
                return;
            }
            byte[] last;
            if (type != WriteFirmware && (!Config.TryGetValue(type, out last) || !last.SequenceEqual(data)))
                Console.WriteLine("Wheel: config " + type + " " + BitConverter.ToString(data));
            Config[type] = data;
            switch (type)
            {
                case SetCrc:
                    firmwareCrc = BitConverter.ToUInt32(data, 0);
                    break;
                case OpenFirmware:
                    upload = new MemoryStream();
                    Message = MessageFileReady;
                    break;
                case WriteFirmware:
                    if (upload != null)
                        upload.Write(data, 1, data[0]);
                    break;
                case CloseFirmware:
                    if (upload == null)
                        break;
                    byte[] image = upload.ToArray();
                    if (CorruptUploadAt >= 0 && CorruptUploadAt < image.Length)
                        image[CorruptUploadAt] ^= 0xFF;
                    upload = null;
                    Message = Force.Crc32.Crc32Algorithm.Compute(image) == firmwareCrc ? MessageCmdOk : MessageFileFailed;
                    if (Message == MessageCmdOk)
                        Firmware = image;
                    break;
                case Restart:
                    open = false;
                    upload = null;
                    restartEnd = DateTime.UtcNow.AddMilliseconds(RestartMS);
                    Message = MessageActive;
                    break;
                case SetCenter:
                    Center = Position;
                    break;
            }
        }

        /// <summary>
        /// The wheel's state report; it always has one ready, so the wait is not needed.
        /// </summary>
        public byte[] Read(int waitMS)
        {
            CheckOpen();
            byte[] report = new byte[36];
            report[0] = ReportState;
            BitConverter.GetBytes((short)(Position - Center)).CopyTo(report, 1);
            report[3] = Y;
            report[4] = Z;
            report[5] = RZ;
            report[6] = Buttons;
            report[7] = Message;
            BitConverter.GetBytes(Version).CopyTo(report, 8);
            BitConverter.GetBytes((short)(G27Mode ? 1 : 0)).CopyTo(report, 10);
            return report;
        }
    }
}
