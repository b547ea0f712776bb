using System.Collections.Generic;

namespace PlatformCommon.Remote
{
    /// <summary>
    /// The remote's list of ForceControl hosts, each kept connected while the remote runs.
    /// </summary>
    public static class RemoteHostManager
    {
        public static List<RemoteHostItem> Hosts { get; private set; }

        /// <summary>Takes the host list (null: an empty one) and connects to every host.</summary>
        public static void Start(List<RemoteHostItem> hosts)
        {
            Stop();
            Hosts = hosts ?? new List<RemoteHostItem>();
            foreach (RemoteHostItem host in Hosts)
                host.Open();
        }

        /// <summary>Closes the connections; the list stays.</summary>
        public static void Stop()
        {
            if (Hosts != null)
                foreach (RemoteHostItem host in Hosts)
                    host.Close();
        }

        public static void Add(RemoteHostItem host)
        {
            Hosts.Add(host);
            host.Open();
        }

        public static void Remove(RemoteHostItem host)
        {
            Hosts.Remove(host);
            host.Close();
        }
    }
}
