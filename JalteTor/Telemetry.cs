/*
 * Synchronises motion with video playback: each Poll reads a player's state and position from one
 * of several sources and then fetches telemetry from the playback manager, scaled by user-set
 * levels. The sources are another process's memory for three known players, JSON datagrams on UDP
 * port 7755, and an MPC object fetched asynchronously. Every reading goes into the shared
 * jalteTorData and is pushed to Options. An optional HTTP server on port 8080 serves a control
 * page whose switch requests change the level fields or append speed commands. StartUp must run
 * before polling, and each settings change runs ShutDown followed by StartUp.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using PlatformCommon.ProcessMemory;

namespace JalteTor {
    public class Telemetry {
        /// <summary>
        /// Used only to get the process name that ProcessMemory searches for while no process is
        /// attached.
        /// </summary>
        private PlatformCommon.Interface.IModule mModule;
        private bool isInitialized;
        private PlatformCommon.TelemetryInfo info;
        /// <summary>
        /// Replaced by the manager's Info on every Poll and then scaled by the level fields. Before
        /// the first Poll it is the TelemetryInfo built in the constructor from the key.
        /// </summary>
        public PlatformCommon.TelemetryInfo Info { get { return info; } }
        /// <summary>
        /// Reads the same field as Info.
        /// </summary>
        public PlatformCommon.TelemetryInfo NewInfo { get { return info; } }

        /// <summary>
        /// Created in the constructor. Its SettingsChanged event restarts this instance, and every
        /// poller pushes its readings to it through UpdateJalteTor and UpdateLabel.
        /// </summary>
        public Options Options;

        // Watch to count time elapsed 
        Stopwatch watch;

        /// <summary>
        /// Static, so every Telemetry instance shares it. ShutDown stops the server only when this
        /// is non-null.
        /// </summary>
        private static Thread? serverThread;

        /// <summary>
        /// Created on the server thread itself, so it stays null until that thread has run.
        /// ShutDown stops it to release the blocked GetContext.
        /// </summary>
        private static HttpListener? listener;

        /// <summary>
        /// Each speed request appends one "SPD,n;" entry, so entries pile up in arrival order. For
        /// example, MED then LOW gives "SPD,8;SPD,4;".
        /// </summary>
        public string Command = "";

        public float ForeAftLevel = 1f;
        /// <summary>
        /// Multiplies Lateral and Longitudinal in Poll. Switch 1 sets it to 0.25, 0.5, 0.75 or 1.0,
        /// and it starts at 1, which leaves the axes unscaled.
        /// </summary>
        public float MotionLevel = 1f;
        /// <summary>
        /// Multiplies only Vertical in Poll. Switch 2 sets it to 0.1, 0.15, 0.5 or 1.0.
        /// </summary>
        public float LFELevel = 1f;

        /// <summary>
        /// Loop flag for the server thread. It is checked only between requests, so clearing it
        /// takes effect once GetContext returns or throws.
        /// </summary>
        private bool serverRunning = true;

        private int currentFrame;
        /// <summary>
        /// Holds the result of whichever poller wrote last. PollJalteTorPlayer replaces the whole
        /// object, while the other pollers overwrite only state and position.
        /// </summary>
        public JalteTorData jalteTorData = new JalteTorData();

        public UdpClient? udpClient;
        /// <summary>
        /// Bound to every interface in StartUp. Receive in PollJalteTorPlayer overwrites it with
        /// the sender's address.
        /// </summary>
        public IPEndPoint? endPoint;

        /// <summary>
        /// Created anew by each StartUp and null before the first one.
        /// </summary>
        private MPC? mpc;


        /// <summary>
        /// True only if StartUp bound the socket, created the MPC object, reset the manager and
        /// started the optional server thread without throwing. ShutDown clears it.
        /// </summary>
        public bool IsInitialized { get { return isInitialized; } }
        // Control of the Telemetry Playback
        public Telemetry(PlatformCommon.Interface.IModule module, string key) {
            mModule = module;
            // Create Watch
            watch = new Stopwatch();
            // Restarted in PollJalteTorPlayer whenever the received position changes, so its
            // elapsed time is how long the position has stayed the same.
            watch.Start();

            isInitialized = false;
            info = new PlatformCommon.TelemetryInfo(key);
            Options = new Options();
            // Subscribed once here. Each settings change then rebinds the UDP port and restarts
            // the server.
            Options.SettingsChanged += Options_SettingsChanged;
        }

        private void Options_SettingsChanged() {
            // ShutDown must come first. It stops the listener and joins the old thread while the
            // static serverThread and listener still point at them, and StartUp's server start
            // replaces both references.
            ShutDown();
            StartUp();
        }

        public void StartUp() {
            try
            {
                // Closes a client left by an earlier StartUp so the port is free before it is
                // bound again.
                if (udpClient != null)
                    udpClient.Close();
                // If binding fails, for example because the port is in use, control goes to the
                // catch and isInitialized stays false.
                endPoint = new IPEndPoint(IPAddress.Any, 7755);
                udpClient = new UdpClient(endPoint);

                mpc = new MPC();

                PlatformCommon.TelemetryPlaybackManager.Reset();

                // Start the HTTP server in a separate thread
                if(Options.UseWebServer)
                {
                    // ShutDown may have left this false, and without resetting it the new loop
                    // would exit at once.
                    serverRunning = true;
                    StartHttpServer();
                }

                // Makes the memory readers search for their pointer again after a restart.
                pointerFound = false;
                isInitialized = true;
            } catch (Exception e) {
                // Any failure above only clears the flag; the exception is not reported.
                isInitialized = false;
            }
        }

        private void StartHttpServer()
        {
            // The listener is created, started and served one request at a time entirely on this
            // thread.
            serverThread = new Thread(() =>
            {
                try
                {
                    listener = new HttpListener();
                    listener.Prefixes.Add("http://*:8080/");
                    // The * prefix listens on every host name, which on Windows normally needs
                    // administrator rights or a URL reservation. If Start throws, the thread
                    // simply returns, leaving no server and no message.
                    listener.Start();
                    Console.WriteLine("HTTP Server running..."); 
                } catch (Exception)
                {
                    return;
                }

                while (serverRunning) // Exit when flag is false
                {
                    // Errors from one request go to the empty catch below, including the throw
                    // GetContext makes when ShutDown stops the listener, and the loop then rereads
                    // serverRunning.
                    try
                    {
                        var context = listener.GetContext();
                        var request = context.Request;
                        var response = context.Response;

                        // Resolve switch based on pressed button.
                        if (request.Url.AbsolutePath == "/send-udp" && request.QueryString["switch"] != null && request.QueryString["level"] != null)
                        {
                            // QueryString values come URL-decoded. Any text passes through, and
                            // only values that ApplySwitchLevel knows have an effect.
                            string sw = request.QueryString["switch"];
                            string lv = request.QueryString["level"];
                            // For example, switch=2&level=MED gives "Switch-2:MED".
                            string msg = "Switch-" + sw + ":" + lv;

                            // ApplySwitchLevel reads only the message. The level change happens in
                            // this process on the server thread, and no datagram is sent.
                            ApplySwitchLevel("", 12345, msg);

                            // Echoes the message as plain text, which the page only logs to its
                            // console.
                            byte[] switchConfirmation = Encoding.UTF8.GetBytes("Sent: " + msg);
                            response.OutputStream.Write(switchConfirmation, 0, switchConfirmation.Length);
                        }
                        else
                        {
                            // Every other path, the root included, gets this page. Its level
                            // buttons call /send-udp on this server, while its playback and audio
                            // buttons post to port 13579 on the same host.
                            string webpage = @"<!DOCTYPE html>
<html lang=""en"">
<head>
    <title>Remote Playback Control</title>
    <meta name=""viewport"" content=""width=device-width, initial-scale=1.0, user-scalable=no"">
    <style>
        * {
            margin: 0;
            padding: 0;
            box-sizing: border-box;
        }

        body {
            font-family: Arial, sans-serif;
            width: 100vw;
            height: 100vh;
            display: flex;
            flex-direction: column;
            align-items: center;
            justify-content: center;
            background: #333; /* Dark gray background */
            color: white; /* Ensure text is readable */
            overflow: show; /* Prevent scrolling */
        } 

        .content {
            transform: scale(1.0); /* Scale everything by 200% */
            transform-origin: center center;
            text-align: center;
        }

        .switch-container {
            display: flex; 
            justify-content: center;
            background: #555555;
            border-radius: 20px;
            width: 500px; /* Adjust width for 2x scale */
            margin: 20px auto;
            padding: 10px;
        }

        .switch-option {
            flex: 1;
            padding: 15px;
            cursor: pointer;
            border-radius: 15px;
            text-align: center;
            font-size: 1.2em;
            transition: background 0.3s;
        }

        .selected {
            background: darkgray;
            color: white;
        }
    </style>
