/*
 * Connects to a running flight simulator through the SimConnect managed API and collects data from
 * it. Sim opens the session, registers one fixed multi-field vehicle definition and any number of
 * single-value simvar definitions, and runs a background thread that pumps ReceiveMessage so the
 * OnRecv handlers run. Vehicle frames overwrite the public vehInfo struct, while single simvars
 * land in their SimvarRequest entries. Callers must Connect before AddVehInfoRequest or Start,
 * then call OnTick periodically. OnTick, the data handler and Disconnect share each entry's
 * bPending and bStillPending flags to pace requests.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.FlightSimulator.SimConnect;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace MSFS2020
{
    /// <summary>
    /// Mirrors the shape of the System.ComponentModel handler so ObservableObject can expose a
    /// PropertyChanged event of its own type.
    /// </summary>
    public delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);

    /// <summary>
    /// Base class for change notification: SetProperty writes a backing field and raises
    /// PropertyChanged only when the value really differs.
    /// </summary>
    public class ObservableObject
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string _sPropertyName = null)
        {
            PropertyChangedEventHandler onPropertyChanged = this.PropertyChanged;
            if (onPropertyChanged != null)
            {
                // No event is raised for a null or empty name, so callers outside a property
                // setter must pass a name explicitly.
                if (!String.IsNullOrEmpty(_sPropertyName))
                    onPropertyChanged(this, new PropertyChangedEventArgs(_sPropertyName));
            }
        }

        protected bool SetProperty<T>(ref T _tField, T _tValue, [System.Runtime.CompilerServices.CallerMemberName] string _sPropertyName = null)
        {
            T tTempPreviousValue;
            return this.SetProperty<T>(ref _tField, _tValue, out tTempPreviousValue, _sPropertyName);
        }

        protected bool SetProperty<T>(ref T _tField, T _tValue, out T _tPreviousValue, [System.Runtime.CompilerServices.CallerMemberName] string _sPropertyName = null)
        {
            // object.Equals handles null on either side, so setting null over null counts as
            // unchanged and returns false without notifying.
            if (!object.Equals(_tField, _tValue))
            {
                // The old value is captured before assignment so callers can react to the
                // transition, e.g. a field holding 3 set to 5 yields previous 3 and returns true.
                _tPreviousValue = _tField;
                _tField = _tValue;
                this.OnPropertyChanged(_sPropertyName);
                return true;
            }
            else
            {
                // On no change the out value is default(T) rather than the current value, so
                // callers should rely on the return flag, not the out parameter.
                _tPreviousValue = default(T);
                return false;
            }
        }
    }

    /// <summary>
    /// One registered single-value simvar: its name and unit, the definition and request ids
    /// SimConnect knows it by, the last value received, and two pacing flags used by Sim.OnTick.
    /// </summary>
    public class SimvarRequest : ObservableObject
    {
        public string sName { get; set; }
        /// <summary>
        /// Sim.AddRequest assigns the definition and request ids together from counters starting at
        /// 2, so they hold numbers outside the named enum members.
        /// </summary>
        public DEFINITION eDef;
        public REQUEST eRequest;
        private double m_dValue = 0;
        private bool m_bStillPending = false;

        /// <summary>
        /// False means the last answer has arrived or the ids were reset, so OnTick may send a new
        /// request; true means a request is outstanding or the definition was never registered with
        /// SimConnect.
        /// </summary>
        public bool bPending = true;

        public double dValue
        {
            get { return m_dValue; }
            set {
                    m_dValue = value;
            }
        }
        public string sUnits { get; set; }
        /// <summary>
        /// OnTick sets this when a tick passes while a request is still outstanding, and the answer
        /// clears it, so it marks variables that did not refresh within one tick.
        /// </summary>
        public bool bStillPending
        {
            get { return m_bStillPending; }
            set
            {
                m_bStillPending = value;
            }
        }
    }

    /// <summary>
    /// Ids 0 and 1 are reserved, VehInfo names the fixed multi-field definition, and ids from 2 up
    /// are handed out at run time to single simvars.
    /// </summary>
    public enum DEFINITION
    {
        Dummy = 0,
        //pitch, roll, heading, lat, long, alt, Gs, velocity, spin
        VehInfo = 1,
    };

    public enum REQUEST
    {
        Dummy = 0,
        VehInfo = 1,
    };
    /// <summary>
    /// Sequential layout with Pack = 1 lets the SimConnect marshaller fill the fields straight from
    /// the received block. The twenty doubles must match, in order and count, the
    /// AddToDataDefinition calls in AddVehInfoRequest, or values land in the wrong fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MSFSVehInfo
    {
        public double Pitch;
        public double Roll;
        public double Yaw;
        public double Lat;
        public double Long;
        public double Altitude;
        public double AccelX;
        public double AccelY;
        public double AccelZ;
        public double VelX;
        public double VelY;
        public double VelZ;
        public double SpinX;
        public double SpinY;
        public double SpinZ;
        public double VerticalSpeed;
        public double GroundSpeed;
        public double Time;
        public double ZuluTime;
        public double UserInput;
    }

    public enum EVENT
    {
        Pause = 0,
        Sim = 1,
        SimStart = 2,
        SimStop = 3,

    }

    /// <summary>
    /// Owns one SimConnect session, its receive thread and all requested data; the status flags are
    /// written by SimConnect callbacks, the receive loop and Disconnect.
    /// </summary>
    public class Sim
    {
        private IntPtr m_hWnd = new IntPtr(0);

        //MS com object, used to call sim methods, get / set simvars
        private SimConnect m_oSimConnect;

        /// <summary>
        /// Latest vehicle frame, replaced whole by SimConnect_OnRecvSimobjectData on the receive
        /// thread each time a frame arrives.
        /// </summary>
        public MSFSVehInfo vehInfo;

        public double Vertical;

        //is simconnect currently connected ot the sim?
        private bool m_bConnected;

        //is the simulator currently running the flight?
        private bool m_bSimRunning;

        //is the simulator currently paused?
        private bool m_bSimPaused;

        //is the simulator currently started?
        private bool m_bSimStarted;

        //is the simulator FSX or not
        private bool m_bFSXcompatible;

        //id used to define definition (after VehInfo's)
        private uint m_iCurrentDefinition = (uint)DEFINITION.VehInfo + 1;
        //id used to request requests
        private uint m_iCurrentRequest = (uint)REQUEST.VehInfo + 1;

        /// <summary>
        /// Passed to the SimConnect constructor as the user window message for notifications.
        /// </summary>
        public const int WM_USER_SIMCONNECT = 0x0402; //1026

        //true if the object id is defined as an version and should be checked when receiving requests(multiplayer)
        private bool m_bObjectIDSelectionEnabled = false;

        //object id to check when receiving requests (multiplayer)
        private uint m_iObjectIdRequest = 0;

        //used to trigger simconnect call dispatch to avoid reentrance
        private bool m_bOddTick = false;


        //thread used receiving but also requesting for simvar
        private Thread m_tReceiveThread;

        //thread is receiving?
        private bool m_bReceiving = false;

        //contains all simvars we have registered
        public ObservableCollection<SimvarRequest> lSimvarRequests { get; private set; }

        public bool bConnected
        {
            get { return m_bConnected; }
            private set { m_bConnected = value; }
        }
        public bool bSimRunning
        {
            get { return m_bSimRunning; }
            private set { m_bSimRunning = value; }
        }
        public bool bSimPaused
        {
            get { return m_bSimPaused; }
            private set { m_bSimPaused = value; }
        }
        public bool bSimStarted
        {
            get { return m_bSimStarted; }
            private set { m_bSimStarted = value; }
        }
        public bool bFSXcompatible
        {
            get { return m_bFSXcompatible; }
            set { m_bFSXcompatible = value; }
        }
        public bool bObjectIDSelectionEnabled
        {
            get { return m_bObjectIDSelectionEnabled; }
            set { m_bObjectIDSelectionEnabled = value; }
        }
        /// <summary>
        /// Changing the watched object id resets every request to not pending, so the next OnTick
        /// asks again for all simvars and values from the old object get replaced.
        /// </summary>
        public uint iObjectIdRequest
        {
            get { return m_iObjectIdRequest; }
            set {
                    m_iObjectIdRequest = value;
                    //if we change the id object we have to request again the simvars
                    ClearResquestsPendingState();
            }
        }
        public bool bOddTick
        {
            get { return m_bOddTick; }
            set { m_bOddTick = value; }
        }

        /// <summary>
        /// Marks every simvar as ready, so the next OnTick sends a request for each one.
        /// </summary>
        private void ClearResquestsPendingState()
        {
            foreach (SimvarRequest oSimVar in this.lSimvarRequests)
            {
                oSimVar.bPending = false;
                oSimVar.bStillPending = false;
            }
        }

        public Sim()
        {
            this.lSimvarRequests = new ObservableCollection<SimvarRequest>();
        }

        //add a simvar and its unit in the request list, this method will generate an id for definition + requestdata
        public void AddRequest(string _sSimvarRequest, string _sUnitRequest)
        {
            // Each new simvar takes the current counter values as its ids, e.g. the first call
            // gets definition 2 and request 2, the second gets 3 and 3.
            SimvarRequest oSimvarRequest = new SimvarRequest()
            {
                eDef = (DEFINITION)this.m_iCurrentDefinition,
                eRequest = (REQUEST)this.m_iCurrentRequest,
                sName = _sSimvarRequest,
                sUnits = _sUnitRequest
            };

            // If no session exists yet, registration fails and the entry stays pending, so OnTick
            // will not request it until something clears its pending state.
            oSimvarRequest.bPending = !RegisterToSimConnect(oSimvarRequest);
            oSimvarRequest.bStillPending = oSimvarRequest.bPending;
            this.lSimvarRequests.Add(oSimvarRequest);

            this.m_iCurrentDefinition++;
            this.m_iCurrentRequest++;
        }

        /// <summary>
        /// Registers the fixed vehicle definition, asks for it every simulation frame for the user
        /// aircraft, and subscribes to four system events; m_oSimConnect must already exist, so
        /// Connect has to run first.
        /// </summary>
        public void AddVehInfoRequest()
        {
            //pitch
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "PLANE PITCH DEGREES",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //roll
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "PLANE BANK DEGREES",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //yaw
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "PLANE HEADING DEGREES TRUE",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //lat
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "PLANE LATITUDE",
            string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //lon
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "PLANE LONGITUDE",
            string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //elevation
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "PLANE ALTITUDE",
            string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //AccelX
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "ACCELERATION BODY X",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //AccelY
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "ACCELERATION BODY Y",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //AccelZ
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "ACCELERATION BODY Z",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //VelX
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "VELOCITY WORLD X",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //VelY
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "VELOCITY WORLD Y",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //VelZ
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "VELOCITY WORLD Z",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //SpinX
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "ROTATION VELOCITY BODY X",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //SpinY
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "ROTATION VELOCITY BODY Y",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //SpinZ
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "ROTATION VELOCITY BODY Z",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            // VerticalSpeed
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "VERTICAL SPEED",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //GroundSpeed
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "SURFACE RELATIVE GROUND SPEED",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //LocalTime
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "LOCAL TIME",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //ZuluTime
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "ZULU TIME",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            //UserInput
            this.m_oSimConnect.AddToDataDefinition(DEFINITION.VehInfo, "USER INPUT ENABLED",
                string.Empty, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

            // add this definition object
            this.m_oSimConnect.RegisterDataDefineStruct<MSFSVehInfo>(DEFINITION.VehInfo);

            // request the vehicle info data for the user object on every sim frame
            this.m_oSimConnect.RequestDataOnSimObject(REQUEST.VehInfo, DEFINITION.VehInfo, SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);


            // The event ids match the EVENT enum, which lets SimConnect_OnRecvEvent map each
            // notification back to the pause, running and start/stop flags.
            this.m_oSimConnect.SubscribeToSystemEvent(EVENT.Pause, "Pause");
            this.m_oSimConnect.SubscribeToSystemEvent(EVENT.Sim, "Sim");
            this.m_oSimConnect.SubscribeToSystemEvent(EVENT.SimStart, "SimStart");
            this.m_oSimConnect.SubscribeToSystemEvent(EVENT.SimStop, "SimStop");
        }

        public void ClearVehInfoRequest()
        {
            this.m_oSimConnect.ClearDataDefinition(DEFINITION.VehInfo);
        }

        /// <summary>
        /// Returns true once the simvar is added as a single FLOAT64 field under its own definition
        /// id, or false when there is no session.
        /// </summary>
        private bool RegisterToSimConnect(SimvarRequest _oSimvarRequest)
        {
            if (this.m_oSimConnect != null)
            {
                /// Define a data structure containing all the data you want to get from the simulator
                this.m_oSimConnect.AddToDataDefinition(_oSimvarRequest.eDef, _oSimvarRequest.sName, _oSimvarRequest.sUnits, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                
                /// IMPORTANT: Register it with the simconnect managed wrapper marshaller
                /// If you skip this step, you will only receive a uint in the .dwData field.
                this.m_oSimConnect.RegisterDataDefineStruct<double>(_oSimvarRequest.eDef);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Opens the session with the given window handle and config index 1 when FSX-compatible,
        /// else 0. Telemetry passes a zero handle, so notifications must be pulled by the receive
        /// thread. The handlers run only inside ReceiveMessage calls, so bConnected stays false
        /// until Start has pumped the open message.
        /// </summary>
        public void Connect(IntPtr m_hWnd)
        {   
            this.m_oSimConnect = new SimConnect("Simconnect", m_hWnd, WM_USER_SIMCONNECT, null, (uint)(this.bFSXcompatible ? 1 : 0));

            /// Listen to connect and quit msgs
            this.m_oSimConnect.OnRecvOpen += new SimConnect.RecvOpenEventHandler(SimConnect_OnRecvOpen);
            this.m_oSimConnect.OnRecvQuit += new SimConnect.RecvQuitEventHandler(SimConnect_OnRecvQuit);

            /// Listen to exceptions
            this.m_oSimConnect.OnRecvException += new SimConnect.RecvExceptionEventHandler(SimConnect_OnRecvException);

            /// Listen to data
            this.m_oSimConnect.OnRecvSimobjectData += new SimConnect.RecvSimobjectDataEventHandler(SimConnect_OnRecvSimobjectData);            
            this.m_oSimConnect.OnRecvSimobjectDataBytype += new SimConnect.RecvSimobjectDataBytypeEventHandler(SimConnect_OnRecvSimobjectDataBytype);

            /// Listen event
            this.m_oSimConnect.OnRecvEvent += new SimConnect.RecvEventEventHandler(SimConnect_OnRecvEvent);
        }

        private void SimConnect_OnRecvSystemState(SimConnect sender, SIMCONNECT_RECV_SYSTEM_STATE data)
        {
            uint iRequest = data.dwRequestID;
        }

        /// <summary>
        /// Any running receive thread is stopped and joined first, so at most one thread pumps
        /// messages at a time.
        /// </summary>
        public void Start()
        {
            if (this.m_bReceiving)
                this.Stop();

            this.m_bReceiving = true;
            this.m_tReceiveThread = new Thread(Receive_Thread);
            this.m_tReceiveThread.Start();
        }
        /// <summary>
        /// Blocks until the receive loop sees the cleared flag and exits; the thread reference is
        /// kept, so a second Stop just joins a finished thread.
        /// </summary>
        public void Stop()
        {
            this.m_bReceiving = false;
            if(this.m_tReceiveThread != null)
                this.m_tReceiveThread.Join();           
        }
        public void Disconnect()
        {
            // Stopping first keeps the receive thread from calling ReceiveMessage on a session
            // that is being disposed.
            this.Stop();
            if (this.m_oSimConnect != null)
            {
                /// Dispose serves the same purpose as SimConnect_Close()
                this.m_oSimConnect.Dispose();
                this.m_oSimConnect = null;
            }
            this.bConnected = false;

            //reset request
            foreach (SimvarRequest oSimVar in this.lSimvarRequests)
            {
                // Every simvar is marked pending, so OnTick sends nothing for them while no
                // session exists.
                oSimVar.bPending = true;
                oSimVar.bStillPending = true;
            }
        }

        private void SimConnect_OnRecvOpen(SimConnect sender, SIMCONNECT_RECV_OPEN data)
        {
            Console.WriteLine("SimConnect_OnRecvOpen");
            // The only place bConnected becomes true; Telemetry.PollData reads it to decide
            // whether vehInfo is live.
            this.bConnected = true;
        }

        /// The case where the user closes the client
        private void SimConnect_OnRecvQuit(SimConnect sender, SIMCONNECT_RECV data)
        {
            this.bConnected = false;
        }

        private void SimConnect_OnRecvException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
        {
            SIMCONNECT_EXCEPTION eException = (SIMCONNECT_EXCEPTION)data.dwException;
            Console.WriteLine("SimConnect_OnRecvException: " + eException.ToString());
        }

        private void SimConnect_OnRecvEvent(SimConnect sender, SIMCONNECT_RECV_EVENT data)
        {
            switch ((EVENT)data.uEventID)
            {
                case EVENT.Pause:
                    // Pause and Sim carry their state in dwData, where any nonzero value reads as
                    // true, e.g. 1 for paused and 0 for resumed.
                    this.bSimPaused = Convert.ToBoolean(data.dwData);
                    break;
                case EVENT.Sim:
                    this.bSimRunning = Convert.ToBoolean(data.dwData);
                    break;
                case EVENT.SimStart:
                    this.bSimStarted = true;
                    break;
                case EVENT.SimStop:
                    this.bSimStarted = false;
                    break;
            }
        }

        private void SimConnect_OnRecvSimobjectDataBytype(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data)
        {
            uint iRequest = data.dwRequestID;
            uint iObject = data.dwObjectID;
            // Every entry with a matching request id is updated; because AddRequest hands out
            // unique ids, at most one entry matches.
            foreach (SimvarRequest oSimvarRequest in this.lSimvarRequests)
            {
                if (iRequest == (uint)oSimvarRequest.eRequest)
                {
                    // With selection off, an answer from any object is accepted; with it on, only
                    // the object whose id equals iObjectIdRequest updates the value.
                    if (!this.bObjectIDSelectionEnabled || iObject == this.m_iObjectIdRequest)
                    {
                        // The cast relies on RegisterDataDefineStruct<double> in
                        // RegisterToSimConnect, which makes dwData[0] a boxed double.
                        double value = (double)data.dwData[0];
                        oSimvarRequest.dValue = value;
                        oSimvarRequest.bPending = false;
                        //yield back the flag for checking fast updated variables
                        oSimvarRequest.bStillPending = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only the vehicle request is handled here; the cast relies on
        /// RegisterDataDefineStruct&lt;MSFSVehInfo&gt; in AddVehInfoRequest.
        /// </summary>
        private void SimConnect_OnRecvSimobjectData(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            switch ((REQUEST)data.dwRequestID)
            {
                case REQUEST.VehInfo:
                    vehInfo = (MSFSVehInfo)data.dwData[0];
                    return;
            }
        }

        /// <summary>
        /// Pumps SimConnect messages so the handlers above run on this thread; a COMException marks
        /// the session disconnected and ends the loop without clearing m_bReceiving.
        /// </summary>
        public void Receive_Thread()
        {
            while (this.m_bReceiving)
            {
                try
                {
                    this.m_oSimConnect.ReceiveMessage();
                }
                catch (COMException)
                {
                    this.bConnected = false;
                    break;
                }
            }
        }
        /// <summary>
        /// Keeps at most one outstanding request per simvar: an answered entry is requested again
        /// and marked pending, while an unanswered one is flagged bStillPending. E.g. tick 1
        /// requests, tick 2 finds no answer and sets bStillPending, the answer clears both flags,
        /// and tick 3 requests again.
        /// </summary>
        public void OnTick()
        {
            this.bOddTick = !this.bOddTick;
            foreach (SimvarRequest oSimvarRequest in this.lSimvarRequests)
            {
                if (!oSimvarRequest.bPending)
                {
                    // Radius 0 with the USER object type asks only for the user's aircraft; with
                    // no session the call is skipped, but the entry is still marked pending.
                    this.m_oSimConnect?.RequestDataOnSimObjectType(oSimvarRequest.eRequest, oSimvarRequest.eDef, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
                    oSimvarRequest.bPending = true;
                    continue;
                }
                oSimvarRequest.bStillPending = true;
            }
        }
        /// <summary>
        /// Looks the simvar up by exact, case-sensitive name; Single throws when no entry, or more
        /// than one, has that name.
        /// </summary>
        public double GetValue(string sName)
        {
            return (from e in this.lSimvarRequests
                    where e.sName.Equals(sName)
                    select e).Single<SimvarRequest>().dValue;
        }
    }
}
