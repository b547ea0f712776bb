namespace PlatformCommon
{
    /// <summary>
    /// The drive objects, each valued by its key (index &lt;&lt; 8 | subindex). The standard ones
    /// follow CiA 402; 0x2001-0x2012 are the drive's own.
    /// </summary>
    public enum BellarexVars
    {
        ControlWord = 0x604000,
        StatusWord = 0x604100,
        ModesOfOperation = 0x606000,
        ModesOfOperationDisplay = 0x606100,
        PositionActual = 0x606400,
        FollowingErrorWindow = 0x606500,
        VelocityActual = 0x606C00,
        PositionTarget = 0x607A00,
        HomingOffset = 0x607C00,
        ProfileVelocity = 0x608100,
        ProfileAcceleration = 0x608300,
        ProfileDeceleration = 0x608400,
        HomingMethod = 0x609800,
        HomingSpeed = 0x609901,
        HomingAcceleration = 0x609A00,
        FollowingErrorActual = 0x60F400,
        DigitalInputs = 0x60FD00,
        DigitalOutputs = 0x60FE01,
        Drive_Error = 0x603F00,
        Error_History1 = 0x100301,
        Error_History2 = 0x100302,
        Error_History3 = 0x100303,
        Error_History4 = 0x100304,
        Drive_Temp = 0x200100,
        Drive_IIt = 0x200300,
        Status_Flags = 0x200400,
        User_Flags = 0x200500,
        PWM_State = 0x200600,
        Brake_ForceOff = 0x200700,
        Homing_OffsetMode = 0x200800,
        Homing_Current = 0x200900,
        FastCapture1_Latch = 0x200A00,
        Tuning_PositionGain = 0x201000,
        Tuning_VelocityGain = 0x201100,
        Tuning_IntegralGain = 0x201200,
    }

    /// <summary>
    /// Control words (CiA 402). FaultRegenWarnClr resets the fault and clears the regen and warning
    /// latches; it also drops the drive to switch-on disabled until Shutdown.
    /// </summary>
    public enum BellarexCommandWord : short
    {
        DisableVoltage = 0x00,
        Shutdown = 0x06,
        SwitchOn = 0x07,
        EnableOperation = 0x0F,
        NewSetPoint = 0x1F,
        FaultRegenWarnClr = 0x80,
        Halt = 0x10F,
    }

    /// <summary>Digital output bits. The fan relay is output 2: Relay1 and Dout2 are one value.</summary>
    public enum BellarexDout
    {
        Dout1 = 0x1,
        Dout2 = 0x2,
        Relay1 = Dout2,
    }

    /// <summary>Digital input bits: the motion button, door and belt closed, no overload, emergency stop.</summary>
    public enum BellarexDin
    {
        IN01 = 0x1,
        MOTION_QUALIIFY = IN01,
        IN02 = 0x2,
        IN03 = 0x4,
        IN04 = 0x8,
        OVERLOAD_OK = IN04,
        IN05 = 0x10,
        NO_ERROR = IN05,
    }

    /// <summary>Which drives a write goes to.</summary>
    public enum BellarexDeviceMask
    {
        All = 0,
        Linear = 1,
        Rotation = 2,
    }

    public enum BellarexServoType
    {
        Linear,
        Rotation,
    }

    /// <summary>How the platform feeds a drive; HOME is Homing.</summary>
    public enum BellarexInputMode
    {
        Disabled,
        Pos,
        PosProfile,
        VirtualMaster,
        Homing,
        HOME = Homing,
        SETTLE,
    }

    /// <summary>
    /// Homing methods (0x6098). T35 takes the present position as home; the current-limit methods run
    /// into the mechanical stop below (calibrating down on the mechanical limit) or above; HALT stops homing.
    /// </summary>
    public enum BellarexHomingMethod
    {
        HALT = 0,
        T35 = 35,
        CurrentLimitNegative = -1,
        CurrentLimitPositive = -2,
    }
}
