using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// One game started with the README's start command (`dotnet run --project Game --no-build --
/// --port N --speed 0`), driven through its shell on standard input and read on standard output.
/// </summary>
public sealed class GameProcess : IDisposable
{
    static readonly string[] LastLines = { "t=", "seen: ", "not seen: ", "no control: ", "unknown command: ", "no object: " };
    readonly Process process;
    readonly BlockingCollection<string> lines = new BlockingCollection<string>();
    readonly StringBuilder output = new StringBuilder(), errors = new StringBuilder(), transcript = new StringBuilder();
    public readonly string Name;
    public readonly int Port;

    public GameProcess(string name, string repo, string masterServerDir, int port)
    {
        Name = name;
        Port = port;
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        foreach (var a in new[] { "run", "--project", Path.Combine(repo, "Game"), "--no-build", "--", "--port", port.ToString(), "--speed", "0" })
            start.ArgumentList.Add(a);
        start.Environment["MASTER_SERVER_DIR"] = masterServerDir;
        process = new Process { StartInfo = start };
        process.OutputDataReceived += (_, e) =>
        {
            if (e.Data == null) { lines.CompleteAdding(); return; }
            lock (output) { output.AppendLine(e.Data); transcript.AppendLine(e.Data); }
            try { lines.Add(e.Data); } catch (InvalidOperationException) { }
        };
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (output) { errors.AppendLine(e.Data); transcript.AppendLine("stderr: " + e.Data); } };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    /// <summary>Everything printed on standard output so far.</summary>
    public string Output { get { lock (output) return output.ToString(); } }
    public string Errors { get { lock (output) return errors.ToString(); } }
    /// <summary>The end of the transcript without the steps' wait lines.</summary>
    string Tail
    {
        get
        {
            string t;
            lock (output) t = transcript.ToString();
            t = string.Join("\n", t.Split('\n').Where(l => !l.StartsWith("> wait") && !l.StartsWith("not seen: ") && !l.StartsWith("t=")));
            return t.Length > 8000 ? t.Substring(t.Length - 8000) : t;
        }
    }

    public void Send(string command)
    {
        lock (output) transcript.AppendLine("> " + command);
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
    }

    /// <summary>Reads the lines one command printed, up to its last line (t=..., seen: ..., no control: ...).</summary>
    public string Read()
    {
        var sb = new StringBuilder();
        while (true)
        {
            if (!lines.TryTake(out var line, TimeSpan.FromSeconds(60)))
                throw new Xunit.Sdk.XunitException(Name + (lines.IsCompleted ? ": the process ended" : ": no answer within 60 s") + "; transcript tail:\n" + Tail);
            sb.AppendLine(line);
            if (LastLines.Any(line.StartsWith)) return sb.ToString();
        }
    }

    /// <summary>Runs shell commands one after another (only this process runs frames) and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        var sb = new StringBuilder();
        foreach (var c in commands)
        {
            Send(c);
            var printed = Read();
            if (printed.Contains("no control: ") || printed.Contains("unknown command: ") || printed.Contains("no object: "))
                throw new Xunit.Sdk.XunitException(Name + ": " + c + " -> " + printed + "screen:\n" + Screen);
            sb.Append(printed);
        }
        return sb.ToString();
    }

    public string Screen { get { Send("screen"); return Read(); } }

    /// <summary>How many times a line was printed so far.</summary>
    public int Count(string line) => Output.Split('\n').Count(l => l.TrimEnd('\r') == line);

    public string Describe() => Name + " transcript tail:\n" + Tail;

    /// <summary>Ends the process at once (its sockets drop), as a crash or a closed window would.</summary>
    public void Kill()
    {
        try { process.Kill(true); process.WaitForExit(5000); } catch (Exception) { }
    }

    public void Dispose()
    {
        try
        {
            if (!process.HasExited)
            {
                process.StandardInput.Close();
                if (!process.WaitForExit(3000)) process.Kill(true);
            }
            process.WaitForExit(5000);
        }
        catch (Exception) { try { process.Kill(true); } catch (Exception) { } }
        process.Dispose();
    }
}

