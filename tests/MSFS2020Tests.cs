/*
 * Drives the simulator module end to end inside a fresh application domain. Each test points
 * SIMCONNECT_STANDIN_PORT at Port and starts the module, through ModuleManager, by reflection or
 * as MSFS2020.Sim. Fly then sends UDP text samples to that port until the expected telemetry
 * appears. RunAsProgram first runs an empty entry assembly so the code finds its libraries as it
 * would beside the program, and it unloads the domain afterwards, discarding any static state the
 * test left.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using PlatformCommon;
using PlatformCommon.Interface;
using Xunit;

namespace ForceControl.Tests
{
    public class MSFS2020Tests
    {
        const int Port = 50511;

        [Fact]
        public void FedSamplesReachTheModuleInfo()
        {
            RunAsProgram(() =>
            {
                Environment.SetEnvironmentVariable("SIMCONNECT_STANDIN_PORT", Port.ToString());
                // Touches Program so its assembly is loaded in the new domain before ModuleManager
                // starts.
                typeof(Program).ToString();
                ModuleManager.Start(IntPtr.Zero);
                ModuleManager.Select("MSFS2020");
                try
                {
                    // Fly stops once PositionZ reaches the sample's altitude of 1200, or after 5
                    // s, in which case the assertions below fail.
                    Fly(() => ModuleManager.Telemetry.Info.PositionZ == 1200);
                    TelemetryInfo info = ModuleManager.Telemetry.Info;
                    Assert.True(info.IsOnTrack);
                    // The expected values trace to Fly's sample: pitch 0.1 and heading 0.3 come
                    // back as -0.1 and π-0.3, the body acceleration of 9.80665 on x as a Lateral
                    // of 1.0, ground speed 5 as Speed and body rotation 0.5 on x as SpinX -0.5.
                    Assert.Equal(-0.1, info.Pitch, 6);
                    Assert.Equal(-0.3 + Math.PI, info.Yaw, 6);
                    Assert.Equal(1200, info.PositionZ, 6);
                    Assert.Equal(1.0, info.Lateral, 6);
                    Assert.Equal(5.0, info.Speed, 6);
                    Assert.Equal(-0.5, info.SpinX, 6);
                }
                finally
                {
                    ModuleManager.Stop();
                }
            });
        }

        [Fact]
        public void ModuleStartedLongAfterItWasMadeWaitsForTheSimToOpen()
        {
            RunAsProgram(() =>
            {
                Environment.SetEnvironmentVariable("SIMCONNECT_STANDIN_PORT", Port.ToString());
                // Built by reflection from its type name, without ModuleManager, so the test alone
                // decides how long passes between construction and Init.
                IModule module = (IModule)Activator.CreateInstance(typeof(Program).Assembly.GetType("MSFS2020.Module"));
                Thread.Sleep(5100);
                module.Init(IntPtr.Zero);
                try
                {
                    // the first poll comes before the simulator's open message
                    Fly(() => module.Info.IsOnTrack, module.Poll);
                    Assert.True(module.Info.IsOnTrack);
                }
                finally
                {
                    module.Close();
                }
            });
        }

        [Fact]
        public void SimvarRequestsAreAnsweredBesideTheVehicleInfo()
        {
            RunAsProgram(() =>
            {
                Environment.SetEnvironmentVariable("SIMCONNECT_STANDIN_PORT", Port.ToString());
                // Loads the SimConnect library from the 3rdParty folder beside the tests, since
                // MSFS2020.Sim is used below without ModuleManager.
                Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "3rdParty", "simconnect", "Microsoft.FlightSimulator.SimConnect.dll"));
                RequestSimvars();
            });
        }

        /// <summary>
        /// Kept in a method of its own, so its use of MSFS2020.Sim is compiled only when it is
        /// first called, after the library above has been loaded.
        /// </summary>
        static void RequestSimvars()
        {
            MSFS2020.Sim sim = new MSFS2020.Sim();
            sim.Connect(IntPtr.Zero);
            sim.AddVehInfoRequest();
            sim.AddRequest("PLANE PITCH DEGREES", "degrees");
            sim.AddRequest("PLANE BANK DEGREES", "degrees");
            sim.Start();
            // The pitch reads 0 until an answered sample arrives, so OnTick and the sends repeat
            // until then, at most 5 s.
            Fly(() => sim.GetValue("PLANE PITCH DEGREES") != 0, sim.OnTick);
            // a simvar's definition of one value takes the sample's first value
            Assert.Equal(0.1, sim.GetValue("PLANE PITCH DEGREES"), 6);
            Assert.Equal(1200, sim.vehInfo.Altitude, 6);
            sim.Disconnect();
        }

        /// <summary>
        /// Plays the simulator flying (running, not paused, its clock advancing) until done, at most 5 s;
        /// each runs before every sample.
        /// </summary>
        static void Fly(Func<bool> done, Action each = null)
        {
            using (var sim = new UdpClient())
            {
                Stopwatch watch = Stopwatch.StartNew();
                // The simulator's local time starts at 100 and gains 0.02 per round, matching the
                // 20 ms sleep, so its clock advances with real time.
                double time = 100;
                // done is checked before each round, so a condition already true sends nothing.
                // When it never becomes true the loop still ends after 5 s without error, leaving
                // the failure to the caller's assertions.
                while (watch.ElapsedMilliseconds < 5000 && !done())
                {
                    each?.Invoke();
                    Send(sim, "Sim 1");
                    Send(sim, "Pause 0");
                    // pitch bank heading, lat long alt, accel body x y z, velocity world
                    // x y z, rotation body x y z, vertical speed, ground speed, local time
                    Send(sim, "0.1 0.2 0.3 47.5 8.5 1200 9.80665 0 0 3 4 0 0.5 0 0 0 5 " + time);
                    time += 0.02;
                    Thread.Sleep(20);
                }
            }
        }

        static void Send(UdpClient client, string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            client.Send(data, data.Length, "127.0.0.1", Port);
        }

        /// <summary>
        /// Runs the body in an application domain with an entry assembly beside the tests, so that the
        /// module loads the SimConnect stand-in from 3rdParty/simconnect beside it, as beside ForceControl.exe.
        /// </summary>
        static void RunAsProgram(CrossAppDomainDelegate body)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string exe = Path.Combine(dir, "EntryStub.exe");
            // The stub is written once to the test directory and reused while the file exists.
            if (!File.Exists(exe))
            {
                AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("EntryStub"), AssemblyBuilderAccess.Save, dir);
                TypeBuilder type = assembly.DefineDynamicModule("EntryStub", "EntryStub.exe").DefineType("EntryStub");
                MethodBuilder main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
                main.GetILGenerator().Emit(OpCodes.Ret);
                type.CreateType();
                assembly.SetEntryPoint(main);
                assembly.Save("EntryStub.exe");
            }
            // The new domain copies this one's setup, so it shares the base directory holding the
            // tests, the stub and the 3rdParty folder.
            AppDomain domain = AppDomain.CreateDomain("ForceControl", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Must come before DoCallBack, so the stub is already the entry assembly when the
                // body runs.
                domain.ExecuteAssembly(exe);
                domain.DoCallBack(body);
            }
            finally
            {
                // Unloading drops every static field the body set, so the next test starts afresh.
                AppDomain.Unload(domain);
            }
        }
    }
}
