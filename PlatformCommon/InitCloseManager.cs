/*
 * Runs an init or close handshake between host and platform. Init and Close clear their completion
 * flag and raise the request event. The platform later calls OnInitComplete or OnCloseComplete,
 * which set State to Complete, set the flag and raise the completion event. Only init carries a
 * result.
 */
namespace PlatformCommon
{
    public delegate void InitCloseEventHandler();

    /// <summary>
    /// Both names of a value are the same value (the platforms use either).
    /// </summary>
    public enum InitCloseState
    {
        None,
        WaitForInit,
        INIT = WaitForInit,
        WaitForClose,
        CLOSE = WaitForClose,
        Complete
    }

    public enum InitCloseResult
    {
        None,
        OK,
        SUCCESS = OK,
        Failure,
        FAILED = Failure
    }

    /// <summary>
    /// The host raises InitRequest/CloseRequest; the platform steps its Sequence from Poll and
    /// reports the end with OnInitComplete/OnCloseComplete.
    /// </summary>
    public class InitCloseManager
    {
        public event InitCloseEventHandler InitRequest;
        public event InitCloseEventHandler CloseRequest;
        public event InitCloseEventHandler InitComplete;
        public event InitCloseEventHandler CloseComplete;

        public InitCloseState State { get; set; }
        public Sequence Sequence { get; } = new Sequence();
        public InitCloseResult InitResult { get; private set; }
        public bool IsInitComplete { get; private set; }
        public bool IsCloseComplete { get; private set; }

        /// <summary>
        /// The flag is cleared before the event: a handler that finishes at once calls
        /// OnInitComplete, which sets it true, and the reverse order would leave it false.
        /// </summary>
        public void Init()
        {
            IsInitComplete = false;
            InitRequest?.Invoke();
        }

        public void Close()
        {
            IsCloseComplete = false;
            CloseRequest?.Invoke();
        }

        /// <summary>
        /// Result and flag are set before InitComplete fires, so its handlers can read them. State
        /// becomes Complete even on Failure.
        /// </summary>
        public void OnInitComplete(InitCloseResult result)
        {
            InitResult = result;
            State = InitCloseState.Complete;
            IsInitComplete = true;
            InitComplete?.Invoke();
        }

        public void OnCloseComplete()
        {
            State = InitCloseState.Complete;
            IsCloseComplete = true;
            CloseComplete?.Invoke();
        }
    }
}
