using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>Drives the game's shell in process, as a player would through the start command.</summary>
public class Driver
{
    readonly StringWriter output = new StringWriter();
    public readonly Shell Shell;

    public Driver(int port = 25002) { Shell = new Shell(output, 0, port); Run("frames 3"); }

    /// <summary>Runs shell commands and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        var start = output.GetStringBuilder().Length;
        foreach (var c in commands) Shell.Execute(c);
        return output.ToString().Substring(start);
    }

    public string Printed => output.ToString();
    public string Screen => GUI.Format(GUI.LastPass);
    public ConnectionHandler Handler => GameObject.Find("ConnectionHandler").GetComponent<ConnectionHandler>();
    public PlayerInfo Player => GameObject.Find("Player").GetComponent<PlayerInfo>();

    public GUIControl Control(string text) => GUI.LastPass.FirstOrDefault(c => c.Text == text);

    /// <summary>Holds mouse button 0 on a control for n frames.</summary>
    public void Hold(string text, int frames)
    {
        GUI.FindClickPoint(GUI.LastPass, text, 1, out var p);
        for (int i = 0; i < frames; i++) { Input.SetMousePosition(p.x, p.y); Input.PressMouse(0); Shell.Frame(); }
    }
}