</head>
<body>
    <div class=""content"">
        <h3>Motion Level</h3>
        <div class='switch-container'>
            <div class='switch-option' id='switch1-low' onclick='setLevel(1, ""LOW"")'>LOW</div>
            <div class='switch-option' id='switch1-med' onclick='setLevel(1, ""MED"")'>MED</div>
            <div class='switch-option selected' id='switch1-high' onclick='setLevel(1, ""HIGH"")'>HIGH</div>
            <div class='switch-option' id='switch1-vhigh' onclick='setLevel(1, ""VHIGH"")'>MAX</div>
        </div>

        <h3>Vibration Level</h3> 
        <div class='switch-container'>
            <div class='switch-option' id='switch2-low' onclick='setLevel(2, ""LOW"")'>LOW</div>
            <div class='switch-option' id='switch2-med' onclick='setLevel(2, ""MED"")'>MED</div>
            <div class='switch-option selected' id='switch2-high' onclick='setLevel(2, ""HIGH"")'>HIGH</div>
            <div class='switch-option' id='switch2-vhigh' onclick='setLevel(2, ""VHIGH"")'>MAX</div>
        </div>
        <h3>Speed Level</h3>
        <div class='switch-container'>
            <div class='switch-option' id='switch3-low' onclick='setLevel(3, ""LOW"")'>100mm</div>
            <div class='switch-option' id='switch3-med' onclick='setLevel(3, ""MED"")'>200mm</div>
            <div class='switch-option selected' id='switch3-high' onclick='setLevel(3, ""HIGH"")'>250mm</div> 
            <div class='switch-option' id='switch3-vhigh' onclick='setLevel(3, ""VHIGH"")'>500mm</div> 
        </div> 

        <h3>Playback Controls</h3> 
        <div class='switch-container'>
            <div class='switch-option' onclick='sendCommand(887)'>PLAY</div>
            <div class='switch-option' onclick='sendCommand(888)'>PAUSE</div>
            <div class='switch-option' onclick='sendCommand(890)'>STOP</div>
        </div>
        <div class='switch-container'>
            <div class='switch-option' onclick='sendCommand(903)'>20 <<</div>
            <div class='switch-option' onclick='sendCommand(899)'>10 <<</div>
            <div class='switch-option' onclick='sendCommand(900)'>>> 10</div>
            <div class='switch-option' onclick='sendCommand(904)'>>> 20</div>
        </div>
        <h3>Audio Controls</h3>
        <div class='switch-container'>
            <div class='switch-option' onclick='sendCommand(909)'>MUTE</div>
            <div class='switch-option' onclick='sendCommand(908)'>VOL -</div>
            <div class='switch-option' onclick='sendCommand(907)'>VOL +</div>
        </div>

    </div>

    <script>
        function setLevel(switchId, level) {
            fetch(`/send-udp?switch=${switchId}&level=${level}`)
            .then(response => response.text())
            .then(data => console.log(data))
            .catch(error => console.error('Error:', error));

            document.querySelectorAll(`#switch${switchId}-low, #switch${switchId}-med, #switch${switchId}-high, #switch${switchId}-vhigh`).forEach(el => el.classList.remove('selected'));
            document.getElementById(`switch${switchId}-${level.toLowerCase()}`).classList.add('selected');
        }

        function sendCommand(command) {
            const targetPort = 13579; // Change this to your target port
            const targetUrl = `http://${window.location.hostname}:${targetPort}/command.html`;

            fetch(targetUrl, {
                method: 'POST',
                headers: { 'Content-Type': 'application/x-www-form-urlencoded' },
                body: `wm_command=${command}`
            })
            .then(response => response.text())
            .then(data => console.log(data))
            .catch(error => console.error('Error:', error));
        }
    </script>

