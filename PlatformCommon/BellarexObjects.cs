using System.Collections.Generic;

namespace PlatformCommon
{
    /// <summary>
    /// The object dictionary of the drives: the data type of every BellarexVars object.
    /// </summary>
    public static class BellarexObjects
    {
        static readonly Dictionary<BellarexVars, string> types = new Dictionary<BellarexVars, string>
        {
            { BellarexVars.ControlWord, "Unsigned16" },
            { BellarexVars.StatusWord, "Unsigned16" },
            { BellarexVars.Drive_Error, "Unsigned16" },
            { BellarexVars.Status_Flags, "Unsigned16" },
            { BellarexVars.User_Flags, "Unsigned16" },
            { BellarexVars.PWM_State, "Unsigned16" },
            { BellarexVars.Drive_IIt, "Unsigned16" },
            { BellarexVars.Homing_Current, "Unsigned16" },
            { BellarexVars.Drive_Temp, "Integer16" },
            { BellarexVars.ModesOfOperation, "Integer8" },
            { BellarexVars.ModesOfOperationDisplay, "Integer8" },
            { BellarexVars.HomingMethod, "Integer8" },
            { BellarexVars.Homing_OffsetMode, "Unsigned8" },
            { BellarexVars.Brake_ForceOff, "Unsigned8" },
            { BellarexVars.FastCapture1_Latch, "Unsigned8" },
            { BellarexVars.PositionActual, "Integer32" },
            { BellarexVars.VelocityActual, "Integer32" },
            { BellarexVars.PositionTarget, "Integer32" },
            { BellarexVars.HomingOffset, "Integer32" },
            { BellarexVars.FollowingErrorActual, "Integer32" },
        };

        /// <summary>Objects not listed are Unsigned32.</summary>
        public static BellarexObject Get(BellarexVars var)
        {
            return new BellarexObject
            {
                Var = var,
                Index = (int)var >> 8,
                SubIndex = (int)var & 0xFF,
                DataType = types.TryGetValue(var, out string type) ? type : "Unsigned32"
            };
        }

        /// <summary>
        /// Boxes a raw value as it travels on the bus: signed types as their unsigned bit pattern
        /// (Integer8 excepted), so that a reader converts it to the unsigned type without overflow.
        /// </summary>
        internal static object Box(BellarexVars var, long value)
        {
            switch (Get(var).DataType)
            {
                case "Integer32":
                    return unchecked((uint)(int)value);
                case "Integer16":
                    return unchecked((ushort)(short)value);
                case "Unsigned16":
                    return unchecked((ushort)value);
                case "Integer8":
                    return unchecked((sbyte)value);
                case "Unsigned8":
                    return unchecked((byte)value);
                default:
                    return unchecked((uint)value);
            }
        }
    }
}
