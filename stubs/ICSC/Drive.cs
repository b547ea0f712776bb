// Stand-in for the drive server (ICSC): one simulated servo drive. It keeps its objects by key
// (index << 8 | subindex, CiA-402 numbering for the standard ones), turns the control word into
// the status word, moves its position toward the target, homes against its mechanical stops,
// and keeps digital inputs, outputs and an EEPROM.
using System;
using System.Collections.Generic;

namespace ICSC
{
    public class Drive
    {
        public const int ControlWord = 0x604000, StatusWord = 0x604100, ErrorCode = 0x603F00, ErrorHistory = 0x100301;
        public const int Mode = 0x606000, ModeDisplay = 0x606100, PositionActual = 0x606400, VelocityActual = 0x606C00;
        public const int PositionTarget = 0x607A00, HomingOffset = 0x607C00, ProfileVelocity = 0x608100, ProfileAcceleration = 0x608300;
        public const int HomingMethod = 0x609800, HomingSpeed = 0x609901, HomingAcceleration = 0x609A00, FollowingErrorActual = 0x60F400;
        public const int DigitalInputs = 0x60FD00, DigitalOutputs = 0x60FE01;
        public const int DriveTemp = 0x200100, DriveIIt = 0x200300, StatusFlags = 0x200400, UserFlags = 0x200500;
        public const int PwmState = 0x200600, HomingOffsetMode = 0x200800, FastCapture1 = 0x200A00;

        public const int ModeProfilePosition = 1, ModeHoming = 6, ModeCyclicPosition = 8;
        /// <summary>Input bits: 0 the motion button (fast capture 1), 2 door and belt closed, 3 no overload, 4 emergency stop.</summary>
        public const long InputButton = 0x1, InputEStop = 0x10;

        readonly Dictionary<int, long> objects = new Dictionary<int, long>();
        /// <summary>The EEPROM's working copy; the server keeps what was stored and reloads it on a reboot.</summary>
        public Dictionary<int, int> Eeprom = new Dictionary<int, int>();
        /// <summary>The user flags (ship, calibrate, blocks) live in this EEPROM word and survive a power cycle.</summary>
        public const int UserFlagsWord = 0xFFFF;

        /// <summary>Mechanical travel in counts: the stops sit at physical 0 and Travel.</summary>
        public double Travel = 200000;
        double position, velocity, command;
        /// <summary>The load's running value, unrounded; DriveIIt holds it rounded.</summary>
        double iit;
        /// <summary>The drive rests a little above its lower stop at power-up; homing finds the stop.</summary>
        double physicalOffset = 5000;
        bool switchDisabled = true, homing, homingAttained;
        long lastControl;

        public Drive()
        {
            PowerUp();
            objects[DigitalInputs] = 0xC;
        }

        /// <summary>A power cycle: disabled, switch-on disabled, no reference; the position and inputs stay.</summary>
        public void PowerUp()
        {
            long inputs = Get(DigitalInputs);
            objects.Clear();
            objects[DigitalInputs] = inputs;
            Eeprom.TryGetValue(UserFlagsWord, out int flags);
            objects[UserFlags] = flags;
            objects[Mode] = ModeProfilePosition;
            objects[ProfileVelocity] = 50000;
            objects[ProfileAcceleration] = 200000;
            objects[HomingSpeed] = 20000;
            objects[HomingAcceleration] = 100000;
            objects[PositionTarget] = (long)position;
            command = position;
            velocity = iit = 0;
            switchDisabled = true;
            homing = homingAttained = false;
            lastControl = 0;
        }

        public long Get(int key)
        {
            objects.TryGetValue(key, out long value);
            return value;
        }

        bool Enabled
        {
            get { return Get(ErrorCode) == 0 && !switchDisabled && (Get(ControlWord) & 0x0F) == 0x0F; }
        }

        public long Read(int key)
        {
            switch (key)
            {
                case StatusWord:
                    return Status();
                case PositionActual:
                    return (long)Math.Round(position);
                case VelocityActual:
                    return (long)Math.Round(velocity);
                case FollowingErrorActual:
                    return Get(Mode) == ModeCyclicPosition ? (long)Math.Round(command - position) : 0;
                case ModeDisplay:
                    return Get(Mode);
                case PwmState:
                    return Enabled ? 1 : 0;
                default:
                    return Get(key);
            }
        }

