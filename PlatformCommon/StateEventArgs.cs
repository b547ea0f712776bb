using System;

namespace PlatformCommon
{
    public delegate void StateEventHandler(StateEventArgs e);

    public class StateEventArgs : EventArgs
    {
        public StateType CurrentState { get; set; }
        public StateType RequestedState { get; set; }
    }
}
