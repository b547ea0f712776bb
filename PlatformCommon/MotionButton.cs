using System.Diagnostics;

namespace PlatformCommon
{
    /// <summary>
    /// The platform's motion button from its input: IsPressed is true once, on the release, and
    /// IsLongPressed tells whether it was held at least LongPressMs. IsLatched mirrors the drive's
    /// latched capture of the input.
    /// </summary>
    public class MotionButton
    {
        readonly Stopwatch held = new Stopwatch();
        bool down;
        public long LongPressMs = 3000;

        public bool IsPressed { get; private set; }
        public bool IsLongPressed { get; private set; }
        public bool IsLatched { get; private set; }

        public void Set(bool input)
        {
            IsPressed = false;
            if (input && !down)
                held.Restart();
            else if (!input && down)
            {
                IsPressed = true;
                IsLongPressed = held.ElapsedMilliseconds >= LongPressMs;
            }
            down = input;
        }

        public void SetLatch(bool latched)
        {
            IsLatched = latched;
        }

        public void Reset()
        {
            down = false;
            IsPressed = false;
            IsLongPressed = false;
            IsLatched = false;
            held.Reset();
        }
    }
}