</body>
</html>
";

                            byte[] bytes = Encoding.UTF8.GetBytes(webpage);
                            response.OutputStream.Write(bytes, 0, bytes.Length);
                        }
                        // Closing the response sends it; without this the browser's request would
                        // never complete.
                        response.Close();
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            });
            serverThread.IsBackground = true; // Ensures it exits when the main program ends
            serverThread.Start();
        }

        private void ApplySwitchLevel(string targetIp, int targetPort, string message)
        {
            // Splits at every ':' but reads only the first two pieces, so "Switch-1:HIGH:x" still
            // sets HIGH. An unknown switch or level matches no case and changes nothing.
            var msgs = message.Split(':');
            switch (msgs[0])
            {
                case "Switch-1":
                    // For example, MED sets 0.5, so a Lateral of 0.8 becomes 0.4 in Poll.
                    switch (msgs[1])
                    {
                        case "LOW":
                            MotionLevel = .25f;
                            break;
                        case "MED":
                            MotionLevel = .5f;
                            break;
                        case "HIGH":
                            MotionLevel = .75f;
                            break;
                        case "VHIGH":
                            MotionLevel = 1.0f;
                            break;
                    }
                    break;
                case "Switch-2":
                    switch (msgs[1])
                    {
                        case "LOW":
                            LFELevel = .1f;
                            break;
                        case "MED":
                            LFELevel = .15f;
                            break;
                        case "HIGH":
                            LFELevel = .5f;
                            break;
                        case "VHIGH":
                            LFELevel = 1.0f;
                            break;
                    }
                    break;
                case "Switch-3":
                    // Speed levels are appended as commands rather than stored in a field. LOW,
                    // MED, HIGH and VHIGH give 4, 8, 10 and 20, and the page labels these buttons
                    // 100mm, 200mm, 250mm and 500mm.
                    switch (msgs[1])
                    {
                        case "LOW":
                            this.Command += "SPD,4;";
                            break;
                        case "MED":
                            this.Command += "SPD,8;";
                            break;
                        case "HIGH":
                            this.Command += "SPD,10;";
                            break;
                        case "VHIGH":
                            this.Command += "SPD,20;";
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Limits re-reading the pointer chain to once every 5 seconds. All three memory readers
        /// share it.
        /// </summary>
        Stopwatch watchPointer = Stopwatch.StartNew();
        /// <summary>
        /// A single flag and a single pointerMain serve all three processes. The not-running branch
        /// of PollSteamVRPlayer resets them when the process goes away.
        /// </summary>
        bool pointerFound = false;
        /// <summary>
        /// The static anchor address resolved from the signature match; every chain walk starts
        /// here.
        /// </summary>
        long pointerMain = 0;
        /// <summary>
        /// End points of the last chain walk, reused by every poll until the next refresh. The
        /// steamvr_media_player case uses all three; the other two use only resultMain.
        /// </summary>
        long resultMain = 0;
        long resultPause = 0;
        long resultLoad = 0;

        /// <summary>
        /// Limits ProcessMemory.Find to one attempt every 5 seconds while no process is attached.
        /// </summary>
        private Stopwatch watchProcess = Stopwatch.StartNew();
        private Stopwatch vlcConnectWatch = Stopwatch.StartNew();
        private Stopwatch vlcPollWatch = Stopwatch.StartNew();
        private Stopwatch vlcTimeoutWatch = Stopwatch.StartNew();

        /// <summary>
        /// A reply line is stored only while its request flag is set and its receive flag is clear,
        /// and storing it flips both flags, so each request captures one line.
        /// </summary>
        private bool requestPlaying = false;
        private bool requestTime = false;
        private bool receivePlaying = false;
        private bool receiveTime = false;
        private string vlcPlayState = string.Empty;
        private string vlcTime = string.Empty;
        private string vlcPlaying = string.Empty;

        /// <summary>
        /// Back-off after a failed MPC fetch: PollMPC skips for 5 seconds after each restart. It
        /// starts at construction, so the first fetch also waits 5 seconds.
        /// </summary>
        private Stopwatch mpcConnectWatch = Stopwatch.StartNew();
        /// <summary>
        /// Keeps fetch starts at least 10 ms apart.
        /// </summary>
        private Stopwatch mpcWatch = Stopwatch.StartNew();

        private void VlcControl_Error(PlatformCommon.Remote.RemoteClientSocket client, string message)
        {
        }

        /// <summary>
        /// Serves three player processes, chosen by the attached process's name; any other name
        /// does nothing. Each case first resolves a static pointer from a signature scan, and on
        /// later polls reads state and position through a pointer chain.
        /// </summary>
        public void PollSteamVRPlayer()
        {
            // Check to see if the process is running.
            if (ProcessMemory.IsRunning)
            {
                // Get Process name
                string processName = ProcessMemory.ProcessName;

                // Matching is exact and case-sensitive.
                switch(processName)
                {
                    case "steamvr_media_player":
                        // Pointer search
                        if (pointerFound == false)
                        {
                            string key = "84 C0 74 12 E8 ? ? ? ? 48 85 C0";
                            // A result of 0 or below is treated as no match, and the scan repeats
                            // on the next poll.
                            long address = ProcessMemory.FindKey(key);

                            if (address > 0)
                            {
                                // Resolves two relative 32-bit offsets in turn, each read from the
                                // 4 bytes before a reference point and added to it. For example, a
                                // match at 0x1000 gives 0x1009; an int of 0x200 at 0x1005 gives
                                // 0x1209, then 0x1210, and pointerMain is 0x1210 plus the int at
                                // 0x120C.
                                long baseReference = address + 9;
                                long instruction = baseReference + ProcessMemory.GetInt(baseReference - 4);
                                long baseReference2 = instruction + 7;
                                pointerMain = baseReference2 + ProcessMemory.GetInt(baseReference2 - 4);

                                pointerFound = true;
                            }
                        }
                        else
                        {
                            // Read the pointers every 5 seconds due to memory changes - do not apply 
                            // this in other apps that are nmot updating their pointers.
                            if (watchPointer.Elapsed.TotalSeconds > 5)
                            {
                                // Each step dereferences the previous address plus a fixed offset.
                                // Three intermediate results are kept because the loaded flag, the
                                // paused flag and the position are read from different levels of
                                // the chain.
                                long p1 = ProcessMemory.GetLong(pointerMain);
                                long p2 = ProcessMemory.GetLong(p1 + 8);
                                long p3 = ProcessMemory.GetLong(p2);
                                long p4 = ProcessMemory.GetLong(p3 + 64);
                                long p5 = ProcessMemory.GetLong(p4 + 160);

                                resultLoad = p3;
                                resultPause = p4;
                                resultMain = p5;

                                watchPointer.Restart();
                            }

                            // Convert.ToBoolean on a byte is true for any non-zero value.
                            bool isLoaded = Convert.ToBoolean(ProcessMemory.GetByte(resultLoad + 57));
                            bool isPaused = Convert.ToBoolean(ProcessMemory.GetByte(resultPause + 184));

                            // State codes pushed to Options: "0" means not loaded, "1" loaded and
                            // not paused, "2" loaded and paused. Paused without loaded still gives
                            // "0".
                            string state = "0";
                            if (isLoaded && isPaused)
                            {
                                state = "2";
                            }
                            else if (isLoaded)
                            {
                                state = "1";
                            }

                            jalteTorData.state = state;
                            // The double is multiplied by 1000, so 12.5 becomes "12500".
                            jalteTorData.position = (ProcessMemory.GetDouble(resultMain + 192) * 1000.0).ToString();
                            if(Options != null)
                            {
                                Options.UpdateJalteTor(jalteTorData);
                                Options.UpdateLabel("Steam VR: True");
                            }                  

                        }
                        break;
                    case "vrplayer64":
                        // Pointer search
                        if (pointerFound == false)
                        {
                            string key = @"48 63 C2 48 8D 15 ? ? ? ? 48 8B F1 48 C1 E0 05";
                            // Passes the module name mono.dll to FindKey along with the signature.
                            long address = ProcessMemory.FindKey(key, "mono.dll");

                            if (address > 0)
                            {
                                long baseReference = address + 10;
                                // A single relative offset plus a further 136. For example, a
                                // match at 0x2000 with an int of 0x300 gives 0x200A + 0x300 + 136
                                // = 0x2392.
                                pointerMain = baseReference + ProcessMemory.GetInt(baseReference - 4) + 136;

                                pointerFound = true;
                            }
                        }
                        else
                        {
                            // Read the pointers every 5 seconds due to memory changes - do not apply 
                            // this in other apps that are nmot updating their pointers.
                            if (watchPointer.Elapsed.TotalSeconds > 5)
                            {
                                // Seven dereferences lead to resultMain, the only end point this
                                // case keeps.
                                long p0 = ProcessMemory.GetLong(pointerMain);
                                long p1 = ProcessMemory.GetLong(p0 + 312);
                                long p2 = ProcessMemory.GetLong(p1 + 2336);
                                long p3 = ProcessMemory.GetLong(p2 + 64);
                                long p4 = ProcessMemory.GetLong(p3 + 32);
                                long p5 = ProcessMemory.GetLong(p4 + 24);
                                resultMain = ProcessMemory.GetLong(p5 + 96);
                                watchPointer.Restart();
                            }

                            // Both flags come from the same byte: any non-zero value counts as
                            // loaded and exactly 5 counts as paused. So 5 gives state "2", 3 gives
                            // "1" and 0 gives "0".
                            bool isLoaded = ProcessMemory.GetByte(resultMain + 104) > 0;
                            bool isPaused = ProcessMemory.GetByte(resultMain + 104) == 5;

                            string state = "0";
                            if (isLoaded && isPaused)
                            {
                                state = "2";
                            }
                            else if (isLoaded)
                            {
                                state = "1";
                            }

                            jalteTorData.state = state;
                            jalteTorData.position = (ProcessMemory.GetDouble(resultMain + 128) * 1000.0).ToString();
                            if (Options != null)
                            {
                                Options.UpdateJalteTor(jalteTorData);
                                Options.UpdateLabel("VR Player: True");
                            }                            
                        }
                        break;
                    case "vr-x player":
                        // Pointer search
                        if (pointerFound == false)
                        {
                            string key = @"48 8D 1D ? ? ? ? 48 8B 53 08 48 8B 0B 44 8B C6";
                            long address = ProcessMemory.FindKey(key, "mono.dll");

                            if (address > 0)
                            {
                                long baseReference = address + 7;
                                // The offset is read 4 bytes before address + 7 and then 32 is
                                // added. For example, a match at 0x3000 with an int of 0x40 gives
                                // 0x3007 + 0x40 + 32 = 0x3067.
                                pointerMain = baseReference + ProcessMemory.GetInt(baseReference - 4) + 32;

                                pointerFound = true;
                            }
                        }
                        else
                        {
                            // Read the pointers every 5 seconds due to memory changes - do not apply 
                            // this in other apps that are nmot updating their pointers.
                            if (watchPointer.Elapsed.TotalSeconds > 5)
                            {
                                // Six dereferences. The flag byte and position offsets that follow
                                // are the same as in the vrplayer64 case.
                                long p0 = ProcessMemory.GetLong(pointerMain);
                                long p1 = ProcessMemory.GetLong(p0 + 24);
                                long p2 = ProcessMemory.GetLong(p1 + 16);
                                long p3 = ProcessMemory.GetLong(p2 + 1848);
                                long p4 = ProcessMemory.GetLong(p3 + 120);
                                resultMain = ProcessMemory.GetLong(p4 + 96);
                                watchPointer.Restart();
                            }

                            bool isLoaded = ProcessMemory.GetByte(resultMain + 104) > 0;
                            bool isPaused = ProcessMemory.GetByte(resultMain + 104) == 5;

                            string state = "0";
                            if (isLoaded && isPaused)
                            {
                                state = "2";
                            }
                            else if (isLoaded)
                            {
                                state = "1";
                            }

                            jalteTorData.state = state;
                            jalteTorData.position = (ProcessMemory.GetDouble(resultMain + 128) * 1000.0).ToString();
                            if (Options != null)
                            {
                                Options.UpdateJalteTor(jalteTorData);
                                Options.UpdateLabel("VR-X: True");
                            }                            
                        }
                        break;
                    // Any other attached process leaves jalteTorData untouched.
                    default:
                        break;
                }
            }
            else
            {
                // The pointers and the chain's ends were the player's that has gone; the next one's are
                // searched anew, and until its chain is read it reads as stopped.
                pointerFound = false;
                resultMain = resultLoad = resultPause = 0;
                // Until a process is attached, each poll only resets the pointer state, and the
                // search runs at most once every 5 seconds.
                if (watchProcess.Elapsed.TotalSeconds > 5)
                {
                    // Look for it 
                    ProcessMemory.Find(mModule.ProcessName);
                    watchProcess.Restart();
                }
            }
        }

        public void PollVLCPlayer()
        {
        }

        private void VlcControl_DataReceived(PlatformCommon.Remote.RemoteClientSocket client, byte[] data)
        {
            // Get Buffer
            string temp = Encoding.UTF8.GetString(data);
            temp = temp.TrimEnd('\0');

            // One buffer may hold several lines. Trailing zero bytes are stripped, the text is
            // split on Environment.NewLine, and empty lines are dropped.
            string[] messages = temp.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string message in messages)
            {
                if(message.StartsWith("status"))
                {
                    //status change: ( pause state: 1 )
                    if (message.StartsWith("status change: ( pause state:"))
                    {
                        // Takes the character after the 29-character prefix and its space. For
                        // example, "status change: ( pause state: 3 )" yields "3" at index 30.
                        string state = message.Substring(30, 1);
                        vlcPlayState = state;
                    }
                    if (message.StartsWith("status change: ( play state:"))
                    {
                        // The play prefix is one character shorter, so its digit sits at index 29.
                        // Play and pause states share vlcPlayState, so the last such line in a
                        // buffer wins.
                        string state = message.Substring(29, 1);
                        vlcPlayState = state;
                    }
                } else if(message.StartsWith("pos"))
                {
                    // Lines starting with pos are skipped entirely.
                    continue;
                }
                else
                {
                    // Any other line counts as a reply. If both requests are pending, the same
                    // line is stored as both the time and the playing value.
                    if (requestTime == true && receiveTime == false)
                    {
                        vlcTime = message;
                        receiveTime = true;
                        requestTime = false;
                        vlcTimeoutWatch.Restart();
                    }
                    if (requestPlaying == true && receivePlaying == false)
                    {
                        vlcPlaying = message;
                        receivePlaying = true;
                        requestPlaying = false;
                        vlcTimeoutWatch.Restart();
                    }        
                }
            }
        }

        /// <summary>
        /// JavaScriptSerializer maps JSON keys to these properties by name, and keys missing from
        /// the payload leave null. Every value is a string, so position arrives as text.
        /// </summary>
        public class JalteTorData
        {
            public string id { get; set; }
            public string yaw { get; set; }
            public string pitch { get; set; }
            public string roll { get; set; }
            public string fov { get; set; }
            public string url { get; set; }
            public string state { get; set; }
            public string position { get; set; }
            public string stereoMode { get; set; }
        }

        /// <summary>
        /// Reads at most one datagram per call, and only when one is already queued, so Poll never
        /// blocks here and a backlog drains one datagram per poll.
        /// </summary>
        public void PollJalteTorPlayer()
        {
            // Any socket, parse or conversion failure is swallowed, and the next Poll tries again.
            try
            {
                if (udpClient == null) 
                    return;
                if (udpClient.Available > 0)
                {
                    Byte[] receiveBytes = udpClient.Receive(ref endPoint);
                    JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();

                    string temp = Encoding.UTF8.GetString(receiveBytes);
                    // Replaces the whole object, so a state set by the memory reader earlier in
                    // this Poll is discarded.
                    jalteTorData = jsonSerializer.Deserialize<JalteTorData>(temp);
                    if(Options != null)
                    {
                        Options.UpdateJalteTor(jalteTorData);
                        Options.UpdateLabel("JALTETOR: True");
                    }
                      
                    // A null position converts to 0. Non-integer text throws after Options has
                    // already been updated.
                    int pos = Convert.ToInt32(jalteTorData.position);
                    // For example, positions 1000, 1000, 1040 restart watch on the first datagram,
                    // which differs from the initial 0, and on the third.
                    if (pos != lastpos)
                    {
                        watch.Restart();
                        lastpos = pos;
                    }                       
                }
            }
            catch (Exception e)
            {

            }
        }

        private int dummy = 0;
        private int lastpos = 0;

        /// <summary>
        /// Prevents overlapping fetches. PollMPC is async void and Poll does not await it, so a
        /// call made while a fetch is in flight returns at once.
        /// </summary>
        bool waiting = false;
        public async void PollMPC()
        {
            if (waiting == true)
                return;
            // Waits 5 seconds after any failure before trying again.
            if (mpcConnectWatch.ElapsedMilliseconds < 5000)
                return;
            if (mpcWatch.ElapsedMilliseconds < 10)
            {
                return;
            }               

            mpcWatch.Restart();
            waiting = true;
            bool result = false;

            try
            {
                result = await mpc.FetchVariablesAsync();
            }
            catch (HttpRequestException e)
            {
                // A thrown HTTP error leaves result false, so the check below restarts the
                // back-off again.
                mpcConnectWatch.Restart();
            }

            // Cleared after the await, whether the fetch succeeded or threw an
            // HttpRequestException.
            waiting = false;

            // The fetch reports a failure by its result, not by a throw: wait before the next
            // try and leave the other players' state alone.
            if (result == false)
            {
                mpcConnectWatch.Restart();
                return;
            }

            if(Options.UseAutoLoad == true)
            {
                // Auto load file for MPC-HC and MPC-BE
                var telemetryPath = mpc.FilePath + ".fcr";
                // The telemetry file is named after the media file with ".fcr" added, so clip.mp4
                // gives clip.mp4.fcr. It is set only when it exists and differs from the current
                // file, so repeated polls do not reload it.
                if (telemetryPath != Options.TelemetryFilePath && File.Exists(telemetryPath))
                {
                    Options.SetTelemetryFile(telemetryPath);
                }         
            }

            // The mapping is crosswise: MPC state 2 becomes "1" and MPC state 1 becomes "2". Any
            // other value leaves the previous state.
            if (mpc.State == 2)
            {
                jalteTorData.state = "1";
            }
            else if(mpc.State == 1)
            {
                jalteTorData.state = "2";
            }
            else if (mpc.State == 0)
            {
                jalteTorData.state = "0";
            }

            // Taken as MPC reports it, without the ×1000 scaling the memory readers apply.
            jalteTorData.position = mpc.Position.ToString();
            if (Options != null)
            {
                Options.UpdateJalteTor(jalteTorData);
                // Reached only on success, so the label always reads "MPC: True".
                Options.UpdateLabel("MPC: " + result.ToString());
            }
        }

        /// <summary>
        /// All three sources may write jalteTorData in turn. Because PollMPC is not awaited, its
        /// write can land after Poll returns.
        /// </summary>
        public void Poll()
        {
            //Poll tracking software
            PollSteamVRPlayer();
            PollJalteTorPlayer();
            PollMPC();

            PlatformCommon.TelemetryPlaybackManager.PollJalteTor();
            info = PlatformCommon.TelemetryPlaybackManager.Info;

            //Modify Motion according to level
            info.Lateral *= MotionLevel; // Lateral +Left/-Right
            // For example, with MotionLevel 0.75 a Longitudinal of -0.4 becomes -0.3.
            info.Longitudinal *= MotionLevel; // Longitudinal +Backward/-Forward
            // Scaled by LFELevel, so only switch 2 controls it. For example, Vertical 0.6 at MED
            // (0.15) becomes 0.09.
            info.Vertical *= LFELevel; //Vertical -Down/+Up
        }

        /// <summary>
        /// Clears the flag, stops the listener so the blocked GetContext throws, and only then
        /// joins the thread. Joining first would wait until another request arrived.
        /// </summary>
        public void ShutDown()
        {
            // Exit the server
            if (serverThread != null)
            {
                serverRunning = false;

                if (listener != null && listener.IsListening)
                {
                    listener.Stop();
                    listener.Close();
                }

                if (serverThread != null && serverThread.IsAlive)
                {
                    serverThread.Join();
                }
            }

            // The socket is closed but the reference is kept; StartUp closes it again before
            // binding.
            if (udpClient != null)
                udpClient.Close();
            pointerFound = false;
            isInitialized = false;
        }
    }

    /// <summary>
    /// Parameterless notification signature, matching Options_SettingsChanged.
    /// </summary>
    public delegate void JalteTorSettingsChanged();
}
