using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using PlatformCommon;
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
                typeof(Program).ToString();
                ModuleManager.Start(IntPtr.Zero);
                ModuleManager.Select("MSFS2020");
                try
                {
                    using (var sim = new UdpClient())
                    {
                        Stopwatch watch = Stopwatch.StartNew();
                        double time = 100;
                        while (watch.ElapsedMilliseconds < 5000 && !ModuleManager.Telemetry.Info.IsOnTrack)
                        {
                            Send(sim, "Sim 1");
                            Send(sim, "Pause 0");
                            // pitch bank heading, lat long alt, accel body x y z, velocity world
                            // x y z, rotation body x y z, vertical speed, ground speed, zulu time
                            Send(sim, "0.1 0.2 0.3 47.5 8.5 1200 9.80665 0 0 3 4 0 0.5 0 0 0 5 " + time);
                            time += 0.02;
                            Thread.Sleep(20);
                        }
                    }
                    TelemetryInfo info = ModuleManager.Telemetry.Info;
                    Assert.True(info.IsOnTrack);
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
            AppDomain domain = AppDomain.CreateDomain("ForceControl", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.ExecuteAssembly(exe);
                domain.DoCallBack(body);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
