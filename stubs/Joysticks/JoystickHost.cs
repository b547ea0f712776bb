// Stand-in for the game controllers attached to the PC (a DirectInput-like device list) and for
// the virtual joystick driver, neither of which this machine has. No controller is attached
// unless a caller adds one to Devices; virtual joysticks are created on first use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Joysticks
{
    /// <summary>
    /// One controller: axes 0..65535 and buttons.
    /// </summary>
    public class JoystickDevice
    {
        public Guid Guid = Guid.NewGuid();
        public int VendorId;
        public int ProductId;
        public int[] Axes = new int[8];
        public bool[] Buttons = new bool[32];
    }

    public static class JoystickHost
    {
        /// <summary>The controllers attached to the PC.</summary>
        public static readonly List<JoystickDevice> Devices = new List<JoystickDevice>();

        /// <summary>The virtual joysticks the driver presents to games.</summary>
        public static readonly List<JoystickDevice> Virtual = new List<JoystickDevice>();

        public static JoystickDevice[] Enumerate()
        {
            lock (Devices)
                return Devices.ToArray();
        }

        /// <summary>
        /// The virtual joystick with this vendor and product ID, created if there is none yet.
        /// </summary>
        public static JoystickDevice AcquireVirtual(int vendorId, int productId)
        {
            lock (Virtual)
            {
                JoystickDevice device = Virtual.FirstOrDefault(d => d.VendorId == vendorId && d.ProductId == productId);
                if (device == null)
                {
                    device = new JoystickDevice { VendorId = vendorId, ProductId = productId };
                    Virtual.Add(device);
                }
                return device;
            }
        }
    }
}