        public void Write(int key, long value)
        {
            objects[key] = value;
            switch (key)
            {
                case ControlWord:
                    bool wasEnabled = Enabled;
                    // A fault reset clears the error and pushes it onto the history.
                    if ((value & 0x80) != 0 && (lastControl & 0x80) == 0 && Get(ErrorCode) != 0)
                    {
                        for (int i = 3; i > 0; i--)
                            objects[ErrorHistory + i] = Get(ErrorHistory + i - 1);
                        objects[ErrorHistory] = Get(ErrorCode);
                        objects[ErrorCode] = 0;
                    }
                    if ((value & 0x02) == 0)
                        switchDisabled = true;
                    else if ((value & 0x87) == 0x06 && (Get(DigitalInputs) & InputEStop) == 0)
                        switchDisabled = false;
                    // Bit 4 rising: a new set-point in profile position, the start in homing.
                    if ((value & 0x10) != 0 && (lastControl & 0x10) == 0)
                    {
                        if (Get(Mode) == ModeProfilePosition)
                            command = Get(PositionTarget);
                        else if (Get(Mode) == ModeHoming)
                        {
                            homing = true;
                            homingAttained = false;
                        }
                    }
                    if (Enabled && !wasEnabled)
                        command = position;
                    lastControl = value;
                    break;
                case PositionTarget:
                    if (Get(Mode) == ModeCyclicPosition)
                        command = value;
                    break;
                case Mode:
                    if (value == ModeCyclicPosition)
                        command = Get(PositionTarget);
                    homing = false;
                    break;
                case HomingMethod:
                    if (value == 0)
                        homing = false;
                    break;
                case UserFlags:
                    Eeprom[UserFlagsWord] = (int)value;
                    break;
                case FastCapture1:
                    objects[StatusFlags] = value != 0 ? Get(StatusFlags) | 2 : Get(StatusFlags) & ~2L;
                    break;
            }
        }

        int Status()
        {
            long control = Get(ControlWord);
            int status;
            if (Get(ErrorCode) != 0)
                status = 0x08;
            else if (switchDisabled)
                status = 0x40;
            else if ((control & 0x0F) == 0x0F)
                status = 0x27;
            else if ((control & 0x07) == 0x07)
                status = 0x23;
            else
                status = 0x21;
            bool halted = (control & 0x100) != 0;
            if (velocity == 0 && (halted || homingAttained || Math.Abs(command - position) < 1))
                status |= 0x400;
            if (homingAttained && Get(Mode) == ModeHoming)
                status |= 0x1000;
            return status;
        }

        /// <summary>Advances the drive by dt seconds.</summary>
        public void Step(double dt)
        {
            long inputs = Get(DigitalInputs);
            if ((inputs & InputEStop) != 0)
                switchDisabled = true;
            // Fast capture 1 latches a press of the motion button until the latch is written back to 0.
            if ((inputs & InputButton) != 0)
                objects[StatusFlags] = Get(StatusFlags) | 2;

            if (!Enabled)
            {
                velocity = 0;
                command = position;
                homing = false;
            }
            else if (homing)
                Home(dt);
            else if ((Get(ControlWord) & 0x100) != 0)
            {
                // Halt: decelerate to a stop and hold there.
                velocity = Math.Sign(velocity) * Math.Max(0, Math.Abs(velocity) - Acceleration(ProfileAcceleration) * dt);
                position += velocity * dt;
                if (velocity == 0)
                    command = position;
            }
            else if (Get(Mode) == ModeProfilePosition || Get(Mode) == ModeCyclicPosition)
                Move(command, Get(ProfileVelocity), Acceleration(ProfileAcceleration), dt);

            // The drive's load: IIt follows the speed (a holding share while enabled), the temperature follows IIt.
            double load = Enabled ? 200 + Math.Min(Math.Abs(velocity) / 100.0, 1800) : 0;
            iit += (load - iit) * Math.Min(1, dt / 20);
            objects[DriveIIt] = (long)Math.Round(iit);
            objects[DriveTemp] = 30 + (long)(iit / 100);
        }

        double Acceleration(int key)
        {
            return Math.Max(1, Get(key));
        }

        void Home(double dt)
        {
            long method = Get(HomingMethod);
            if (method == 35 || method == 37)
            {
                Homed();
                return;
            }
            double direction = method < 0 && method % 2 == 0 ? 1 : -1;
            velocity = direction * Math.Min(Math.Abs(velocity) + Acceleration(HomingAcceleration) * dt, Math.Max(1, Get(HomingSpeed)));
            position += velocity * dt;
            double physical = position + physicalOffset;
            if (physical <= 0 || physical >= Travel)
            {
                position = Math.Max(0, Math.Min(Travel, physical)) - physicalOffset;
                Homed();
            }
        }

        /// <summary>The reference is set: the position becomes the homing offset (offset mode 1) or zero.</summary>
        void Homed()
        {
            double physical = position + physicalOffset;
            position = Get(HomingOffsetMode) == 1 ? Get(HomingOffset) : 0;
            physicalOffset = physical - position;
            command = position;
            objects[PositionTarget] = (long)position;
            velocity = 0;
            homing = false;
            homingAttained = true;
            objects[StatusFlags] = Get(StatusFlags) | 1;
        }

        void Move(double goal, double maxVelocity, double acceleration, double dt)
        {
            double error = goal - position;
            double wanted = Math.Sign(error) * Math.Min(Math.Max(1, maxVelocity), Math.Sqrt(2 * acceleration * Math.Abs(error)));
            velocity += Math.Max(-acceleration * dt, Math.Min(acceleration * dt, wanted - velocity));
            if (Math.Abs(error) <= Math.Abs(velocity * dt) + 0.5)
            {
                position = goal;
                velocity = 0;
                return;
            }
            position += velocity * dt;
        }
    }
}
