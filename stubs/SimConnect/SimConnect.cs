// Stand-in for Microsoft.FlightSimulator.SimConnect, the managed client library of Microsoft Flight
// Simulator, which needs the simulator and Windows. It plays the simulator's part of the
// connection: it keeps the data definitions, requests and system events the client registers and,
// on ReceiveMessage, answers them from text datagrams fed to 127.0.0.1 at the port in the
// environment variable SIMCONNECT_STANDIN_PORT (default 50500). It has no values of its own:
//   "1.5 -2 0.25 ..."  the values of a data definition, in definition order; delivered to every
//                      data request (the first datagram also opens the connection)
//   "Sim 1", "Pause 0" a system event by the name the client subscribed it with, with its dwData
//   "Quit"             the simulator quits
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Microsoft.FlightSimulator.SimConnect
{
    public enum SIMCONNECT_DATATYPE { INVALID, INT32, INT64, FLOAT32, FLOAT64 }

    public enum SIMCONNECT_PERIOD { NEVER, ONCE, VISUAL_FRAME, SIM_FRAME, SECOND }

    public enum SIMCONNECT_DATA_REQUEST_FLAG { DEFAULT = 0 }

    public enum SIMCONNECT_SIMOBJECT_TYPE { USER = 0 }

    public enum SIMCONNECT_EXCEPTION { NONE, ERROR, SIZE_MISMATCH, UNRECOGNIZED_ID }

    public class SIMCONNECT_RECV { }

    public class SIMCONNECT_RECV_OPEN : SIMCONNECT_RECV { }

    public class SIMCONNECT_RECV_EXCEPTION : SIMCONNECT_RECV
    {
        public uint dwException;
    }

    public class SIMCONNECT_RECV_EVENT : SIMCONNECT_RECV
    {
        public uint uEventID;
        public uint dwData;
    }

    public class SIMCONNECT_RECV_SYSTEM_STATE : SIMCONNECT_RECV
    {
        public uint dwRequestID;
    }

    public class SIMCONNECT_RECV_SIMOBJECT_DATA : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public uint dwObjectID;
        public object[] dwData;
    }

    public class SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE : SIMCONNECT_RECV_SIMOBJECT_DATA { }

    public class SimConnect : IDisposable
    {
        public const uint SIMCONNECT_UNUSED = uint.MaxValue;
        public const uint SIMCONNECT_OBJECT_ID_USER = 0;

        public delegate void RecvOpenEventHandler(SimConnect sender, SIMCONNECT_RECV_OPEN data);
        public delegate void RecvQuitEventHandler(SimConnect sender, SIMCONNECT_RECV data);
        public delegate void RecvExceptionEventHandler(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data);
        public delegate void RecvSimobjectDataEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data);
        public delegate void RecvSimobjectDataBytypeEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data);
        public delegate void RecvEventEventHandler(SimConnect sender, SIMCONNECT_RECV_EVENT data);

        public event RecvOpenEventHandler OnRecvOpen;
        public event RecvQuitEventHandler OnRecvQuit;
        public event RecvExceptionEventHandler OnRecvException;
        public event RecvSimobjectDataEventHandler OnRecvSimobjectData;
        public event RecvSimobjectDataBytypeEventHandler OnRecvSimobjectDataBytype;
        public event RecvEventEventHandler OnRecvEvent;

        class Request
        {
            public uint RequestID;
            public uint DefineID;
            public uint ObjectID;
            public SIMCONNECT_PERIOD Period;
            public bool ByType;
        }

        readonly Dictionary<uint, int> definitions = new Dictionary<uint, int>();
        readonly Dictionary<uint, Type> structs = new Dictionary<uint, Type>();
        readonly List<Request> requests = new List<Request>();
        readonly Dictionary<string, uint> systemEvents = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
        readonly object sync = new object();
        // One simulator: its feed serves the newest connection; an older one reads as closed.
        static UdpClient feed;
        static SimConnect current;
        bool open;

        /// <summary>
        /// Unlike the real client, which throws a COMException when no simulator answers, this
        /// constructor succeeds once the port is bound. The open message comes only with the first
        /// datagram.
        /// </summary>
        public SimConnect(string szName, IntPtr hWnd, uint UserEventWin32, WaitHandle hEventHandle, uint ConfigIndex)
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("SIMCONNECT_STANDIN_PORT"), out port))
                port = 50500;
            try
            {
                if (feed == null)
                    feed = new UdpClient(new IPEndPoint(IPAddress.Loopback, port)) { Client = { ReceiveTimeout = 100 } };
            }
            catch (SocketException e)
            {
                throw new COMException("SimConnect: " + e.Message, e.ErrorCode);
            }
            current = this;
        }

        static uint Id(Enum id)
        {
            return Convert.ToUInt32(id);
        }

        /// <summary>
        /// Keeps only a count of datums per definition. The name, units, type, epsilon and DatumID
        /// are ignored, so an unknown datum name raises no exception here, where the simulator
        /// reports one.
        /// </summary>
        public void AddToDataDefinition(Enum DefineID, string DatumName, string UnitsName, SIMCONNECT_DATATYPE DatumType, float fEpsilon, uint DatumID)
        {
            // Every datum the module defines is a FLOAT64, 8 bytes in the struct.
            lock (sync)
                definitions[Id(DefineID)] = (definitions.TryGetValue(Id(DefineID), out int count) ? count : 0) + 1;
        }

        public void RegisterDataDefineStruct<T>(Enum dwID)
        {
            lock (sync)
                structs[Id(dwID)] = typeof(T);
        }

        public void ClearDataDefinition(Enum DefineID)
        {
            lock (sync)
                definitions.Remove(Id(DefineID));
        }

        public void RequestDataOnSimObject(Enum RequestID, Enum DefineID, uint ObjectID, SIMCONNECT_PERIOD Period, SIMCONNECT_DATA_REQUEST_FLAG Flags, uint origin, uint interval, uint limit)
        {
            lock (sync)
            {
                requests.RemoveAll(r => r.RequestID == Id(RequestID));
                // Flags, origin, interval and limit are ignored. Every period but NEVER is served
                // once per incoming datagram, not at the simulator's frame or second rate, and a
                // ONCE request is dropped after one delivery.
                if (Period != SIMCONNECT_PERIOD.NEVER)
                    requests.Add(new Request { RequestID = Id(RequestID), DefineID = Id(DefineID), ObjectID = ObjectID, Period = Period });
            }
        }

        /// <summary>
        /// The radius and object type are ignored. One answer, for the user object, comes with the
        /// next datagram, where the real call reports each matching object within the radius.
        /// </summary>
        public void RequestDataOnSimObjectType(Enum RequestID, Enum DefineID, uint dwRadiusMeters, SIMCONNECT_SIMOBJECT_TYPE type)
        {
            lock (sync)
                requests.Add(new Request { RequestID = Id(RequestID), DefineID = Id(DefineID), ObjectID = SIMCONNECT_OBJECT_ID_USER, Period = SIMCONNECT_PERIOD.ONCE, ByType = true });
        }

        public void SubscribeToSystemEvent(Enum EventID, string SystemEventName)
        {
            lock (sync)
                systemEvents[SystemEventName] = Id(EventID);
        }

        /// <summary>
        /// Waits up to 100 ms for one datagram from the feed and dispatches what it carries to the
        /// handlers, on the calling thread.
        /// </summary>
        public void ReceiveMessage()
        {
            UdpClient client = feed;
            if (client == null || current != this)
                throw new COMException("SimConnect: the connection is closed");
            string text;
            try
            {
                IPEndPoint from = null;
                text = Encoding.ASCII.GetString(client.Receive(ref from)).Trim();
            }
            catch (SocketException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                throw new COMException("SimConnect: the connection is closed");
            }
            if (!open)
            {
                open = true;
                OnRecvOpen?.Invoke(this, new SIMCONNECT_RECV_OPEN());
            }
            string[] words = text.Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            if (words[0].Equals("Quit", StringComparison.OrdinalIgnoreCase))
            {
                open = false;
                OnRecvQuit?.Invoke(this, new SIMCONNECT_RECV());
                return;
            }
            uint eventId;
            bool isEvent;
            lock (sync)
                isEvent = systemEvents.TryGetValue(words[0], out eventId);
            if (isEvent)
            {
                uint data = 0;
                if (words.Length > 1)
                    uint.TryParse(words[1], out data);
                OnRecvEvent?.Invoke(this, new SIMCONNECT_RECV_EVENT { uEventID = eventId, dwData = data });
                return;
            }
            double[] values;
            try
            {
                values = words.Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray();
            }
            catch (FormatException)
            {
                OnRecvException?.Invoke(this, new SIMCONNECT_RECV_EXCEPTION { dwException = (uint)SIMCONNECT_EXCEPTION.ERROR });
                return;
            }
            DeliverData(values);
        }

        void DeliverData(double[] values)
        {
            List<Request> due;
            lock (sync)
            {
                due = requests.ToList();
                requests.RemoveAll(r => r.Period == SIMCONNECT_PERIOD.ONCE);
            }
            foreach (Request request in due)
            {
                object data;
                lock (sync)
                    data = definitions.ContainsKey(request.DefineID) ? Marshal(request.DefineID, values) : null;
                if (data == null)
                {
                    OnRecvException?.Invoke(this, new SIMCONNECT_RECV_EXCEPTION { dwException = (uint)SIMCONNECT_EXCEPTION.UNRECOGNIZED_ID });
                    continue;
                }
                if (request.ByType)
                    OnRecvSimobjectDataBytype?.Invoke(this, new SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE { dwRequestID = request.RequestID, dwObjectID = request.ObjectID, dwData = new[] { data } });
                else
                    OnRecvSimobjectData?.Invoke(this, new SIMCONNECT_RECV_SIMOBJECT_DATA { dwRequestID = request.RequestID, dwObjectID = request.ObjectID, dwData = new[] { data } });
            }
        }

        /// <summary>
        /// Lays the values out as doubles in definition order (missing ones are 0) and reads them
        /// back as the registered struct; a definition registered as double gets the first value.
        /// </summary>
        object Marshal(uint defineId, double[] values)
        {
            Type type;
            if (!structs.TryGetValue(defineId, out type) || type == typeof(double))
                return values.Length > 0 ? values[0] : 0.0;
            byte[] bytes = new byte[Math.Max(System.Runtime.InteropServices.Marshal.SizeOf(type), definitions[defineId] * 8)];
            Buffer.BlockCopy(values, 0, bytes, 0, Math.Min(values.Length, definitions[defineId]) * 8);
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return System.Runtime.InteropServices.Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
            }
            finally
            {
                handle.Free();
            }
        }

        public void Dispose()
        {
            if (current != this)
                return;
            current = null;
            feed.Close();
            feed = null;
        }
    }
}