/// <summary>
/// Game processes that share a fresh MASTER_SERVER_DIR, each on a free port. Frames run only on
/// command, so both sides are kept running together in short steps while they talk.
/// </summary>
public sealed class Session : IDisposable
{
    static readonly string Repo = FindRepo();
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "mp-test-" + Guid.NewGuid().ToString("N"));
    public readonly GameProcess[] Games;

    public Session(int count = 2)
    {
        Directory.CreateDirectory(Folder);
        var ports = FreePorts(count);
        Games = new GameProcess[count];
        try
        {
            for (int i = 0; i < count; i++) Games[i] = new GameProcess(i == 0 ? "host" : "client" + (count > 2 ? i.ToString() : ""), Repo, Folder, ports[i]);
            foreach (var g in Games) g.Run("frames 3");
        }
        catch { Dispose(); throw; }
    }

    public GameProcess Host => Games[0];
    public GameProcess Client => Games[1];

    static string FindRepo()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "Game.sln"))) return dir.FullName;
        throw new InvalidOperationException("Game.sln not found above " + AppContext.BaseDirectory);
    }

    /// <summary>Ports the OS hands out as free (all held at once, so they differ).</summary>
    static int[] FreePorts(int n)
    {
        var listeners = Enumerable.Range(0, n).Select(_ => new TcpListener(IPAddress.Loopback, 0)).ToList();
        listeners.ForEach(l => l.Start());
        var ports = listeners.Select(l => ((IPEndPoint)l.LocalEndpoint).Port).ToArray();
        listeners.ForEach(l => l.Stop());
        return ports;
    }

    /// <summary>Every live process runs the same command at once; returns what each printed.</summary>
    string[] All(Func<GameProcess, string> command)
    {
        var live = Games.Where(g => !Dead.Contains(g)).ToList();
        foreach (var g in live) g.Send(command(g));
        var answers = new string[Games.Length];
        foreach (var g in live) answers[Array.IndexOf(Games, g)] = g.Read();
        return answers;
    }

    static string Num(double d) => d.ToString(System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>Processes killed on purpose, left out of the steps.</summary>
    public readonly HashSet<GameProcess> Dead = new HashSet<GameProcess>();

    /// <summary>Runs seconds of game time on every process, together, in steps.</summary>
    public void Wait(double seconds, double step = 0.1)
    {
        for (double t = 0; t < seconds - 1e-6; t += step) All(_ => "wait " + Num(step));
    }

    /// <summary>
    /// Sockets work in real time while frames run flat out, so every wait for something lasts at
    /// least this long in real time as well as its game seconds (a loaded machine is slow to wake them).
    /// </summary>
    static readonly TimeSpan RealTimeFloor = TimeSpan.FromSeconds(5);

    /// <summary>Runs `waitfor TEXT step` on g while the others run `wait step`, until g shows the text.</summary>
    public bool Until(GameProcess g, string text, double seconds = 10, double step = 0.1)
    {
        var watch = Stopwatch.StartNew();
        for (double t = 0; t < seconds || watch.Elapsed < RealTimeFloor; t += step)
        {
            var answers = All(p => p == g ? "waitfor " + text + " " + Num(step) : "wait " + Num(step));
            if (answers[Array.IndexOf(Games, g)].Contains("seen: " + text) && !answers[Array.IndexOf(Games, g)].Contains("not seen: ")) return true;
        }
        return false;
    }

    /// <summary>As Until, failing the test with g's screen and transcript when the text does not show.</summary>
    public void Expect(GameProcess g, string text, double seconds = 10, double step = 0.1)
    {
        if (!Until(g, text, seconds, step))
            throw new Xunit.Sdk.XunitException(g.Name + " never showed \"" + text + "\"; screen:\n" + g.Screen
                + string.Join("\n", Games.Select(p => p.Describe())));
    }

    /// <summary>Runs every process in steps of 0.1 s until the condition holds (checked between steps).</summary>
    public void Eventually(string what, Func<bool> condition, double seconds = 5)
    {
        var watch = Stopwatch.StartNew();
        for (double t = 0; !condition(); t += 0.1)
        {
            if (t >= seconds && watch.Elapsed >= RealTimeFloor)
                throw new Xunit.Sdk.XunitException("never: " + what + "\n" + string.Join("\n", Games.Where(g => !Dead.Contains(g)).Select(g => g.Name + " screen:\n" + g.Screen)));
            Wait(0.1);
        }
    }

    /// <summary>The host files in the shared master server folder, as parsed JSON.</summary>
    public List<JsonElement> HostFiles() =>
        Directory.GetFiles(Folder, "host-*.json").Select(f => JsonDocument.Parse(File.ReadAllText(f)).RootElement).ToList();

    public void AssertNoErrors()
    {
        foreach (var g in Games)
        {
            Assert.False(g.Output.Contains("error: "), g.Name + " printed an error:\n" + g.Describe());
            Assert.True(g.Errors.Trim().Length == 0, g.Name + " wrote to standard error:\n" + g.Errors);
        }
    }

    public void Dispose()
    {
        foreach (var g in Games) g?.Dispose();
        try { Directory.Delete(Folder, true); } catch (Exception) { }
    }
}

