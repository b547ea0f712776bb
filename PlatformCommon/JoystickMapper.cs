using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Joysticks;

namespace PlatformCommon
{
    /// <summary>
    /// Maps inputs (by ID) onto an axis or button of the PC's game controllers, learns a mapping
    /// by listening for the control the user moves, keeps the map in Platforms/&lt;name&gt;/JoyMap.xml,
    /// and feeds a virtual joystick.
    /// </summary>
    public class JoystickMapper
    {
        const int AxisMax = 65535;

        /// <summary>An axis must move this far from where it was when listening began.</summary>
        const int ListenTravel = AxisMax / 4;

        readonly List<int> inputs;
        JoystickDevice[] devices = new JoystickDevice[0];
        Dictionary<Guid, JoystickDevice> listenStart;

        public JoystickMap Map { get; private set; }

        public JoystickMapper(List<int> inputs, IntPtr windowHandle)
        {
            this.inputs = inputs;
            Map = new JoystickMap { Inputs = inputs.Select(id => new JoystickInput { ID = id }).ToList() };
            RefreshDevices();
        }

        public void RefreshDevices()
        {
            devices = JoystickHost.Enumerate();
        }

        public void SetVirtual(int vendorId, int productId)
        {
            JoystickHost.AcquireVirtual(vendorId, productId);
        }

        public void SetVirtualAxisState(int vendorId, int productId, int axis, int value)
        {
            JoystickHost.AcquireVirtual(vendorId, productId).Axes[axis] = value;
        }

        public void SetVirtualButtonState(int vendorId, int productId, int button, int state)
        {
            JoystickHost.AcquireVirtual(vendorId, productId).Buttons[button] = state != 0;
        }

        /// <summary>
        /// The mapped control's value, 0..1 (an inverted axis runs 1..0); 0 when unmapped or its
        /// controller is not attached.
        /// </summary>
        public double GetMapValue(int inputId)
        {
            JoystickInput input = Map.Inputs.FirstOrDefault(i => i.ID == inputId);
            JoystickDevice device = input == null ? null : devices.FirstOrDefault(d => d.Guid == input.Guid);
            if (device == null)
                return 0;
            if (input.Axis >= 0)
            {
                double value = device.Axes[input.Axis] / (double)AxisMax;
                return input.Invert ? 1 - value : value;
            }
            if (input.Button >= 0)
                return device.Buttons[input.Button] ? 1 : 0;
            return 0;
        }

        /// <summary>
        /// Notes where every control stands now; ListenMapping looks for a change from here.
        /// </summary>
        public void BeginListenMapping()
        {
            RefreshDevices();
            listenStart = devices.ToDictionary(d => d.Guid, d => new JoystickDevice { Guid = d.Guid, Axes = (int[])d.Axes.Clone(), Buttons = (bool[])d.Buttons.Clone() });
        }

        /// <summary>
        /// Maps the input to the first button pressed or axis moved since BeginListenMapping; an
        /// axis moved downward is inverted. True once mapped.
        /// </summary>
        public bool ListenMapping(JoystickMap map, int inputId)
        {
            JoystickInput input = map.Inputs.FirstOrDefault(i => i.ID == inputId);
            if (input == null || listenStart == null)
                return false;
            foreach (JoystickDevice device in devices)
            {
                JoystickDevice start;
                if (!listenStart.TryGetValue(device.Guid, out start))
                    continue;
                for (int b = 0; b < device.Buttons.Length; b++)
                    if (device.Buttons[b] && !start.Buttons[b])
                    {
                        ClearMapping(map, inputId);
                        input.Guid = device.Guid;
                        input.Button = b;
                        return true;
                    }
                for (int a = 0; a < device.Axes.Length; a++)
                    if (Math.Abs(device.Axes[a] - start.Axes[a]) > ListenTravel)
                    {
                        ClearMapping(map, inputId);
                        input.Guid = device.Guid;
                        input.Axis = a;
                        input.Invert = device.Axes[a] < start.Axes[a];
                        return true;
                    }
            }
            return false;
        }

        public void ClearMapping(JoystickMap map, int inputId)
        {
            foreach (JoystickInput input in map.Inputs.Where(i => i.ID == inputId))
            {
                input.Axis = -1;
                input.Button = -1;
                input.Invert = false;
                input.Guid = Guid.Empty;
            }
        }

        public void SetMapping(JoystickMap map)
        {
            Map = new JoystickMap(map);
        }

        static string FilePath(string name)
        {
            return Path.Combine(SettingsManager.GetFolderPath(Path.Combine("Platforms", name)), "JoyMap.xml");
        }

        public void SaveToFile(string name)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath(name)));
            using (var stream = File.Create(FilePath(name)))
                new XmlSerializer(typeof(JoystickMap)).Serialize(stream, Map);
        }

        /// <summary>
        /// Takes the saved mapping of each of this mapper's inputs; a missing file keeps the map.
        /// </summary>
        public void LoadFromFile(string name)
        {
            if (!File.Exists(FilePath(name)))
                return;
            JoystickMap saved;
            using (var stream = File.OpenRead(FilePath(name)))
                saved = (JoystickMap)new XmlSerializer(typeof(JoystickMap)).Deserialize(stream);
            Map = new JoystickMap { Inputs = inputs.Select(id => saved.Inputs.FirstOrDefault(i => i.ID == id) ?? new JoystickInput { ID = id }).ToList() };
        }
    }
}
