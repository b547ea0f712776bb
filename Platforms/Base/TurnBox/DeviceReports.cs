/*
 * Numeric codes and byte-exact records for device reports: ReportType and ConfigType hold the
 * report and configuration identifiers, and the structs fix field order and size so their bytes
 * can be marshalled to or from raw buffers.
 */
namespace Platforms.Base.TurnBox {
  using System.Collections.Concurrent;
  using System.Runtime.InteropServices;
  using System.IO.Ports;
  using System.Windows.Forms;

  /// <summary>
  /// Each member has an explicit value, and the last two are 99 then 90, so a code is identified by
  /// its value, not by its position in the list.
  /// </summary>
  public enum ReportType {
    REPORT_DUMMY = 0,
    REPORT_SETEFFECT = 1,
    REPORT_SETENVELOPE = 2,
    REPORT_SETCONDITION = 3,
    REPORT_SETPERIODIC = 4,
    REPORT_SETCONSTANT = 5,
    REPORT_SETRAMP = 6,
    REPORT_SETCUSTOMDATA = 7,
    REPORT_DOWNLOAD = 8,
    REPORT_NINE = 9,
    REPORT_OPERATION = 10,
    REPORT_STATE = 11,
    REPORT_DISABLEACTUATOR = 12,
    REPORT_POOL = 13,
    REPORT_SETCUSTOM = 14,
    REPORT_SETCONFIG = 99,
    REPORT_SETCONFIGCUSTOM = 90,
  }
  /// <summary>
  /// The values run without gaps from 0 to 32, so each value matches its position in the list.
  /// </summary>
  public enum ConfigType {
    CONFIG_DUMMY = 0,
    CONFIG_OPENFIRMWARE = 1,
    CONFIG_WRITEFIRMWARE = 2,
    CONFIG_CLOSEFIRMWARE = 3,
    CONFIG_SETCRC = 4,
    CONFIG_POLL = 5,
    CONFIG_RESTART = 6,
    CONFIG_SETCENTER = 7,
    CONFIG_RESETCENTER = 8,
    CONFIG_TORQUEBIAS = 9,
    CONFIG_CALIBRATE = 10,
    CONFIG_CALIBRATEY = 11,
    CONFIG_CALIBRATEZ = 12,
    CONFIG_CALIBRATERZ = 13,
    CONFIG_CALIBRATEYL = 14,
    CONFIG_CALIBRATEZL = 15,
    CONFIG_CALIBRATERZL = 16,
    CONFIG_CALIBRATECANCEL = 17,
    CONFIG_TUNEPID = 18,
    CONFIG_SIMULATESTEER = 19,
    CONFIG_SIMULATESTEERCANCEL = 20,
    CONFIG_RMS = 21,
    CONFIG_PEDAL = 22,
    CONFIG_TORQUESMOOTH = 23,
    CONFIG_CALIBRATERIPPLE = 24,
    CONFIG_RIPPLE = 25,
    CONFIG_FFB = 26,
    CONFIG_FFBDATA = 27,
    CONFIG_BUZZ = 28,
    CONFIG_RESTARTMODE = 29,
    CONFIG_G27INPUT = 30,
    CONFIG_TUNEPID2 = 31,
    CONFIG_ABS = 32,
  }
  /// <summary>
  /// Pack=1 removes padding, so this record is one 2-byte short followed by fourteen bytes, 16
  /// bytes in total.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ConfigPacket {
    public short Degrees;
    public byte Force;
    public byte Damping;
    public byte Spring;
    public byte ForceLimit;
    public byte Velocity;
    public byte Linearity;
    public byte LPScale;
    public byte LPFilter;
    public byte HPScale;
    public byte HPFilter;
    public byte DynDamper;
    public byte ForceSpring;
    public byte ForceDamper;
    public byte ForceEffects;
  }
  /// <summary>
  /// Five single-byte fields, packed to 5 bytes.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DeviceABSFanState {
    public byte ABSFanEnable;
    public byte ABS;
    public byte ABSFreq;
    public byte FanLeft;
    public byte FanRight;
  }
  /// <summary>
  /// With Pack=1, X starts unaligned at offset 1, right after ID; the five bytes Y through Message
  /// end at offset 8, and the fourteen reserved shorts bring the record to 36 bytes.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DeviceStateLegacy {
    public byte ID;
    public short X;
    public byte Y;
    public byte Z;
    public byte RZ;
    public byte Buttons;
    public byte Message;
    public short Reserved0;
    public short Reserved1;
    public short Reserved2;
    public short Reserved3;
    public short Reserved4;
    public short Reserved5;
    public short Reserved6;
    public short Reserved7;
    public short Reserved8;
    public short Reserved9;
    public short Reserved10;
    public short Reserved11;
    public short Reserved12;
    public short Reserved13;
  }
  /// <summary>
  /// This struct has no StructLayout attribute, but C# structs are sequential by default; its nine
  /// 4-byte floats, declared in three groups of three, take 36 bytes with no padding.
  /// </summary>
  public struct PID2 {
    public float P, I, D;
    public float PD, ID, DD;
    public float PR, IR, DR;
  }
}