public class MultiplayerTests
{
    const string Bob = "page ConnectionHandler OnKongregateAPILoaded 123|Bob|abc";
    const string Ann = "page ConnectionHandler OnKongregateAPILoaded 456|Ann|xyz";

    /// <summary>Multiplayer screen with the connection test done (Start Server needs it).</summary>
    static void OpenMultiplayer(GameProcess g) => g.Run("click Multiplayer", "waitfor Full hosting capability. 5", "frames 11");

    /// <summary>Both signed in (Bob hosts, Ann joins), the host starts a server, the client connects: both in the lobby.</summary>
    static Session Lobby(params string[] hostSetup)
    {
        var s = new Session();
        try
        {
            s.Host.Run(Bob);
            s.Client.Run(Ann);
            OpenMultiplayer(s.Host);
            s.Host.Run(hostSetup);
            s.Host.Run("click Start Server", "waitfor Waiting for second player... 1");
            OpenMultiplayer(s.Client);
            s.Client.Run("click Refresh", "frames 1", "click Connect");
            s.Expect(s.Host, "Opponent: Ann");
            s.Expect(s.Client, "Opponent: Bob");
            return s;
        }
        catch { s.Dispose(); throw; }
    }

    /// <summary>From the lobby, the host starts the game and both pass the ready handshake.</summary>
    static Session Match(params string[] hostSetup)
    {
        var s = Lobby(hostSetup);
        try
        {
            s.Host.Run("click Start Game");
            s.Expect(s.Host, "left.", 10);
            s.Expect(s.Client, "left.", 10);
            return s;
        }
        catch { s.Dispose(); throw; }
    }

    /// <summary>Asserts every text is on the screen, printing the whole screen when one is not.</summary>
    static void Shows(string screen, params string[] texts)
    {
        foreach (var t in texts) Assert.True(screen.Contains(t), "\"" + t + "\" is not on the screen:\n" + screen);
    }

    static void Lacks(string screen, params string[] texts)
    {
        foreach (var t in texts) Assert.False(screen.Contains(t), "\"" + t + "\" is on the screen:\n" + screen);
    }

    static string Gold(string screen) => Regex.Match(screen, "Gold: ([0-9.]+)").Groups[1].Value;

    /// <summary>The big passes counters: "own : enemy".</summary>
    static string Passes(string screen) =>
        Regex.Match(screen, "Label \"(\\d+)\" \\(5,5,50,50\\)").Groups[1].Value + ":" + Regex.Match(screen, "Label \"(\\d+)\" \\(85,5,50,50\\)").Groups[1].Value;

