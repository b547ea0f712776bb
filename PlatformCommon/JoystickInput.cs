using System;

namespace PlatformCommon
{
    /// <summary>
    /// One mapped input: the controller (Guid) and its axis or button that feeds it; -1 means none.
    /// </summary>
    public class JoystickInput
    {
        public int ID;
        public int Axis = -1;
        public int Button = -1;
        public bool Invert;
        public Guid Guid;

        public JoystickInput()
        {
        }

        public JoystickInput(JoystickInput source)
        {
            ID = source.ID;
            Axis = source.Axis;
            Button = source.Button;
            Invert = source.Invert;
            Guid = source.Guid;
        }
    }
}
