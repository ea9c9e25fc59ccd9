using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KNmLiprsBD.Tests
{
    /// <summary>The stand-in app server, run as its own process on a free loopback port.</summary>
    public sealed class StandIn : IDisposable
    {
        public const string Name = "KNmLiprs";
        public readonly string Address;
        readonly List<string> lines = new List<string>();
        Process process;

        public StandIn()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = "net.tcp://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            Start();
        }

        /// <summary>Starts a new process on the same address, with no sessions.</summary>
        public void Start()
        {
            lock (lines)
                lines.Clear();
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe") + "\" " + Address + " " + Name)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) => { lock (lines) if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            if (!Printed("listening"))
                throw new InvalidOperationException("the stand-in did not start");
        }

        public void Kill()
        {
            process.Kill();
            process.WaitForExit();
        }

        /// <summary>Waits up to ten seconds for the process to print the line.</summary>
        public bool Printed(string line)
        {
            for (int i = 0; i < 100; i++)
            {
                lock (lines)
                    if (lines.Contains(line))
                        return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>A KNmLiprs set up as the example host does, logged in with the given array, at this
        /// stand-in's address or another that reaches it.</summary>
        public KNmLiprs Client(object[] login, string address = null)
        {
            KNmLiprs client = new KNmLiprs();
            client.Set_Appserver(address ?? Address, Name);
            object dataOut;
            string error;
            client.ProgramLogin(login, out dataOut, out error);
            return client;
        }

        public KNmLiprs Client(string user = "ana")
        {
            return Client(new object[] { user, "clave" });
        }

        public void Dispose()
        {
            if (!process.HasExited)
                Kill();
        }
    }

    /// <summary>
    /// Relays connections to a stand-in. Once LoseNextReply is set, the next reply the stand-in sends
    /// closes its connection in place of reaching the client, as a reply lost after the server acted.
    /// </summary>
    public sealed class Relay : IDisposable
    {
        public readonly string Address;
        public volatile bool LoseNextReply;
        readonly TcpListener listener;

        /// <summary>Listens on 127.0.0.2 at the stand-in's port, as Mono's service takes only messages to its own port.</summary>
        public Relay(StandIn standIn)
        {
            Uri target = new Uri(standIn.Address);
            listener = new TcpListener(IPAddress.Parse("127.0.0.2"), target.Port);
            listener.Start();
            Address = standIn.Address.Replace("127.0.0.1", "127.0.0.2");
            Run(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient(), server = new TcpClient(target.Host, target.Port);
                    Run(() => Pump(client, server, false));
                    Run(() => Pump(server, client, true));
                }
            });
        }

        static void Run(Action action)
        {
            new Thread(() => { try { action(); } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        void Pump(TcpClient from, TcpClient to, bool replies)
        {
            byte[] buffer = new byte[65536];
            int read;
            try
            {
                while ((read = from.GetStream().Read(buffer, 0, buffer.Length)) > 0 && !(replies && LoseNextReply))
                    to.GetStream().Write(buffer, 0, read);
            }
            finally
            {
                if (replies)
                    LoseNextReply = false;
                from.Close();
                to.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
