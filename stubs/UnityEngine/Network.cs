// Stand-in for the game engine's networking (peers, network views, RPCs, network instantiation
// and the connection test), written from what the scripts call; it is not the real engine.
// Game processes on this machine talk over loopback TCP: one listens as the server (player 0),
// the others join as clients (players 1, 2, ...). Socket threads only queue what they receive;
// every script callback runs on the main thread inside Network.Pump, which the frame loop calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Behaves like the engine's networking, but over length-prefixed binary frames: each Conn has
    /// a writer thread that sends its outbox and a reader thread that turns frames into Events.
    /// Network keeps the session state, relays client RPCs and spawns to the other clients, and
    /// keeps buffered ones to replay to each newly admitted client. Incrementing the session
    /// counter in Teardown makes Pump skip any event left over from an earlier session. Scene views
    /// are matched by object name, and RPCs that arrive before such a view exists wait in the
    /// pending list.
    /// </summary>
    public enum RPCMode { Server, Others, All, OthersBuffered, AllBuffered }
    public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
    public enum NetworkDisconnection { LostConnection, Disconnected }
    public enum NetworkConnectionError
    {
        NoError, RSAPublicKeyMismatch, InvalidPassword, ConnectionFailed, TooManyConnectedPlayers,
        ConnectionBanned, AlreadyConnectedToServer, AlreadyConnectedToAnotherServer, CreateSocketOrThreadFailure,
        IncorrectParameters, EmptyConnectTarget, InternalDirectConnectFailed, NATTargetNotConnected,
        NATTargetConnectionLost, NATPunchthroughFailed
    }
    public enum ConnectionTesterStatus
    {
        Error, Undetermined, PublicIPIsConnectable, PublicIPPortBlocked, PublicIPNoServerStarted,
        LimitedNATPunchthroughPortRestricted, LimitedNATPunchthroughSymmetric,
        NATpunchthroughFullCone, NATpunchthroughAddressRestrictedCone
    }

    /// <summary>A peer: 0 is the server, clients are numbered from 1.</summary>
    public struct NetworkPlayer : IEquatable<NetworkPlayer>
    {
        public int id;
        public NetworkPlayer(int id) { this.id = id; }
        /// <summary>
        /// Always the loopback address in this stub; in Unity this gives the peer's real IP
        /// address.
        /// </summary>
        public string ipAddress => "127.0.0.1";
        public bool Equals(NetworkPlayer other) => id == other.id;
        public override bool Equals(object obj) => obj is NetworkPlayer p && p.id == id;
        public override int GetHashCode() => id;
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.id == b.id;
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => a.id != b.id;
        public override string ToString() => id.ToString();
    }

    /// <summary>A network view's id: the view's key.</summary>
    public struct NetworkViewID { internal string key; }

    /// <summary>
    /// A scene view is known by its object's name; a network-instantiated one by "#owner.counter"
    /// (set before the clone's Awake, with isMine).
    /// </summary>
    public class NetworkView : Behaviour
    {
        public int group;
        internal string viewId;
        internal int ownerId;
        internal bool mine = true;

        public bool isMine => mine;
        public NetworkPlayer owner => new NetworkPlayer(viewId == null ? 0 : ownerId);
        internal string Key => viewId ?? gameObject.name;
        public NetworkViewID viewID => new NetworkViewID { key = Key };

        public void RPC(string name, RPCMode mode, params object[] args) => Network.Rpc(this, name, mode, args ?? new object[0]);
    }

    public class HostData
    {
        public bool useNat;
        public string gameType, gameName, comment;
        public int connectedPlayers, playerLimit, port;
        public string[] ip;
    }

    public static class Network
    {
        const string Magic = "loopback-net 1";
        const byte Hello = 1, Accept = 2, Refuse = 3, Bye = 4, Call = 5, Spawn = 6, Kill = 7, KillOwner = 8;
        /// <summary>Frames a message for a scene view that is not there waits before it is dropped.</summary>
        const int PendingFrames = 250;

        enum Kind { Message, Joined, Dropped, Failed, Initialized, Closed, PlayerLeft }
        record Event(int Session, Conn Conn, Kind Kind, byte[] Data, int Arg);
        record Buffered(int Owner, string View, byte[] Data, bool IsSpawn);
        record Pending(string View, string Method, object[] Args, int Since);

        /// <summary>One TCP connection: a writer thread drains the outbox, a reader queues events.</summary>
        sealed class Conn
        {
            readonly TcpClient tcp;
            readonly NetworkStream stream;
            readonly BlockingCollection<byte[]> outbox = new BlockingCollection<byte[]>();
            public readonly int session;
            public int player;
            public bool announced;
            public volatile bool closed;

            public Conn(TcpClient tcp, int session)
            {
                this.tcp = tcp;
                this.session = session;
                tcp.NoDelay = true;
                stream = tcp.GetStream();
            }

            public void StartWriter() => Background(() =>
            {
                try
                {
                    foreach (var m in outbox.GetConsumingEnumerable())
                    {
                        var frame = new byte[4 + m.Length];
                        BitConverter.TryWriteBytes(frame, m.Length);
                        m.CopyTo(frame, 4);
                        stream.Write(frame);
                    }
                    tcp.Client.Shutdown(SocketShutdown.Send);
                }
                catch (Exception) { try { outbox.CompleteAdding(); } catch (Exception) { } }
            });

            public void Send(byte[] message) { try { outbox.Add(message); } catch (InvalidOperationException) { } }

            /// <summary>Sends what is queued, then closes (at the latest after 3 seconds).</summary>
            public void Close()
            {
                closed = true;
                try { outbox.CompleteAdding(); } catch (Exception) { }
                Task.Delay(3000).ContinueWith(_ => tcp.Close());
            }

            public void Abort()
            {
                closed = true;
                try { outbox.CompleteAdding(); } catch (Exception) { }
                tcp.Close();
            }

            public byte[] Read(int timeout)
            {
                if (tcp.ReceiveTimeout != timeout) tcp.ReceiveTimeout = timeout;
                var head = new byte[4];
                stream.ReadExactly(head);
                int length = BitConverter.ToInt32(head);
                if (length <= 0 || length > 1 << 26) throw new IOException("bad frame");
                var data = new byte[length];
                stream.ReadExactly(data);
                return data;
            }

            /// <summary>Queues every message; the first must come within timeout ms (0: no limit).</summary>
            public void ReadLoop(int firstTimeout)
            {
                bool bye = false;
                try
                {
                    for (int timeout = firstTimeout; ; timeout = 0)
                    {
                        var data = Read(timeout);
                        if (data[0] == Bye) bye = true;
                        else if (!bye) events.Enqueue(new Event(session, this, Kind.Message, data, 0));
                    }
                }
                catch (Exception) { }
                if (closed) { tcp.Close(); return; }
                lock (sync) clients.Remove(this);
                events.Enqueue(new Event(session, this, Kind.Dropped, null, bye ? 1 : 0));
                MasterServer.Refresh();
            }
        }

        static readonly object sync = new object();
        static readonly ConcurrentQueue<Event> events = new ConcurrentQueue<Event>();
        static readonly List<Conn> clients = new List<Conn>();
        static readonly List<Buffered> buffer = new List<Buffered>();
        static readonly List<Pending> pending = new List<Pending>();
        static readonly Dictionary<string, NetworkView> views = new Dictionary<string, NetworkView>();
        static readonly HashSet<int> sendingDisabled = new HashSet<int>();
        static ConnectionTesterStatus? test;
        static TcpListener listener;
        static Conn server;
        static NetworkPeerType peer;
        static int session, playerId, nextPlayer = 1, viewCounter, maxConn, port, pruneAt = 512;
        static string incoming = "";
        static bool nat;

        public static NetworkPeerType peerType => peer;
        public static bool isServer => peer == NetworkPeerType.Server;
        public static bool isClient => peer == NetworkPeerType.Client;
        public static NetworkPlayer player => new NetworkPlayer(playerId);
        public static bool isMessageQueueRunning = true;

        /// <summary>Server: the connected clients; client: the server.</summary>
        public static NetworkPlayer[] connections
        {
            get
            {
                if (peer == NetworkPeerType.Client) return new[] { new NetworkPlayer(0) };
                lock (sync) return clients.Where(c => c.announced && !c.closed).Select(c => new NetworkPlayer(c.player)).ToArray();
            }
        }

        public static int maxConnections
        {
            get => maxConn;
            set { lock (sync) maxConn = value; MasterServer.Refresh(); }
        }

        public static string incomingPassword
        {
            get { lock (sync) return incoming; }
            set { lock (sync) incoming = value ?? ""; }
        }

        // Host side: what the scripts set but nothing enforces, and what the master server lists.
        public static int LevelPrefix { get; private set; }
        public static bool SendingEnabled(int group) => !sendingDisabled.Contains(group);
        public static int ListenPort => port;
        internal static bool UseNat => nat;
        internal static int ClientCount { get { lock (sync) return clients.Count; } }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (peer != NetworkPeerType.Disconnected)
            {
                Debug.LogError("InitializeServer: already " + peer);
                return NetworkConnectionError.AlreadyConnectedToServer;
            }
            // Binds only to the loopback address, unlike Unity, which accepts connections from
            // other machines; useNat is only stored and no NAT punchthrough is attempted.
            var l = new TcpListener(IPAddress.Loopback, listenPort);
            try { l.Start(); }
            catch (SocketException e)
            {
                Debug.LogError("Failed to initialize network interface. Is the listen port already in use? " + e.Message);
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            int s;
            lock (sync)
            {
                listener = l;
                port = ((IPEndPoint)l.LocalEndpoint).Port;
                maxConn = connections;
                nat = useNat;
                s = session;
            }
            peer = NetworkPeerType.Server;
            playerId = 0;
            nextPlayer = 1;
            Background(() => AcceptLoop(l, s));
            Post(Kind.Initialized);
            return NetworkConnectionError.NoError;
        }

        static void AcceptLoop(TcpListener l, int s)
        {
            while (true)
            {
                TcpClient t;
                try { t = l.AcceptTcpClient(); } catch (Exception) { return; }
                Background(() => Admit(t, s));
            }
        }

        /// <summary>Checks a joining client's password and the room, answers, and replays the buffer.</summary>
        static void Admit(TcpClient t, int s)
        {
            Conn c;
            string pass;
            try
            {
                c = new Conn(t, s);
                var r = Reader(c.Read(10000));
                if (r.ReadByte() != Hello || r.ReadString() != Magic) { t.Close(); return; }
                pass = r.ReadString();
            }
            catch (Exception) { t.Close(); return; }
            lock (sync)
            {
                if (s != session || listener == null) { t.Close(); return; }
                var error = pass != incoming ? NetworkConnectionError.InvalidPassword
                    : clients.Count >= maxConn ? NetworkConnectionError.TooManyConnectedPlayers : NetworkConnectionError.NoError;
                c.StartWriter();
                if (error != NetworkConnectionError.NoError)
                {
                    c.Send(Message(Refuse, w => w.Write((int)error)));
                    c.Close();
                    return;
                }
                c.player = nextPlayer++;
                c.Send(Message(Accept, w => w.Write(c.player)));
                foreach (var b in buffer) c.Send(b.Data);
                clients.Add(c);
                events.Enqueue(new Event(s, c, Kind.Joined, null, 0));
            }
            MasterServer.Refresh();
            c.ReadLoop(0);
        }

        public static NetworkConnectionError Connect(string[] IPs, int remotePort, string password) =>
            Connect(IPs != null && IPs.Length > 0 ? IPs[0] : "127.0.0.1", remotePort, password);

        /// <summary>Always connects on loopback; the answer arrives through Pump.</summary>
        public static NetworkConnectionError Connect(string IP, int remotePort, string password)
        {
            if (peer != NetworkPeerType.Disconnected)
            {
                Debug.LogError("Connect: already " + peer);
                return NetworkConnectionError.AlreadyConnectedToServer;
            }
            peer = NetworkPeerType.Connecting;
            int s = session;
            Background(() =>
            {
                var t = new TcpClient();
                try { t.Connect(IPAddress.Loopback, remotePort); }
                catch (Exception)
                {
                    t.Dispose();
                    events.Enqueue(new Event(s, null, Kind.Failed, null, (int)NetworkConnectionError.ConnectionFailed));
                    return;
                }
                var c = new Conn(t, s);
                lock (sync)
                {
                    if (s != session) { t.Close(); return; }
                    server = c;
                }
                c.StartWriter();
                c.Send(Message(Hello, w => { w.Write(Magic); w.Write(password ?? ""); }));
                c.ReadLoop(10000);
            });
            return NetworkConnectionError.NoError;
        }

        /// <summary>Server: closes every client and the listener; client: leaves. Both hear OnDisconnectedFromServer.</summary>
        public static void Disconnect()
        {
            if (peer == NetworkPeerType.Disconnected) return;
            bool announce = peer != NetworkPeerType.Connecting;
            lock (sync)
            {
                foreach (var c in clients) c.Send(Message(Bye, null));
                if (peer == NetworkPeerType.Client) server?.Send(Message(Bye, null));
            }
            Teardown(false);
            if (announce) Post(Kind.Closed);
        }

        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
        {
            if (peer == NetworkPeerType.Client && target.id == 0) { Disconnect(); return; }
            Conn c;
            lock (sync)
            {
                c = clients.FirstOrDefault(x => x.player == target.id);
                if (c == null) return;
                clients.Remove(c);
                if (sendDisconnectionNotification) c.Send(Message(Bye, null));
                c.Close();
            }
            MasterServer.Refresh();
            if (c.announced) Post(Kind.PlayerLeft, c.player);
        }

        /// <summary>Clones the prefab here (view id and isMine set before Awake) and on the other peers.</summary>
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            var root = prefab is Component pc ? pc.gameObject : (GameObject)prefab;
            int owner = playerId;
            string id = "#" + owner + "." + ++viewCounter;
            if (peer == NetworkPeerType.Server || peer == NetworkPeerType.Client)
            {
                if (Engine.FindPrefab(root.name) == null) Debug.LogError("Network.Instantiate: no prefab registered as " + root.name);
                var data = Message(Spawn, w =>
                {
                    w.Write(root.name);
                    w.Write(position.x); w.Write(position.y); w.Write(position.z);
                    w.Write(rotation.x); w.Write(rotation.y); w.Write(rotation.z); w.Write(rotation.w);
                    w.Write(id); w.Write(owner); w.Write(group);
                });
                SendOn(data, new Buffered(owner, id, data, true));
            }
            // The group argument is written into the Spawn message but never applied: AssignViews
            // leaves each view's group unchanged here and receivers never read it, unlike Unity,
            // which puts the instantiated views in that group.
            return Engine.Clone(prefab, position, rotation, go => AssignViews(go, id, owner));
        }

        /// <summary>Destroys the object here and, by its view, on the other peers.</summary>
        public static void Destroy(GameObject gameObject)
        {
            if (gameObject == null) return;
            var view = gameObject.GetComponent<NetworkView>();
            Object.Destroy(gameObject);
            if (view == null) return;
            var key = view.Key;
            if (view.viewId != null) views.Remove(key);
            if (peer != NetworkPeerType.Server && peer != NetworkPeerType.Client) return;
            SendOn(Message(Kill, w => w.Write(key)), null);
            if (isServer) Unbuffer(key);
        }

        public static void RemoveRPCs(NetworkPlayer player)
        {
            lock (sync) buffer.RemoveAll(b => b.Owner == player.id);
        }

        public static void RemoveRPCs(NetworkViewID viewID) => Unbuffer(viewID.key);

        public static void DestroyPlayerObjects(NetworkPlayer player)
        {
            DestroyOwned(player.id);
            if (!isServer) return;
            lock (sync)
            {
                buffer.RemoveAll(b => b.IsSpawn && b.Owner == player.id);
                var data = Message(KillOwner, w => w.Write(player.id));
                foreach (var c in clients) c.Send(data);
            }
        }

        public static void SetSendingEnabled(int group, bool enabled)
        {
            if (enabled) sendingDisabled.Remove(group); else sendingDisabled.Add(group);
        }

        public static void SetLevelPrefix(int prefix) => LevelPrefix = prefix;

        /// <summary>Really tests that a listener on this machine can be reached; the first call answers Undetermined while it tries.</summary>
        public static ConnectionTesterStatus TestConnection()
        {
            if (test != null) return test.Value;
            try
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    using var accepted = listener.AcceptTcpClient();
                }
                listener.Stop();
                test = ConnectionTesterStatus.PublicIPIsConnectable;
            }
            catch (SocketException) { test = ConnectionTesterStatus.Error; }
            return ConnectionTesterStatus.Undetermined;
        }

        /// <summary>
        /// Runs the same loopback test as TestConnection, so it never reports a NAT type, unlike
        /// Unity, where this is a separate test of NAT punchthrough.
        /// </summary>
        public static ConnectionTesterStatus TestConnectionNAT() => TestConnection();

        // ---- RPCs ----

        internal static void Rpc(NetworkView view, string name, RPCMode mode, object[] args)
        {
            bool local = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && isServer);
            if (isClient || (isServer && mode != RPCMode.Server))
            {
                var key = view.Key;
                var data = Message(Call, w => { w.Write(key); w.Write(name); w.Write((byte)mode); w.Write(playerId); WriteArgs(w, args); });
                bool buffered = mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered;
                SendOn(data, buffered ? new Buffered(playerId, key, data, false) : null);
            }
            if (local) Deliver(view, name, args);
        }

        /// <summary>Client: to the server. Server: to every client, keeping the message if buffered.</summary>
        static void SendOn(byte[] data, Buffered keep)
        {
            lock (sync)
            {
                if (peer == NetworkPeerType.Client) server?.Send(data);
                if (peer != NetworkPeerType.Server) return;
                foreach (var c in clients) c.Send(data);
                if (keep != null) buffer.Add(keep);
            }
        }

        static void Relay(Conn from, byte[] data, Buffered keep)
        {
            lock (sync)
            {
                foreach (var c in clients) if (c != from) c.Send(data);
                if (keep != null) buffer.Add(keep);
            }
        }

        static void Unbuffer(string key)
        {
            lock (sync) buffer.RemoveAll(b => b.View == key || (key.StartsWith("#") && b.View.StartsWith(key + ".")));
        }

        /// <summary>Calls the [RPC] method of that name on every behaviour of the view's object.</summary>
        static void Deliver(NetworkView view, string name, object[] args)
        {
            if (view == null) return;
            bool found = false;
            foreach (var b in view.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                var m = Engine.FindMethod(b.GetType(), name, args.Length);
                if (b.destroyed || m == null || !m.IsDefined(typeof(RPC), true)) continue;
                found = true;
                object[] converted;
                try
                {
                    var ps = m.GetParameters();
                    converted = args.Select((a, i) => ConvertArg(a, ps[i].ParameterType)).ToArray();
                }
                catch (Exception e) { Engine.Fail("RPC " + name + " arguments", e); continue; }
                Engine.Invoke(b, name, converted);
            }
            if (!found) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + view.gameObject.name + "'");
        }

        static object ConvertArg(object value, Type type)
        {
            if (type == typeof(object) || type.IsInstanceOfType(value)) return value;
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (value is NetworkPlayer p) value = p.id;
            if (type == typeof(NetworkPlayer)) return new NetworkPlayer(Convert.ToInt32(value, CultureInfo.InvariantCulture));
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt32(value, CultureInfo.InvariantCulture));
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static NetworkView FindView(string key)
        {
            if (key.StartsWith("#")) return views.TryGetValue(key, out var v) && v != null ? v : null;
            foreach (var go in Engine.Live)
                if (!go.destroyed && go.name == key && go.GetComponent<NetworkView>() is NetworkView nv && nv.viewId == null) return nv;
            return null;
        }

        static void AssignViews(GameObject root, string id, int owner)
        {
            int k = 0;
            foreach (var t in Engine.Descendants(root.transform))
                foreach (var v in t.gameObject.components.OfType<NetworkView>())
                {
                    v.viewId = k++ == 0 ? id : id + "." + (k - 1);
                    v.ownerId = owner;
                    v.mine = owner == playerId;
                    views[v.viewId] = v;
                }
            if (views.Count <= pruneAt) return;
            foreach (var dead in views.Where(p => p.Value == null).Select(p => p.Key).ToList()) views.Remove(dead);
            pruneAt = Math.Max(512, 2 * views.Count);
        }

        static void DestroyOwned(int owner)
        {
            foreach (var pair in views.Where(p => p.Value.ownerId == owner).ToList())
            {
                views.Remove(pair.Key);
                if (pair.Value != null) Object.Destroy(pair.Value.gameObject);
            }
        }

        // ---- the main-thread side ----

        /// <summary>Runs what the sockets queued; stops as soon as isMessageQueueRunning goes false.</summary>
        internal static void Pump()
        {
            for (int i = 0; i < pending.Count && isMessageQueueRunning;)
            {
                var p = pending[i];
                var view = FindView(p.View);
                if (view != null) { pending.RemoveAt(i); Deliver(view, p.Method, p.Args); }
                else if (Time.frameCount - p.Since > PendingFrames)
                {
                    pending.RemoveAt(i);
                    Debug.LogError("RPC " + p.Method + " dropped: no network view " + p.View);
                }
                else i++;
            }
            while (isMessageQueueRunning && events.TryDequeue(out var e))
            {
                if (e.Session != session) continue;
                try { Handle(e); }
                catch (Exception ex) { Engine.Fail("network", ex); }
            }
        }

        static void Handle(Event e)
        {
            var c = e.Conn;
            switch (e.Kind)
            {
                case Kind.Initialized: Engine.Broadcast("OnServerInitialized"); break;
                case Kind.Closed: Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected); break;
                case Kind.PlayerLeft: Engine.Broadcast("OnPlayerDisconnected", new NetworkPlayer(e.Arg)); break;
                case Kind.Failed:
                    if (peer != NetworkPeerType.Connecting) break;
                    Teardown(false);
                    Engine.Broadcast("OnFailedToConnect", (NetworkConnectionError)e.Arg);
                    break;
                case Kind.Joined:
                    if (c.closed) break;
                    c.announced = true;
                    Engine.Broadcast("OnPlayerConnected", new NetworkPlayer(c.player));
                    break;
                case Kind.Dropped:
                    if (c.closed) break;
                    if (isServer)
                    {
                        c.Close();
                        if (c.announced) Engine.Broadcast("OnPlayerDisconnected", new NetworkPlayer(c.player));
                    }
                    else if (c == server)
                    {
                        var was = peer;
                        Teardown(false);
                        if (was == NetworkPeerType.Connecting) Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
                        else Engine.Broadcast("OnDisconnectedFromServer", e.Arg == 1 ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
                    }
                    break;
                case Kind.Message:
                    if (!c.closed) Receive(c, e.Data);
                    break;
            }
        }

        static void Receive(Conn c, byte[] data)
        {
            var r = Reader(data);
            switch (r.ReadByte())
            {
                case Accept:
                    if (c != server || peer != NetworkPeerType.Connecting) break;
                    peer = NetworkPeerType.Client;
                    playerId = r.ReadInt32();
                    c.announced = true;
                    Engine.Broadcast("OnConnectedToServer");
                    break;
                case Refuse:
                    if (c != server) break;
                    Teardown(false);
                    Engine.Broadcast("OnFailedToConnect", (NetworkConnectionError)r.ReadInt32());
                    break;
                case Call:
                {
                    string key = r.ReadString(), name = r.ReadString();
                    var mode = (RPCMode)r.ReadByte();
                    r.ReadInt32();
                    var args = ReadArgs(r);
                    if (isServer && mode != RPCMode.Server)
                        Relay(c, data, mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered ? new Buffered(c.player, key, data, false) : null);
                    var view = FindView(key);
                    if (view != null) Deliver(view, name, args);
                    else if (!key.StartsWith("#")) pending.Add(new Pending(key, name, args, Time.frameCount));
                    break;
                }
                case Spawn:
                {
                    string prefab = r.ReadString();
                    var pos = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                    var rot = new Quaternion { x = r.ReadSingle(), y = r.ReadSingle(), z = r.ReadSingle(), w = r.ReadSingle() };
                    string id = r.ReadString();
                    int owner = r.ReadInt32();
                    if (isServer) Relay(c, data, new Buffered(owner, id, data, true));
                    var original = Engine.FindPrefab(prefab);
                    if (original == null) { Debug.LogError("Network.Instantiate: no prefab " + prefab); break; }
                    Engine.Clone(original, pos, rot, go => AssignViews(go, id, owner));
                    break;
                }
                case Kill:
                {
                    string key = r.ReadString();
                    if (isServer) { Relay(c, data, null); Unbuffer(key); }
                    var view = FindView(key);
                    if (key.StartsWith("#")) views.Remove(key);
                    if (view != null) Object.Destroy(view.gameObject);
                    break;
                }
                case KillOwner:
                    DestroyOwned(r.ReadInt32());
                    break;
            }
        }

        /// <summary>Closes the listener and connections and forgets the session's state.</summary>
        static void Teardown(bool abort)
        {
            bool wasServer = peer == NetworkPeerType.Server;
            lock (sync)
            {
                session++;
                listener?.Stop();
                listener = null;
                foreach (var c in clients) if (abort) c.Abort(); else c.Close();
                clients.Clear();
                if (server != null) { if (abort) server.Abort(); else server.Close(); }
                server = null;
                buffer.Clear();
                port = 0;
            }
            peer = NetworkPeerType.Disconnected;
            playerId = 0;
            nextPlayer = 1;
            viewCounter = 0;
            pending.Clear();
            views.Clear();
            if (wasServer) MasterServer.UnregisterHost();
        }

        static void Post(Kind kind, int arg = 0) => events.Enqueue(new Event(session, null, kind, null, arg));

        /// <summary>Closes everything without callbacks and clears all state (between tests).</summary>
        internal static void Reset()
        {
            Teardown(true);
            events.Clear();
            sendingDisabled.Clear();
            lock (sync) { maxConn = 0; incoming = ""; }
            nat = false;
            LevelPrefix = 0;
            test = null;
            isMessageQueueRunning = true;
        }

        // ---- wire format: a 4-byte length, then a kind byte and its fields ----

        static void Background(Action a) => new Thread(() => a()) { IsBackground = true }.Start();

        static BinaryReader Reader(byte[] data) => new BinaryReader(new MemoryStream(data));

        static byte[] Message(byte kind, Action<BinaryWriter> body)
        {
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms)) { w.Write(kind); body?.Invoke(w); }
            return ms.ToArray();
        }

        static void WriteArgs(BinaryWriter w, object[] args)
        {
            w.Write(args.Length);
            foreach (var a in args)
                switch (a)
                {
                    case null: w.Write('n'); break;
                    case int i: w.Write('i'); w.Write(i); break;
                    case float f: w.Write('f'); w.Write(f); break;
                    case double d: w.Write('d'); w.Write(d); break;
                    case long l: w.Write('l'); w.Write(l); break;
                    case bool b: w.Write('b'); w.Write(b); break;
                    case string s: w.Write('s'); w.Write(s); break;
                    case NetworkPlayer p: w.Write('p'); w.Write(p.id); break;
                    case Vector3 v: w.Write('v'); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
                    case Quaternion q: w.Write('q'); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
                    // Any other type throws here, including NetworkViewID, which Unity accepts as
                    // an RPC argument.
                    default: throw new ArgumentException("RPC argument of type " + a.GetType().Name + " cannot be sent");
                }
        }

        static object[] ReadArgs(BinaryReader r)
        {
            var args = new object[r.ReadInt32()];
            for (int i = 0; i < args.Length; i++)
                args[i] = r.ReadChar() switch
                {
                    'i' => r.ReadInt32(),
                    'f' => r.ReadSingle(),
                    'd' => r.ReadDouble(),
                    'l' => r.ReadInt64(),
                    'b' => r.ReadBoolean(),
                    's' => r.ReadString(),
                    'p' => new NetworkPlayer(r.ReadInt32()),
                    'v' => new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()),
                    'q' => new Quaternion { x = r.ReadSingle(), y = r.ReadSingle(), z = r.ReadSingle(), w = r.ReadSingle() },
                    _ => null,
                };
            return args;
        }
    }
}
