using System.Runtime.InteropServices;

namespace Platforms.Base.TurnBox
{
    /// <summary>
    /// The pedals, shifter and buttons sent to the wheel as CONFIG_G27INPUT; its packed layout is
    /// the payload.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceReportG27
    {
        public byte Y;
        public byte Z;
        public byte RZ;
        public byte HatSwitch;
        public byte B1;
        public byte B2;
        public byte B3;
        public byte B4;
        public byte BX;
        public byte BY;
        public byte BA;
        public byte BB;
        public byte Gear1;
        public byte Gear2;
        public byte Gear3;
        public byte Gear4;
        public byte Gear5;
        public byte Gear6;
        public byte GearReverse;
        public byte L1;
        public byte L2;
        public byte L3;
        public byte R1;
        public byte R2;
        public byte R3;
        public byte LeftPaddle;
        public byte RightPaddle;
    }
}
