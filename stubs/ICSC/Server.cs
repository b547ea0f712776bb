// Stand-in for the drive server (ICSC): serves simulated drives to clients on 127.0.0.1 over a
// line protocol. Run ICSC.exe [drives] [port]; while it is not running, connections are refused.
// Requests (keys in hex, values in decimal), each answered by "OK ..." or "ERR message":
//   INFO                     the drive count and the server's name
//   R dev,dev,.. key,key,..  the values, drive by drive
//   W key dev=value ..       writes one object on several drives
//   EER dev id | EEW dev id value | EES dev   EEPROM read, write, store
//   REBOOT                   power-cycles every drive
// The console takes the same requests, e.g. "W 60FD00 0=29" presses the emergency stop of drive 0.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ICSC
{
    public class Server : IDisposable
    {
        public const int DefaultPort = 47500;

        public readonly List<Drive> Drives = new List<Drive>();
        readonly int port;
        readonly string eepromPath;
        readonly object sync = new object();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly List<Dictionary<int, int>> stored = new List<Dictionary<int, int>>();
        TcpListener listener;
        double time;

        public Server(int driveCount, int port = DefaultPort, string eepromPath = null)
        {
            this.port = port;
            this.eepromPath = eepromPath;
            for (int i = 0; i < driveCount; i++)
            {
                stored.Add(new Dictionary<int, int>());
                Drives.Add(new Drive());
            }
            if (eepromPath != null && File.Exists(eepromPath))
                foreach (string line in File.ReadAllLines(eepromPath))
                {
                    long[] v = line.Split(' ').Select(long.Parse).ToArray();
                    if (v[0] < driveCount)
                        stored[(int)v[0]][(int)v[1]] = (int)v[2];
                }
            for (int i = 0; i < driveCount; i++)
            {
                Drives[i].Eeprom = new Dictionary<int, int>(stored[i]);
                Drives[i].PowerUp();
            }
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "ICSC accept" }.Start();
        }

        public void Dispose()
        {
            listener?.Stop();
            lock (clients)
                foreach (TcpClient client in clients)
                    client.Close();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                        clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "ICSC client" }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream))
                using (var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" })
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        writer.WriteLine(Execute(line));
                }
            }
            catch (Exception)
            {
            }
            lock (clients)
                clients.Remove(client);
        }

        /// <summary>Brings the drives up to the present in steps of at most 1 ms.</summary>
        void Advance()
        {
            double now = clock.Elapsed.TotalSeconds;
            while (time < now)
            {
                double dt = Math.Min(0.001, now - time);
                foreach (Drive drive in Drives)
                    drive.Step(dt);
                time += dt;
            }
        }

        public string Execute(string request)
        {
            lock (sync)
            {
                try
                {
                    Advance();
                    string[] p = request.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    switch (p[0].ToUpperInvariant())
                    {
                        case "INFO":
                            return "OK " + Drives.Count + " ICSC stand-in drive server 1.0, " + Drives.Count + " drive(s) on 127.0.0.1:" + port;
                        case "R":
                            int[] keys = p[2].Split(',').Select(k => Convert.ToInt32(k, 16)).ToArray();
                            return "OK " + string.Join(" ", p[1].Split(',').SelectMany(d => keys.Select(k => At(d).Read(k))));
                        case "W":
                            int key = Convert.ToInt32(p[1], 16);
                            foreach (string pair in p.Skip(2))
                            {
                                string[] dv = pair.Split('=');
                                At(dv[0]).Write(key, long.Parse(dv[1]));
                                if (key == Drive.UserFlags)
                                    Store(int.Parse(dv[0]));
                            }
                            return "OK";
                        case "EER":
                            At(p[1]).Eeprom.TryGetValue(int.Parse(p[2]), out int value);
                            return "OK " + value;
                        case "EEW":
                            At(p[1]).Eeprom[int.Parse(p[2])] = int.Parse(p[3]);
                            return "OK";
                        case "EES":
                            Store(int.Parse(p[1]));
                            return "OK";
                        case "REBOOT":
                            for (int i = 0; i < Drives.Count; i++)
                            {
                                Drives[i].Eeprom = new Dictionary<int, int>(stored[i]);
                                Drives[i].PowerUp();
                            }
                            return "OK";
                        default:
                            return "ERR Unknown request " + p[0];
                    }
                }
                catch (Exception ex)
                {
                    return "ERR " + ex.Message;
                }
            }
        }

        Drive At(string index)
        {
            int i = int.Parse(index);
            if (i < 0 || i >= Drives.Count)
                throw new ArgumentException("No drive " + i);
            return Drives[i];
        }

        void Store(int drive)
        {
            stored[drive] = new Dictionary<int, int>(Drives[drive].Eeprom);
            if (eepromPath != null)
                File.WriteAllLines(eepromPath, stored.SelectMany((e, d) => e.Select(pair => d + " " + pair.Key + " " + pair.Value)));
        }

        public static void Main(string[] args)
        {
            int count = args.Length > 0 ? int.Parse(args[0]) : 4;
            int port = args.Length > 1 ? int.Parse(args[1]) : DefaultPort;
            using (var server = new Server(count, port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ICSC.eeprom")))
            {
                server.Start();
                Console.WriteLine(server.Execute("INFO").Substring(3));
                string line;
                while ((line = Console.ReadLine()) != null)
                    Console.WriteLine(line.Trim().Length == 0 ? "" : server.Execute(line));
                // Without a console (stdin closed), serve until killed.
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
