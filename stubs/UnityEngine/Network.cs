// Stand-in for the game engine's networking (peers, views, RPCs and the connection test),
// written from what the scripts call; it is not the real engine.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine
{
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

    public struct NetworkPlayer
    {
        public int id;
        public NetworkPlayer(int id) { this.id = id; }
        public override string ToString() => id.ToString();
    }

    public class NetworkView : Behaviour
    {
        public int group;
        public bool isMine => throw new NotImplementedException();
        public void RPC(string name, RPCMode mode, params object[] args) => throw new NotImplementedException();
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
        static Task<ConnectionTesterStatus> test;

        public static NetworkPeerType peerType => NetworkPeerType.Disconnected;
        public static bool isServer => false;
        public static bool isClient => false;
        public static NetworkPlayer player => throw new NotImplementedException();
        public static NetworkPlayer[] connections => throw new NotImplementedException();
        public static int maxConnections;
        public static string incomingPassword = "";
        public static bool isMessageQueueRunning = true;

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) => throw new NotImplementedException();
        public static NetworkConnectionError Connect(string[] IPs, int remotePort, string password) => throw new NotImplementedException();
        public static NetworkConnectionError Connect(string IP, int remotePort, string password) => throw new NotImplementedException();
        public static void Disconnect() => throw new NotImplementedException();
        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) => throw new NotImplementedException();
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) => throw new NotImplementedException();
        public static void Destroy(GameObject gameObject) => throw new NotImplementedException();
        public static void RemoveRPCs(NetworkPlayer player) => throw new NotImplementedException();
        public static void DestroyPlayerObjects(NetworkPlayer player) => throw new NotImplementedException();
        public static void SetSendingEnabled(int group, bool enabled) => throw new NotImplementedException();
        public static void SetLevelPrefix(int prefix) => throw new NotImplementedException();

        /// <summary>Really tests that a listener on this machine can be reached; Undetermined until the try ends.</summary>
        public static ConnectionTesterStatus TestConnection()
        {
            test ??= Task.Run(() =>
            {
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
                    return ConnectionTesterStatus.PublicIPIsConnectable;
                }
                catch (SocketException) { return ConnectionTesterStatus.Error; }
            });
            return test.IsCompleted ? test.Result : ConnectionTesterStatus.Undetermined;
        }

        public static ConnectionTesterStatus TestConnectionNAT() => TestConnection();

        internal static void Pump() { }
        internal static void Reset() { test = null; isMessageQueueRunning = true; maxConnections = 0; incomingPassword = ""; }
    }

    public static class MasterServer
    {
        public static void RegisterHost(string gameTypeName, string gameName, string comment) => throw new NotImplementedException();
        public static void UnregisterHost() => throw new NotImplementedException();
        public static void RequestHostList(string gameTypeName) => throw new NotImplementedException();
        public static HostData[] PollHostList() => throw new NotImplementedException();
        internal static void Reset() { }
    }
}
