/*
 * Runs the remote server and the remote host list in one process and connects a host to the server
 * over loopback. One test checks that a message sent by the server reaches the host and clears
 * again. The other checks that the saved host list comes back after a stop and a start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PlatformCommon.Remote;
using Xunit;
using static ForceControl.Tests.TestSetup;

namespace ForceControl.Tests
{
    public class RemoteTests
    {
        [Fact]
        public void MessageReachesAConnectedRemoteAndGoesWhenDismissed()
        {
            // Port 0 lets the system choose a free port, and the host then uses whatever
            // RemoteServerManager.Port reports.
            RemoteServerManager.Start("Test Host", 0);
            var host = new RemoteHostItem { Address = "127.0.0.1", Port = RemoteServerManager.Port };
            RemoteHostManager.Start(new List<RemoteHostItem> { host });
            try
            {
                Assert.True(WaitUntil(() => host.IsConnected && host.HostName == "Test Host"));
                RemoteServerManager.ShowMessage("Insert Shipping Blocks Then Restart Settle Procedure");
                Assert.True(WaitUntil(() => host.Message == "Insert Shipping Blocks Then Restart Settle Procedure"));
                RemoteServerManager.DismissMessage();
                Assert.True(WaitUntil(() => host.Message == null));
            }
            finally
            {
                // Stopping both in finally keeps a failed assert from leaving them running for
                // later tests.
                RemoteHostManager.Stop();
                RemoteServerManager.Stop();
            }
        }

        [Fact]
        public void HostListSurvivesStopAndStart()
        {
            // The saved host file is deleted first, so Single can only pass if the one host added
            // here was saved and read back.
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
