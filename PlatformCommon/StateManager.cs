using System;

namespace PlatformCommon
{
    /// <summary>
    /// Flags that carry a state request over to the states that follow it.
    /// </summary>
    public class StateParameters
    {
        public bool CalibrateForcePark { get; set; }
        public bool ActiveAfterCenter { get; set; }
        public bool ActiveAfterReady { get; set; }
        public bool ReadyAfterCenter { get; set; }
        public bool DisableAfterPark { get; set; }
        public bool DisableAfterReady { get; set; }
        public bool LockedWhileParking { get; set; }
        public bool ParkIncomplete { get; set; }
        public bool LogAfterDisable { get; set; }
    }

    /// <summary>
    /// The platform's state. A change restarts StateSequence (the state's steps); a change between
    /// the enabled states (the drives powered) and the others restarts MainSequence (the enable or
    /// disable steps). While locked (a critical fault) the enabled states are refused and an
    /// enabled platform drops to EStop.
    /// </summary>
    public class StateManager
    {
        readonly object sync = new object();

        public StateType CurrentState { get; private set; } = StateType.CLOSED;
        public StateType LastState { get; private set; } = StateType.CLOSED;
        public StateType LastLastState { get; private set; } = StateType.CLOSED;
        public bool Enabled { get; private set; }
        public bool IsEnabled { get { return Enabled; } }
        public bool IsLocked { get; private set; }
        public string LockReason { get; private set; } = "";
        public Sequence MainSequence { get; } = new Sequence();
        public Sequence StateSequence { get; } = new Sequence();
        public StateParameters Parameters { get; } = new StateParameters();

        public event StateEventHandler StateChanged;
        public event StateEventHandler StateEnableChanged;
        public event StateEventHandler StateLocked;
        public event StateEventHandler StateUnlocked;
        public event StateEventHandler StateRequestValid;
        public event StateEventHandler StateRequestInvalid;
        public event StateEventHandler StateChangeReset;

        public static bool IsEnabledState(StateType state)
        {
            return state >= StateType.Park;
        }

        public bool IsState(StateType state)
        {
            return CurrentState == state;
        }

        /// <summary>
        /// Requests a state. A request for the current state does nothing unless forced; an
        /// enabled state is refused while locked unless forced. keepHistory leaves LastState as it
        /// is (for the connect/close states and returns to an earlier state).
        /// </summary>
        public void SetState(StateType state, bool force = false, bool keepHistory = false)
        {
            var args = new StateEventArgs { CurrentState = CurrentState, RequestedState = state };
            bool enableChanged;
            lock (sync)
            {
                if (!force && IsLocked && IsEnabledState(state))
                {
                    StateRequestInvalid?.Invoke(args);
                    return;
                }
                if (!force && state == CurrentState)
                    return;
                if (!keepHistory)
                {
                    LastLastState = LastState;
                    LastState = CurrentState;
                }
                CurrentState = state;
                StateSequence.Restart();
                enableChanged = IsEnabledState(state) != Enabled;
                if (enableChanged || force)
                {
                    Enabled = IsEnabledState(state);
                    MainSequence.Restart();
                }
            }
            StateRequestValid?.Invoke(args);
            StateChanged?.Invoke(new StateEventArgs { CurrentState = state, RequestedState = state });
            if (enableChanged)
                StateEnableChanged?.Invoke(new StateEventArgs { CurrentState = state, RequestedState = state });
        }

        /// <summary>
        /// Locks the state for a critical fault (once per lock): an enabled platform goes to EStop.
        /// </summary>
        public void Lock(string reason)
        {
            if (IsLocked)
                return;
            IsLocked = true;
            LockReason = reason;
            StateType current = CurrentState;
            StateLocked?.Invoke(new StateEventArgs { CurrentState = current, RequestedState = StateType.EStop });
            if (Enabled)
                SetState(StateType.EStop, true);
        }

        public void Unlock()
        {
            if (!IsLocked)
                return;
            IsLocked = false;
            LockReason = "";
            StateUnlocked?.Invoke(new StateEventArgs { CurrentState = CurrentState, RequestedState = CurrentState });
        }

        /// <summary>
        /// Clears the requests that chain one state to the next, and Force Park's one-shot request.
        /// </summary>
        public void ResetAutoStates()
        {
            Parameters.CalibrateForcePark = false;
            Parameters.ActiveAfterCenter = false;
            Parameters.ActiveAfterReady = false;
            Parameters.ReadyAfterCenter = false;
            Parameters.DisableAfterPark = false;
            Parameters.DisableAfterReady = false;
        }
    }
}
