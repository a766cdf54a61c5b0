using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using LiteNetLib;
using LiteNetLib.Utils;
using TelviTo.Models.NetworkModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AceGame.Tests
{
    /// <summary>
    /// One run of the program for a test: the server stand-in on a free loopback port, and the
    /// client booted through the host example from the Loading scene. Each program gets
    /// assemblies of its own, so no statics are shared, as with separate processes.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        /// <summary>
        /// Load is asked for each reference the context must resolve. The six listed assemblies are
        /// loaded again from the test output folder into this context. Returning null for any other
        /// name lets the default context supply it, so those assemblies stay shared with the test
        /// assembly.
        /// </summary>
        private class Program : AssemblyLoadContext
        {
            /// <summary>
            /// Assembly.GetType returns null when no such type exists, so a renamed type first
            /// fails as a null reference at the next GetMethod.
            /// </summary>
            public Type Type(string assembly, string type) => LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type);

            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return name.Name is "GameServer" or "Example" or "AceGame" or "UnityEngine" or "UPersian" or "LiteNetLib" ? LoadFromAssemblyPath(path) : null;
            }
        }

        /// <summary>
        /// Holds every server started, in order. Server() commands only the last one, while
        /// StopServer stops them all.
        /// </summary>
        private readonly List<object> servers = new List<object>();
        /// <summary>
        /// Holds the extra players from Join. Frame polls each one, and their receive handlers run
        /// only during that poll.
        /// </summary>
        private readonly List<Peer> peers = new List<Peer>();
        private Type host, engine;
        /// <summary>
        /// Filled through the engine's Output delegate and never drained. Heard and the failure
        /// text therefore see every line since the harness began, across Restart calls too.
        /// </summary>
        public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<string> ServerLines = new ConcurrentQueue<string>();
        public readonly int Port;

        public Harness(bool withServer = true, int port = 0)
        {
            // A port of 0 asks for a free port. Passing another harness's Port with withServer
            // false lets a second client share that harness's server.
            Port = port == 0 ? FreePort() : port;
            if (withServer)
                StartServer();
            Restart();
        }

        /// <summary>
        /// Ends the running client, if any, and starts the program anew.
        /// </summary>
        public void Restart()
        {
            // Resets the previous client's engine before a new context loads. On the first call
            // engine is still null, so this step is skipped.
            engine?.GetMethod("Reset").Invoke(null, null);
            var program = new Program();
            host = program.Type("Example", "Example.Host");
            engine = program.Type("UnityEngine", "UnityEngine.Engine");
            // Output and PrefsFile are set before Boot, so the first boot lines reach the queue
            // and the first prefs read uses the shared file. That file survives Restart, which is
            // how a restarted client can find its last user.
            engine.GetField("Output").SetValue(null, (Action<string>)Lines.Enqueue);
            engine.GetField("PrefsFile").SetValue(null, Path.Combine(AppContext.BaseDirectory, "test.PlayerPrefs.txt"));
            host.GetMethod("Boot").Invoke(null, new object[] { new[] { "-port", Port.ToString() } });
        }

        public string Show() => (string)host.GetMethod("Show").Invoke(null, null);

        /// <summary>
        /// Binds UDP port 0 on loopback so the system picks an unused port, and frees it when the
        /// socket is disposed. The server binds the number later, so the port is only known to be
        /// free at this moment.
        /// </summary>
        private static int FreePort()
        {
            using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)socket.LocalEndPoint).Port;
        }

        public void StartServer()
        {
            // Each server gets a fresh load context and so its own statics. A server started after
            // a stop therefore keeps nothing from the old one.
            var server = Activator.CreateInstance(new Program().Type("GameServer", "GameServer.Server"));
            server.GetType().GetField("Print").SetValue(server, (Action<string>)ServerLines.Enqueue);
            server.GetType().GetMethod("Start").Invoke(server, new object[] { Port });
            servers.Add(server);
        }

        public void StopServer()
        {
            foreach (var server in servers)
                server.GetType().GetMethod("Stop").Invoke(server, null);
            servers.Clear();
        }

        public void Server(string command) => servers.Last().GetType().GetMethod("Command").Invoke(servers.Last(), new object[] { command });

        /// <summary>
        /// Needs an exact line: user x and BackLink must appear as "recv x BackLink". Any line
        /// printed so far counts, not only new ones.
        /// </summary>
        public bool ServerGot(string user, MessageTag tag) => ServerLines.Contains($"recv {user} {tag}");

        public void Frame()
        {
            host.GetMethod("Frame").Invoke(null, null);
            foreach (var peer in peers)
                peer.Poll();
        }

        /// <summary>
        /// Runs frames until the condition holds, or fails with the last screen.
        /// </summary>
        public void Until(Func<bool> condition, string what, double seconds = 20)
        {
            // The deadline is wall-clock time, not a frame count. The condition is checked before
            // each frame, so if it already holds, no frame runs.
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    Assert.Fail($"not seen in {seconds} s: {what}\n{Show()}\n{string.Join("\n", Lines.TakeLast(30))}\n{string.Join("\n", ServerLines.TakeLast(20))}");
                Frame();
            }
        }

        public string See(params string[] texts)
        {
            // Show() is called once for each check, and every text must be found in that same
            // snapshot.
            Until(() => texts.All(Show().Contains), string.Join(" & ", texts));
            return Show();
        }

        public void Gone(string text) => Until(() => !Show().Contains(text), "gone: " + text);

        /// <summary>
        /// Any earlier line counts, so a sound or link printed before the call passes at once.
        /// </summary>
        public void Heard(string line) => Until(() => Lines.Contains(line), line);

        public void Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                // One frame runs after each command, so the next command sees the effects of the
                // one before.
                host.GetMethod("Command").Invoke(null, new object[] { command });
                Frame();
            }
        }

        public void Login(string user, string password = "pw")
        {
            // Waits for the login form to be drawn before typing into it.
            See("scene Login", "LoadLogin/Username", "LoginButtonText: \"ورود\"");
            Do("type Username " + user, "type Password " + password, "click LoginButton");
            See("scene MainMenu", $"Canvas/Username: \"{user}\"");
        }

        /// <summary>
        /// A second player on a LiteNetLib connection of its own, logged in as a client logs in.
        /// </summary>
        public Peer Join(string user)
        {
            var peer = new Peer(Port);
            peers.Add(peer);
            Until(() => peer.Connected, "second player connected");
            // The Login body is the user, the fixed password pw, a short 1 and the string 1.0. The
            // first bool of the reply must be true.
            peer.Send(MessageTag.Login, w =>
            {
                w.Put(user);
                w.Put("pw");
                w.Put((short)1);
                w.Put("1.0");
            });
            Assert.True(Await(peer, MessageTag.Login).GetBool());
            return peer;
        }

        public NetDataReader Await(Peer peer, MessageTag tag)
        {
            NetDataReader found = null;
            // Take consumes each message it returns, so two Awaits of one tag return two messages
            // in turn.
            Until(() => (found = peer.Take(tag)) != null, "second player got " + tag);
            return found;
        }

        public void Dispose()
        {
            engine.GetMethod("Reset").Invoke(null, null);
            foreach (var peer in peers)
                peer.Stop();
            StopServer();
        }
    }

    public sealed class Peer
    {
        private readonly NetManager manager;
        /// <summary>
        /// Keeps every message received, in order. taken marks where the next search starts.
        /// </summary>
        private readonly List<(MessageTag tag, byte[] data)> got = new List<(MessageTag, byte[])>();
        private int taken;

        public Peer(int port)
        {
            var listener = new EventBasedNetListener();
            listener.NetworkReceiveEvent += (peer, reader, channel, method) =>
            {
                // Copies the tag and body out before Recycle returns the reader to LiteNetLib.
                got.Add(((MessageTag)reader.GetUShort(), reader.GetRemainingBytes()));
                reader.Recycle();
            };
            manager = new NetManager(listener);
            manager.Start();
            manager.Connect("127.0.0.1", port, "<connection-key>");
        }

        public bool Connected => manager.ConnectedPeersCount > 0;

        public void Poll() => manager.PollEvents();

        public void Stop() => manager.Stop();

        public void Send(MessageTag tag, Action<NetDataWriter> body = null)
        {
            var writer = new NetDataWriter();
            writer.Put((ushort)tag);
            body?.Invoke(writer);
            // FirstPeer is the server connection. Join waits for Connected before its first Send,
            // because no peer exists before then.
            manager.FirstPeer.Send(writer, DeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// The next message of that tag after those already taken.
        /// </summary>
        public NetDataReader Take(MessageTag tag)
        {
            // Searches from the mark and moves the mark past the message found. Untaken messages
            // of other tags before it are then passed over for good: with A, B, A received,
            // Take(B) then Take(A) returns the second A.
            var index = got.FindIndex(taken, m => m.tag == tag);
            if (index < 0)
                return null;
            taken = index + 1;
            return new NetDataReader(got[index].data);
        }
    }
}
