using System.Diagnostics;

namespace PlatformCommon
{
    /// <summary>
    /// A step sequencer polled by its owner: each Increment advances one step once the delay set by
    /// NextMS has run out, and Step holds that step number only on the call where it advanced (0
    /// otherwise). Retry runs the same step again; Complete ends the sequence.
    /// </summary>
    public class Sequence
    {
        readonly Stopwatch watch = Stopwatch.StartNew();
        int current;
        long delayMs;
        bool retry;
        bool running = true;
        bool restarted;

        public string Tag { get; private set; }
        public int Step { get; private set; }
        public bool IsComplete { get; private set; }
        public bool IsError { get; private set; }

        public void Start()
        {
            current = 0;
            Step = 0;
            delayMs = 0;
            retry = false;
            IsComplete = false;
            IsError = false;
            running = true;
            restarted = false;
            watch.Restart();
        }

        /// <summary>
        /// Starts again; a Complete before the next Increment belongs to the step that ran before
        /// (a state step that requests the next state and then completes its own sequence) and
        /// leaves the restarted sequence running.
        /// </summary>
        public void Restart()
        {
            Start();
            restarted = true;
        }

        public void Stop()
        {
            running = false;
            Step = 0;
        }

        public void Complete()
        {
            if (!restarted)
                IsComplete = true;
        }

        public void Error()
        {
            IsError = true;
            IsComplete = true;
        }

        public void NextMS(int ms)
        {
            delayMs = ms;
            watch.Restart();
        }

        public void Retry()
        {
            retry = true;
        }

        /// <summary>
        /// Runs the same step again after ms (a negative value keeps the current delay).
        /// </summary>
        public void Retry(int ms)
        {
            retry = true;
            if (ms >= 0)
                NextMS(ms);
        }

        public void Increment(string tag)
        {
            Tag = tag;
            Step = 0;
            restarted = false;
            if (!running || IsComplete || watch.ElapsedMilliseconds < delayMs)
                return;
            if (!retry)
                current++;
            retry = false;
            delayMs = 0;
            Step = current;
        }
    }
}
