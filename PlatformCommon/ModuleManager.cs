using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using PlatformCommon.Interface;

namespace PlatformCommon
{
    public delegate void ModuleEventHandler(IModule module);

    /// <summary>
    /// Finds every game module in the program, keeps the selected one initialised and polled on
    /// its own thread, and selects by itself a module whose game process runs once it finds that
    /// game; a module picked by hand or by a platform then stays while the same game runs.
    /// </summary>
    public static class ModuleManager
    {
        static readonly object sync = new object();
        static Thread pollThread;
        static volatile bool running;
        static IntPtr windowHandle;
        static string lastVariant;
        static IModule initialized;
        /// <summary>The module that the last detection round found (null: no game).</summary>
        static IModule detected;

        public static event ModuleEventHandler ModuleChanged;
        public static event ModuleEventHandler ModuleVariantChanged;

        /// <summary>Every module of the program, by Name.</summary>
        public static List<IModule> Modules { get; private set; } = new List<IModule>();

        /// <summary>The selected module.</summary>
        public static IModule Telemetry { get; private set; }

        public static bool IsAttract { get { return Telemetry != null && Telemetry.Key == "ATTRACT"; } }

        /// <summary>How often, in ms, running processes are matched against the modules.</summary>
        public static int DetectRateMs = 2000;

        /// <summary>
        /// Creates one instance of every IModule class of the loaded assemblies (the modules are
        /// internal) and starts the poll thread.
        /// </summary>
        public static void Start(IntPtr hWnd)
        {
            windowHandle = hWnd;
            if (Modules.Count == 0)
                Modules = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                    .Where(t => IsModuleClass(t))
                    .Select(t => (IModule)Activator.CreateInstance(t))
                    .OrderBy(m => m.Name).ToList();
            // The attract loop runs regardless of any game: it is the module until a game is chosen
            // or detected, so that a platform always has telemetry to read.
            if (Telemetry == null)
                Select("ATTRACT");
            if (pollThread == null)
            {
                running = true;
                pollThread = new Thread(PollLoop) { IsBackground = true, Name = "ModuleManager" };
                pollThread.Start();
            }
        }

        /// <summary>
        /// Asks the interfaces first: on Mono, IsAssignableFrom and IsClass load the types of a class's
        /// fields, which fails (and stays failed) for 028's Sim until the module loads SimConnect.
        /// </summary>
        static bool IsModuleClass(Type t)
        {
            return t.GetInterfaces().Contains(typeof(IModule)) && t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null;
        }

        /// <summary>Stops the poll thread and closes the selected module.</summary>
        public static void Stop()
        {
            running = false;
            pollThread?.Join(2000);
            pollThread = null;
            detected = null;
            lock (sync)
                CloseInitialized();
        }

        static void CloseInitialized()
        {
            if (initialized != null)
                initialized.Close();
            initialized = null;
        }

        public static IModule Get(string key)
        {
            return Modules.FirstOrDefault(m => m.Key == key);
        }

        /// <summary>
        /// Selects the module with this key: the one selected before is closed, the new one is
        /// initialised by the poll thread.
        /// </summary>
        public static void Select(string key)
        {
            IModule module = Get(key);
            if (module == null || module == Telemetry)
                return;
            lock (sync)
            {
                CloseInitialized();
                Telemetry = module;
                lastVariant = null;
            }
            ModuleChanged?.Invoke(module);
        }

        /// <summary>
        /// The module whose game process is found running, else one whose window class has a
        /// window open.
        /// </summary>
        public static IModule Detect()
        {
            HashSet<string> names = new HashSet<string>(Process.GetProcesses().Select(p => { try { return p.ProcessName.ToLowerInvariant(); } catch (Exception) { return ""; } }));
            return Modules.FirstOrDefault(m => m.ProcessName != null && m.ProcessName.Any(n => names.Contains(n.ToLowerInvariant())))
                ?? Modules.FirstOrDefault(HasWindow);
        }

        static bool IsRunning(IModule module)
        {
            return module != null && ((module.ProcessName != null && module.ProcessName.Any(n => Process.GetProcessesByName(n).Length > 0)) || HasWindow(module));
        }

        [DllImport("user32", CharSet = CharSet.Unicode)]
        static extern IntPtr FindWindow(string className, string windowName);

        static bool HasWindow(IModule module)
        {
            return module.WindowClass != null && module.WindowClass.Any(c => FindWindow(c, null) != IntPtr.Zero);
        }

        static void PollLoop()
        {
            Stopwatch detectWatch = Stopwatch.StartNew();
            long lastDetect = -DetectRateMs;
            while (running)
            {
                try
                {
                    bool retryInit = false;
                    if (detectWatch.ElapsedMilliseconds - lastDetect >= DetectRateMs)
                    {
                        lastDetect = detectWatch.ElapsedMilliseconds;
                        // A module whose game was not there yet at Init stays uninitialised; Init again.
                        retryInit = true;
                        if (!IsRunning(Telemetry))
                        {
                            IModule found = Detect();
                            if (found != detected)
                            {
                                detected = found;
                                if (found != null)
                                    Select(found.Key);
                            }
                        }
                    }
                    IModule module;
                    lock (sync)
                    {
                        module = Telemetry;
                        if (module != null)
                        {
                            if (initialized != module || (retryInit && !module.IsInitialized))
                            {
                                initialized = module;
                                module.Init(windowHandle);
                            }
                            module.Poll();
                        }
                    }
                    string variant = module?.Info?.Variant;
                    if (module != null && variant != lastVariant)
                    {
                        lastVariant = variant;
                        ModuleVariantChanged?.Invoke(module);
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine("ModuleManager: " + e.Message);
                }
                Thread.Sleep(1);
            }
        }
    }
}
