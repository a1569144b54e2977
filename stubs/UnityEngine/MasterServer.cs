// Stand-in for the master server (the listing of hosted games), written from what the scripts
// call; it is not the real service. The listing is a folder of host files, one JSON file per
// hosting process: MASTER_SERVER_DIR, or "master-server" in the temp folder. The server keeps
// its file current while clients join and leave or maxConnections changes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class MasterServer
    {
        sealed class Entry
        {
            public int processId, port, connectedPlayers, playerLimit;
            public bool useNat;
            public string ip, gameType, gameName, comment;
        }

        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
        static readonly object sync = new object();
        static string[] registered;
        static HostData[] last = new HostData[0];

        /// <summary>Host side: the folder of host files.</summary>
        public static string Folder =>
            Environment.GetEnvironmentVariable("MASTER_SERVER_DIR") is string dir && dir.Length > 0
                ? dir : Path.Combine(Path.GetTempPath(), "master-server");

        static string OwnFile => Path.Combine(Folder, "host-" + Environment.ProcessId + ".json");

        public static void RegisterHost(string gameTypeName, string gameName, string comment)
        {
            if (!Network.isServer) { Debug.LogError("RegisterHost: the server is not initialized"); return; }
            lock (sync) registered = new[] { gameTypeName ?? "", gameName ?? "", comment ?? "" };
            Refresh();
        }

        /// <summary>Removes this process's host file; nothing happens when none is registered.</summary>
        public static void UnregisterHost()
        {
            lock (sync)
            {
                registered = null;
                try { File.Delete(OwnFile); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
        }

        /// <summary>Reads the hosts of that type whose process still runs; PollHostList returns them.</summary>
        public static void RequestHostList(string gameTypeName)
        {
            var hosts = new List<Entry>();
            string[] files;
            try { files = Directory.GetFiles(Folder, "host-*.json"); } catch (IOException) { files = new string[0]; }
            foreach (var file in files.OrderBy(f => f, StringComparer.Ordinal))
            {
                Entry e;
                try { e = JsonSerializer.Deserialize<Entry>(File.ReadAllText(file), json); }
                catch (Exception) { continue; }
                if (e == null || e.gameType != gameTypeName) continue;
                if (Running(e.processId)) hosts.Add(e);
                else try { File.Delete(file); } catch (Exception) { }
            }
            last = hosts.Select(e => new HostData
            {
                ip = new[] { e.ip }, port = e.port, useNat = e.useNat, gameType = e.gameType, gameName = e.gameName,
                comment = e.comment, connectedPlayers = e.connectedPlayers, playerLimit = e.playerLimit,
            }).ToArray();
        }

        public static HostData[] PollHostList() => last;

        static bool Running(int pid)
        {
            try { using var p = Process.GetProcessById(pid); return !p.HasExited; }
            catch (Exception) { return false; }
        }

        /// <summary>Rewrites this process's host file with the server's current counts.</summary>
        internal static void Refresh()
        {
            lock (sync)
            {
                // Counted inside the lock: socket threads refresh too, and a count taken before
                // another thread's write must not be written after it.
                var entry = new Entry
                {
                    processId = Environment.ProcessId, ip = "127.0.0.1", port = Network.ListenPort, useNat = Network.UseNat,
                    connectedPlayers = 1 + Network.ClientCount, playerLimit = Network.maxConnections + 1,
                };
                if (registered == null) return;
                entry.gameType = registered[0];
                entry.gameName = registered[1];
                entry.comment = registered[2];
                try
                {
                    Directory.CreateDirectory(Folder);
                    var temp = OwnFile + ".tmp";
                    File.WriteAllText(temp, JsonSerializer.Serialize(entry, json));
                    File.Move(temp, OwnFile, true);
                }
                catch (Exception e) { Debug.LogError("master server: " + e.Message); }
            }
        }

        /// <summary>Removes this process's host file and forgets the last list (between tests).</summary>
        internal static void Reset()
        {
            UnregisterHost();
            last = new HostData[0];
        }
    }
}
