using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PlatformCommon.Remote;
using Xunit;

namespace ForceControl.Tests
{
    public class RemoteTests
    {
        static bool WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 8000)
                Thread.Sleep(20);
            return condition();
        }

        [Fact]
        public void MessageReachesAConnectedRemoteAndGoesWhenDismissed()
        {
            RemoteServerManager.Start("Test Host", 0);
            var host = new RemoteHostItem { Address = "127.0.0.1", Port = RemoteServerManager.Port };
            RemoteHostManager.Start(new List<RemoteHostItem> { host });
            try
            {
                Assert.True(WaitFor(() => host.IsConnected && host.HostName == "Test Host"));
                RemoteServerManager.ShowMessage("Insert Shipping Blocks Then Restart Settle Procedure");
                Assert.True(WaitFor(() => host.Message == "Insert Shipping Blocks Then Restart Settle Procedure"));
                RemoteServerManager.DismissMessage();
                Assert.True(WaitFor(() => host.Message == null));
            }
            finally
            {
                RemoteHostManager.Stop();
                RemoteServerManager.Stop();
            }
        }

        [Fact]
        public void HostListSurvivesStopAndStart()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ForceControlRemote.xml"));
            try
            {
                ForceControlRemote.ForceControlRemote.Start();
                RemoteHostManager.Add(new RemoteHostItem { Address = "127.0.0.1", Port = 3000 });
                ForceControlRemote.ForceControlRemote.Stop();
                ForceControlRemote.ForceControlRemote.Start();
                var host = Assert.Single(RemoteHostManager.Hosts);
                Assert.Equal("127.0.0.1", host.Address);
                Assert.Equal(3000, host.Port);
            }
            finally
            {
                RemoteHostManager.Stop();
            }
        }
    }
}
