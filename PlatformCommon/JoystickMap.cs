using System.Collections.Generic;
using System.Linq;

namespace PlatformCommon
{
    /// <summary>
    /// The mapping of every input; the copy constructor copies each input, so a copy can be edited
    /// apart from its source.
    /// </summary>
    public class JoystickMap
    {
        public List<JoystickInput> Inputs = new List<JoystickInput>();

        public JoystickMap()
        {
        }

        public JoystickMap(JoystickMap source)
        {
            Inputs = source.Inputs.Select(i => new JoystickInput(i)).ToList();
        }
    }
}
