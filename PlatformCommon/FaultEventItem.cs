/*
 * One logged change of a fault: key, time, new state, details.
 */
using System;

namespace PlatformCommon
{
    public class FaultEventItem
    {
        public DateTime Time;
        public string Key;
        public bool Active;
        public string[] ExtraData;
    }
}
