namespace PlatformCommon
{
    /// <summary>
    /// One drive of a BellarexManager, for writes that go to a single drive (BellarexManager.GetDevice).
    /// </summary>
    public class BellarexDevice
    {
        readonly BellarexManager manager;
        readonly int[] device;

        public BellarexDevice(BellarexManager manager, int index)
        {
            this.manager = manager;
            device = new[] { index };
        }

        public void WriteForceBrakeOff(bool off)
        {
            manager.WriteForceBrakeOff(off, device);
        }

        public void WriteHomingMethod(BellarexHomingMethod method)
        {
            manager.WriteHomingMethod(method, device);
        }

        /// <summary>Speed (per minute), acceleration (per second squared), current ratio, offset (counts); -1 keeps the servo's own.</summary>
        public void WriteHomeProfile(double speed, double acceleration, double current, double offset)
        {
            manager.WriteHomeProfile(device, speed, acceleration, current, offset);
        }

        public void WriteHoming()
        {
            manager.WriteHoming(device);
        }

        public void WriteHomingBegin()
        {
            manager.Begin(device);
        }
    }
}
