// The start: loads level 0 and reads shell commands, one a line, from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs a text command language over the game. Each Execute call handles one line, and most
/// commands advance the engine by one or more frames. A command that completes prints the game
/// clock as "t=". The waitfor command and some failing commands (no control, no object, unknown
/// command) return before that line.
/// </summary>
public class Shell
{
    readonly TextWriter output;
    readonly float speed;
    readonly System.Diagnostics.Stopwatch pace = System.Diagnostics.Stopwatch.StartNew();
    /// <summary>
    /// Counts the frames paced so far, which together with the stopwatch gives the real time at
    /// which the next frame is due.
    /// </summary>
    long framesPaced;

    /// <summary>Resets the engine and the game's statics, then loads level 0.</summary>
    public Shell(TextWriter output, float speed = 0, int port = 25002)
    {
        this.output = output;
        this.speed = speed;
        // Engine.Reset clears only engine state, so the game's static counters and list are put
        // back by hand before level 0 is built.
        Engine.Reset();
        Engine.Out = output;
        Minion.id = 1;
        Minion.enemyMinionsCounter = new UnityScript.Lang.Array();
        Tower.tId = 0;
        Levels.Register();
        Engine.LoadLevel(0);
        // The port can only be set after LoadLevel(0), because the ConnectionHandler object exists
        // only once level 0's builder has run.
        GameObject.Find("ConnectionHandler").GetComponent<ConnectionHandler>().serverPort = port;
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one frame, paced at speed times real time (speed 0: flat out).</summary>
    public void Frame()
    {
        Engine.Frame();
        if (speed <= 0) return;
        framesPaced++;
        // The deadline is absolute rather than per frame, so a slow frame is made up later instead
        // of drifting. Say FrameLength is 0.02 and speed is 2: the 100th frame is due at 1000 ms,
        // and if 900 ms have passed it sleeps 100 ms.
        var due = framesPaced * Time.FrameLength / speed * 1000 - pace.ElapsedMilliseconds;
        if (due > 0) Thread.Sleep((int)due);
    }

    void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

    /// <summary>
    /// This matches substrings of any caption or window title in the last finished OnGUI pass, so
    /// new text shows only after a frame has run.
    /// </summary>
    bool Shows(string text) =>
        GUI.LastPass.Any(c => (c.Caption ?? "").Contains(text) || (c.Window ?? "").Contains(text));

    void Click(Vector2 point, int button)
    {
        Input.SetMousePosition(point.x, point.y);
        Input.PressMouse(button);
        Frame();
    }

    /// <summary>Runs one command line; false on quit.</summary>
    public bool Execute(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        // rest is everything after the command word with its inner spacing kept, unlike words.
        var rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "quit":
                return false;
            case "frames":
                Frames(int.Parse(words[1]));
                break;
            case "wait":
                // Seconds are rounded to whole frames; for example, 1 second at a FrameLength of
                // 0.02 gives 50 frames.
                Frames((int)Math.Round(F(words[1]) / Time.FrameLength));
                break;
            case "waitfor":
            {
                var limit = 30f;
                var text = rest;
                // With two or more words after the command, a numeric last word is taken as the
                // time limit in game seconds. For example, "waitfor Round 2" waits up to 2 s for
                // "Round", while "waitfor 2" looks for "2" for 30 s.
                if (words.Length > 2 && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out var s))
                {
                    limit = s;
                    text = rest.Substring(0, rest.Length - words[^1].Length).Trim();
                }
                var end = Time.time + limit;
                while (!Shows(text) && Time.time < end) Frame();
                output.WriteLine(Shows(text) ? "seen: " + text : "not seen: " + text);
                return true;
            }
            case "screen":
                output.Write(GUI.Format(GUI.LastPass));
                break;
            case "click":
            {
                // The whole rest is tried first. Only if nothing matches and the last word is an
                // integer is that word read as the 1-based match number, so "click OK 2" clicks
                // the second OK, while a control named "Level 2" still matches as a whole.
                var found = GUI.FindClickPoint(GUI.LastPass, rest, 1, out var point);
                if (!found && words.Length > 2 && int.TryParse(words[^1], out var n))
                    found = GUI.FindClickPoint(GUI.LastPass, rest.Substring(0, rest.Length - words[^1].Length).Trim(), n, out point);
                if (!found) { output.WriteLine("no control: " + rest); return true; }
                Click(point, 0);
                break;
            }
            case "mouse":
                Input.SetMousePosition(F(words[1]), F(words[2]));
                break;
            case "clickworld":
            {
                // This projects the ground point at height 10 to the screen. The y coordinate is
                // flipped because GUI coordinates run down from the top.
                var p = Camera.main.WorldToScreenPoint(new Vector3(F(words[1]), 10, F(words[2])));
                Click(new Vector2(p.x, Screen.height - p.y), words.Length > 3 && words[3] == "right" ? 1 : 0);
                break;
            }
            case "type":
                Input.Type(rest);
                Frame();
                break;
            case "key":
                Input.PressKey(rest);
                Frame();
                break;
            case "objects":
                foreach (var go in GameObject.FindGameObjectsWithTag(rest))
                    output.WriteLine(go.name + " " + go.transform.position);
                break;
            case "page":
            {
                var target = GameObject.Find(words[1]);
                if (target == null) { output.WriteLine("no object: " + words[1]); return true; }
                // Any words after the method name are joined with single spaces into one string
                // argument.
                if (words.Length > 3) target.SendMessage(words[2], string.Join(" ", words.Skip(3)));
                else target.SendMessage(words[2]);
                break;
            }
            default:
                output.WriteLine("unknown command: " + words[0]);
                return true;
        }
        output.WriteLine("t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
        return true;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        int port = 25002;
        float speed = 1;
        // The i + 1 bound means a flag given as the last argument, with no value, is ignored, as
        // are unknown arguments.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[++i]);
            else if (args[i] == "--speed") speed = float.Parse(args[++i], CultureInfo.InvariantCulture);
        }
        var output = Console.Out;
        var shell = new Shell(output, speed, port);
        // One frame runs before the first command so that Start has run and a GUI pass exists for
        // screen or click.
        shell.Frame();
        string line;
        while ((line = Console.ReadLine()) != null && shell.Execute(line)) output.Flush();
        Network.Disconnect();
        MasterServer.UnregisterHost();
    }
}