    static string[] Objects(GameProcess g, string tag) =>
        g.Run("objects " + tag).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("t=")).ToArray();

    /// <summary>The results window's rows: name, passes, gold, released, killed, built, upgrades (own, enemy).</summary>
    static string Stats(string screen)
    {
        var start = screen.IndexOf("[Game Results]", StringComparison.Ordinal);
        Assert.True(start >= 0, screen);
        var values = Regex.Matches(screen.Substring(start), "Label \"([^\"]*)\" \\((180|420),").Select(m => m.Groups[1].Value);
        return string.Join(" ", values);
    }

    [Fact]
    public void J6_HostCreatesAGameListedWithItsCommentAndWaitsInTheLobby()
    {
        using var s = new Session();
        OpenMultiplayer(s.Host);
        var screen = s.Host.Screen;
        // A guest's ranked choice is forced to No and greyed out.
        Shows(screen, "Toggle \"[ ] Yes\" (530,410,40,25) disabled");
        Shows(screen, "Toggle \"[x] No\" (580,410,40,25) disabled");
        s.Host.Run("click Yes", "frames 2");
        Shows(s.Host.Screen, "Toggle \"[x] No\"");
        s.Host.Run("click Test Game", "type Duel", "click [ ] 3", "frames 2", "click +10", "frames 11", "click -10 2", "frames 11");
        screen = s.Host.Screen;
        Shows(screen, "TextField \"Duel\"");
        Shows(screen, "Toggle \"[x] 3\"");
        Shows(screen, "Label \"20\" (260,480,25,25)");
        Shows(screen, "Label \"5\" (515,480,25,25)");

        s.Host.Run("click Start Server");
        Assert.Contains("seen", s.Host.Run("waitfor Waiting for second player... 1"));
        Shows(s.Host.Screen, "[Lobby]");
        var host = Assert.Single(s.HostFiles());
        Assert.Equal("1:Guest:20:5:0", host.GetProperty("comment").GetString());
        Assert.Equal("Duel", host.GetProperty("gameName").GetString());
        Assert.EndsWith("3", host.GetProperty("gameType").GetString());
        Assert.Equal(s.Host.Port, host.GetProperty("port").GetInt32());
        Assert.Equal((1, 2), (host.GetProperty("connectedPlayers").GetInt32(), host.GetProperty("playerLimit").GetInt32()));

        // The other process reads it back under the 3-lane tab.
        OpenMultiplayer(s.Client);
        s.Client.Run("click 3 lanes", "frames 2");
        screen = s.Client.Screen;
        foreach (var text in new[] { "Players: 1/2", "Duel", "Host (guest): Guest", "Passes: 20, Minutes: 5", "Not Ranked", "Button \"Connect\"" })
            Shows(screen, text);
        s.AssertNoErrors();
    }

    [Fact]
    public void J7_JoinListsTheHostOnItsLaneTabAndConnectEntersTheLobby()
    {
        using var s = new Session();
        s.Host.Run(Bob);
        s.Client.Run(Ann);
        OpenMultiplayer(s.Host);
        s.Host.Run("click Start Server", "waitfor Waiting for second player... 1");
        // Another program listed under the same type, with a comment not in the game's form, is left out.
        var other = Path.Combine(s.Folder, "host-other.json");
        File.WriteAllText(other, File.ReadAllText(Directory.GetFiles(s.Folder, "host-*.json").Single()).Replace("0:Bob:10:10:1", "1.0").Replace("Test Game", "Other Game"));
        OpenMultiplayer(s.Client);
        s.Client.Run("click Refresh", "frames 1");
        var screen = s.Client.Screen;
        foreach (var text in new[] { "Players: 1/2", "Test Game", "Host: Bob", "Passes: 10, Minutes: 10", "Label \"Ranked\"", "Button \"Connect\"" })
            Shows(screen, text);
        Lacks(screen, "Other Game");
        File.Delete(other);
        s.Client.Run("click 3 lanes", "frames 2");
        Shows(s.Client.Screen, "There are currently no games available.");
        s.Client.Run("click 2 lanes", "frames 2", "click Connect");
        s.Expect(s.Client, "Waiting for host to accept the game...");
        Shows(s.Client.Screen, "[Lobby]");
        s.Expect(s.Host, "Kick Out Opponent");
        s.Eventually("the listing counting 2 players", () => Assert.Single(s.HostFiles()).GetProperty("connectedPlayers").GetInt32() == 2);
        s.AssertNoErrors();
    }

    [Fact]
    public void J8_LobbyExchangesNicksKicksLeavesAndStartsTheGame()
    {
        using var s = Lobby();
        void Rejoin()
        {
            // The listing may still count the last opponent for a moment: refresh until it has room.
            s.Eventually("the host listed with room", () => s.Client.Run("click Refresh", "frames 1", "screen").Contains("Players: 1/2"));
            s.Client.Run("click Connect");
            s.Expect(s.Host, "Opponent: Ann");
            s.Expect(s.Client, "Opponent: Bob");
        }
        // Kick: the client goes back to the menu, the host waits again.
        s.Host.Run("click Kick Out Opponent");
        s.Expect(s.Client, "Join Game");
        s.Expect(s.Host, "Waiting for second player...");
        Rejoin();
        // The client leaves.
        s.Client.Run("click Leave Lobby");
        s.Expect(s.Client, "Join Game");
        s.Expect(s.Host, "Waiting for second player...");
        Rejoin();
        // The host leaves: both back in the menu, the listing gone.
        s.Host.Run("click Leave Lobby");
        s.Expect(s.Host, "Create Game");
        s.Expect(s.Client, "Join Game");
        Assert.Empty(s.HostFiles());
        s.Host.Run("frames 11", "click Start Server", "waitfor Waiting for second player... 1");
        Rejoin();
        s.Host.Run("click Start Game");
        s.Expect(s.Host, "Towers");
        s.Expect(s.Client, "Towers");
        Shows(s.Client.Screen, "[Game Info]");
        s.AssertNoErrors();
    }

    [Fact]
    public void J9_TowersAndMinionsOfOneSideAppearOnTheOtherAsTheEnemysAndFight()
    {
        using var s = Match();
        // The host's tower shows on the client, which pays nothing for it.
        s.Host.Run("key q", "clickworld 40 150", "frames 1");
        Assert.Equal("140.00", Gold(s.Host.Screen));
        s.Eventually("the host's tower on the client", () => Objects(s.Client, "Tower").Length == 1);
        Assert.Equal(new[] { "Balanced Tower (40.0, 10.0, 150.0)" }, Objects(s.Client, "Tower"));
        s.Wait(1);
        Assert.Equal("200.00", Gold(s.Client.Screen));
        // The client builds on its own side only: the host's side is refused.
        s.Client.Run("key q", "clickworld 40 100", "frames 1", "clickworld 160 150", "frames 1");
        s.Eventually("the client's tower on the host", () => Objects(s.Host, "Tower").Length == 2);
        s.Wait(1);
        Assert.Equal(2, Objects(s.Host, "Tower").Length);
        Assert.Equal(2, Objects(s.Client, "Tower").Length);
        Assert.Equal("140.00", Gold(s.Client.Screen));

        // Three Scouts a side (16 s to make), sent on the top lane against each other.
        s.Host.Run("key a", "key a", "key a");
        s.Client.Run("key a", "key a", "key a");
        s.Wait(16.5);
        s.Host.Run("click Scout", "click Scout", "click Scout");
        s.Client.Run("click Scout 2", "click Scout 2", "click Scout 2");
        s.Eventually("six minions on both sides", () => Objects(s.Host, "Minion").Length == 6 && Objects(s.Client, "Minion").Length == 6);
        // Each side counts only its own minions on its lane boxes; the other's are the enemy's.
        var hostScreen = s.Host.Screen;
        Shows(hostScreen, "Box \"3/12\" (20,200,58,17)", "Box \"0/12\" (100,320,58,17)");
        Assert.Equal("146.00", Gold(hostScreen));
        Shows(s.Client.Screen, "Box \"3/12\" (100,320,58,17)");

        // They meet, fight and pass or die; both sides end with the same passes, mirrored.
        s.Eventually("all minions gone", () => Objects(s.Host, "Minion").Length + Objects(s.Client, "Minion").Length == 0, 40);
        s.Wait(1);
        string host = s.Host.Screen, client = s.Client.Screen;
        var hp = Passes(host).Split(':');
        Assert.Equal(hp[1] + ":" + hp[0], Passes(client));
        // Not all six passed: kills happened, and kills pay gold on top of the 6 for sending.
        Assert.True(int.Parse(hp[0]) + int.Parse(hp[1]) < 6, host);
        Assert.True(float.Parse(Gold(host), System.Globalization.CultureInfo.InvariantCulture)
            + float.Parse(Gold(client), System.Globalization.CultureInfo.InvariantCulture) > 292f, host + client);
        s.AssertNoErrors();
    }

    [Fact]
    public void J10_MatchEndShowsEachSideItsResultsAndRankedPointsOnce()
    {
        // 5 passes, 5 minutes; the host builds a tower off the lanes, the client's 5 Scouts pass.
        using var s = Match("click -10", "frames 11", "click -10 2", "frames 11");
        s.Host.Run("key q", "clickworld 40 100", "frames 1", "click Upgrade (24)");
        s.Client.Run("key a", "key a", "key a", "key a", "key a");
        s.Wait(16.5);
        s.Client.Run("click Scout", "click Scout", "click Scout", "click Scout", "click Scout");
        s.Expect(s.Host, "Game Results", 40, 0.5);
        s.Expect(s.Client, "Game Results", 5);
        s.Wait(1);
        string host = s.Host.Screen, client = s.Client.Screen;
        // Names, passes, gold, released, killed, built, upgrades: the client's are the host's swapped.
        Assert.Equal("Bob Ann 0 5 0.00 10.00 0 5 0 0 1 0 1 0", Stats(host));
        Assert.Equal("Ann Bob 5 0 10.00 0.00 5 0 0 0 0 1 0 1", Stats(client));
        Shows(host, "You lost!");
        Shows(host, "You have received 25 points.");
        Shows(client, "You won!");
        Shows(client, "You have received 100 points.");
        foreach (var (g, points, passes, gold, released, towers) in new[] { (s.Host, 25, 0, 0, 0, 1), (s.Client, 100, 5, 10, 5, 0) })
        {
            Assert.Equal(1, g.Count("page: kongregate.stats.submit(\"Summoners Ranking\", -50)"));
            Assert.Equal(1, g.Count($"page: kongregate.stats.submit(\"Summoners Ranking\", {points})"));
            Assert.Equal(1, g.Count($"page: kongregate.stats.submit(\"Minions Passes\", {passes})"));
            Assert.Equal(1, g.Count($"page: kongregate.stats.submit(\"Earned Gold\", {gold})"));
            Assert.Equal(1, g.Count($"page: kongregate.stats.submit(\"Released Minions\", {released})"));
            Assert.Equal(1, g.Count("page: kongregate.stats.submit(\"Killed Minions\", 0)"));
            Assert.Equal(1, g.Count($"page: kongregate.stats.submit(\"Built Towers\", {towers})"));
            Assert.Equal(1, g.Count($"page: kongregate.stats.submit(\"Towers Upgrades\", {towers})"));
        }
        // Exit on each side returns it to the menu; the other keeps its results.
        s.Host.Run("click Exit");
        s.Expect(s.Host, "Create Game");
        Shows(s.Client.Screen, "[Game Results]");
        s.Client.Run("click Exit");
        s.Expect(s.Client, "Join Game");
        Assert.Empty(s.HostFiles());
        s.AssertNoErrors();
    }

    [Fact]
    public void J11_ExitAreYouSureYesLeavesAndTheOtherSideIsToldWithRankedPoints()
    {
        using var s = Match();
        s.Host.Run("click Exit", "frames 1");
        Shows(s.Host.Screen, "Are you sure?");
        s.Host.Run("click No", "frames 1");
        Lacks(s.Host.Screen, "Are you sure?");
        s.Host.Run("click Exit", "frames 1", "click Yes");
        s.Expect(s.Host, "Create Game");
        s.Expect(s.Client, "Second player has disconnected.");
        s.Wait(1);
        var client = s.Client.Screen;
        Shows(client, "[Game Results]");
        Shows(client, "You have received 50 points.");
        Assert.Equal(1, s.Client.Count("page: kongregate.stats.submit(\"Summoners Ranking\", 50)"));
        Assert.Equal(0, s.Host.Count("page: kongregate.stats.submit(\"Summoners Ranking\", 50)"));
        Assert.Empty(s.HostFiles());
        s.Client.Run("click Exit");
        s.Expect(s.Client, "Join Game");
        s.AssertNoErrors();
    }

    [Fact]
    public void HostCommentCarriesTheRankedFlagAndGuestsSeeOnlyUnrankedHosts()
    {
        using var s = new Session();
        s.Host.Run(Bob);
        OpenMultiplayer(s.Host);
        s.Host.Run("click Start Server", "waitfor Waiting for second player... 1");
        Assert.Equal("0:Bob:10:10:1", Assert.Single(s.HostFiles()).GetProperty("comment").GetString());
        // A guest does not see the ranked game.
        OpenMultiplayer(s.Client);
        s.Client.Run("click Refresh", "frames 1");
        var screen = s.Client.Screen;
        foreach (var text in new[] { "Host: Bob", "Players: 1/2", "Button \"Connect\"" })
            Lacks(screen, text);

        // The host comes back unranked: the guest sees it, with no guest mark on a signed-in host.
        s.Host.Run("click Leave Lobby");
        s.Expect(s.Host, "Create Game");
        s.Host.Run("click [ ] No", "frames 2", "click Start Server", "waitfor Waiting for second player... 1");
        Assert.Equal("0:Bob:10:10:0", Assert.Single(s.HostFiles()).GetProperty("comment").GetString());
        // No Refresh this time: the list is read again by itself once 2 s of real time have passed.
        System.Threading.Thread.Sleep(2100);
        s.Client.Run("frames 1");
        screen = s.Client.Screen;
        Shows(screen, "Label \"Host: Bob\"");
        Shows(screen, "Not Ranked");
        Shows(screen, "Button \"Connect\"");
        s.AssertNoErrors();
    }

    [Fact]
    public void FullServerAndWrongPasswordShowTheConnectionFailurePopupUntilOk()
    {
        using var s = new Session(3);
        GameProcess host = s.Games[0], first = s.Games[1], late = s.Games[2];
        OpenMultiplayer(host);
        host.Run("click Start Server", "waitfor Waiting for second player... 1");
        // The late client reads the list while there is room; the first client then takes the slot.
        OpenMultiplayer(first);
        OpenMultiplayer(late);
        late.Run("click Refresh", "frames 1");
        Shows(late.Screen, "Players: 1/2");
        first.Run("click Connect");
        var watch = Stopwatch.StartNew();
        while (s.HostFiles().Single().GetProperty("connectedPlayers").GetInt32() < 2 && watch.ElapsedMilliseconds < 5000)
            System.Threading.Thread.Sleep(20);
        late.Run("click Connect");
        s.Expect(late, "Connection Failure");
        Assert.Contains("log: TooManyConnectedPlayers", late.Output);
        Shows(late.Screen, "Try to choose different game.");
        late.Run("click OK", "frames 1");
        Lacks(late.Screen, "Connection Failure");

        // A server with another password (a training game here), listed as a multiplayer game.
        first.Run("click Leave Lobby");
        s.Expect(first, "Main Menu");
        first.Run("click Main Menu", "frames 1", "click Training", "frames 1", "click Start Training", "frames 2");
        var training = s.HostFiles().Single(h => h.GetProperty("gameType").GetString().EndsWith("_training"));
        var gameType = training.GetProperty("gameType").GetString().Replace("_training", "2");
        File.WriteAllText(Path.Combine(s.Folder, "host-0-other.json"), JsonSerializer.Serialize(new
        {
            processId = training.GetProperty("processId").GetInt32(), port = training.GetProperty("port").GetInt32(),
            connectedPlayers = 1, playerLimit = 2, useNat = false, ip = "127.0.0.1", gameType, gameName = "Other Game", comment = "0:Eve:10:10:0",
        }));
        late.Run("click Refresh", "frames 1");
        Shows(late.Screen, "Host: Eve");
        late.Run("click Connect");
        s.Expect(late, "Connection Failure");
        Assert.Contains("log: InvalidPassword", late.Output);
        late.Run("click OK", "frames 1");
        Lacks(late.Screen, "Connection Failure");

        // The menu is still usable: the real game (room again) takes the late client in.
        s.Eventually("the real game listed with room again", () => Regex.Matches(late.Run("click Refresh", "frames 1", "screen"), "Button \"Connect\"").Count == 2);
        late.Run("click Connect 2");
        s.Expect(late, "Opponent: Guest");
        s.Expect(host, "Opponent: Guest");
        s.AssertNoErrors();
    }

    [Fact]
    public void ReadyHandshakeHoldsTheHostUntilTheClientAnswersThenBothClocksRunToTheTimeEnd()
    {
        using var s = Lobby("click -10 2", "frames 11");
        s.Host.Run("click Start Game");
        // The client runs no frames: the host waits, its buttons off and no clock.
        var host = s.Host.Run("wait 3", "screen");
        Shows(host, "Waiting for second player...");
        Shows(host, "Button \"Balanced Tower\" (15,460,60,60) disabled");
        Lacks(host, "left.");
        s.Expect(s.Client, "left.", 5);
        s.Expect(s.Host, "left.", 5);
        Lacks(s.Host.Screen, "Waiting for second player...");
        Shows(s.Host.Screen.Replace("\r", ""), "Button \"Balanced Tower\" (15,460,60,60)\n");
        // Both clocks count down the 5-minute match together, to its end: a draw at 0 : 0. (Frames
        // run flat out, so a message late by real milliseconds is late by game seconds: the checks
        // sit mid-minute, 90 s and 270 s in, where the client's clock may lag the host's a little.)
        s.Wait(90, 0.5);
        Shows(s.Host.Screen, "4 minutes left.");
        Shows(s.Client.Screen, "4 minutes left.");
        s.Wait(180, 0.5);
        Shows(s.Host.Screen, "seconds left.");
        Shows(s.Client.Screen, "seconds left.");
        s.Expect(s.Host, "Game Results", 70, 1);
        s.Expect(s.Client, "Game Results", 5);
        foreach (var g in s.Games)
        {
            Shows(g.Screen, "Draw!", "You have received 50 points.");
            Assert.Equal(1, g.Count("page: kongregate.stats.submit(\"Summoners Ranking\", 50)"));
        }
        s.AssertNoErrors();
    }

    [Fact]
    public void ClientPointsFollowTheServersTallyThroughBuildUpgradeSendMinionUpgradeAndSale()
    {
        using var s = Match();
        // Each step's price is taken locally and by the server from its tally of the client's
        // points, which it sends back; the shown gold stays the same after the server's answer.
        s.Client.Run("key a", "key q", "clickworld 160 150", "frames 1");
        s.Eventually("the client's tower on the host", () => Objects(s.Host, "Tower").Length == 1);
        s.Wait(1);
        Assert.Equal("140.00", Gold(s.Client.Screen));
        s.Client.Run("click Upgrade (24)", "frames 1");
        s.Wait(1);
        Assert.Equal("116.00", Gold(s.Client.Screen));
        Shows(s.Client.Screen, "Level: 2");
        // The Scout pays 2 for sending; the server counts it for the client too.
        s.Wait(15);
        s.Client.Run("click Scout");
        s.Wait(1);
        Assert.Equal("118.00", Gold(s.Client.Screen));
        // A manual Scout upgrade costs 80 on both tallies.
        s.Client.Run("click U / P / G / R / A / D / E");
        s.Wait(1);
        Assert.Equal("38.00", Gold(s.Client.Screen));
        // A sale is the server's to make: it adds half the tower's cost (84 / 2) to its tally of the
        // client's points and sends the total back, which also removes the tower on both sides.
        s.Client.Run("clickworld 160 150", "frames 1", "click Sell for 42");
        s.Eventually("the tower sold on both sides", () => Objects(s.Client, "Tower").Length + Objects(s.Host, "Tower").Length == 0);
        Assert.True("80.00" == Gold(s.Client.Screen), "gold after the sale:\n" + s.Client.Describe() + "\n" + s.Host.Describe());
        Assert.Equal("200.00", Gold(s.Host.Screen));
        s.AssertNoErrors();
    }

    [Fact]
    public void ClientThatDropsMidMatchLeavesTheHostTheDisconnectNoticeAndPointsOnce()
    {
        using var s = Match();
        s.Host.Run("key q", "clickworld 40 150", "frames 1");
        s.Client.Run("key q", "clickworld 160 150", "frames 1");
        s.Eventually("both towers on the host", () => Objects(s.Host, "Tower").Length == 2);
        s.Client.Kill();
        s.Dead.Add(s.Client);
        s.Expect(s.Host, "Second player has disconnected.", 5);
        s.Host.Run("wait 1");
        var host = s.Host.Screen;
        Shows(host, "You have received 50 points.");
        Assert.Equal(1, s.Host.Count("page: kongregate.stats.submit(\"Summoners Ranking\", 50)"));
        // The host goes back to the menu and can host again.
        s.Host.Run("click Exit");
        s.Expect(s.Host, "Create Game");
        Assert.Empty(s.HostFiles());
        s.Host.Run("frames 11", "click Start Server", "waitfor Waiting for second player... 1");
        Assert.Single(s.HostFiles());
        Assert.False(s.Host.Output.Contains("error: "), s.Host.Describe());
    }
}
