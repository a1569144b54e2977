/*
 * Draws the in-match HUD and holds it back until both players are ready. Start looks up the
 * PlayerInfo, the ConnectionHandler object and the Buttons component by name. While not ready,
 * Update disables the buttons on the level with index 5 until PlayerInfo reports ready, then
 * re-enables minion mode. OnGUI draws the info window every frame, the score and a last-minute
 * countdown once ready, a waiting window before that, and a disconnect prompt when PlayerInfo asks
 * for one. All reads of PlayerInfo and Buttons use run-time name lookup, so their member names
 * must match exactly.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GameInfo : MonoBehaviour
{
    public GUISkin mySkin;
    
    public GUIStyle bigSkin;
    
    private object chObj;
    
    private object playerInfo;
    
    private object buttons;
    
    /// <summary>
    /// Fed back through GUI.Window each frame; its width also places the right-aligned names label.
    /// </summary>
    private Rect gameInfoWindowRect;
    
    private bool ready;
    
    /// <summary>
    /// Seconds left in the match, recomputed by OnGUI as an untyped value and shared with
    /// gameInfoWindow.
    /// </summary>
    private object time;
    
    public GameInfo()
    {
        this.gameInfoWindowRect = new Rect(160, 440, 640, 50);
    }
    
    public void Start()
    {
        // GameObject.Find returns null for a missing name, so each of these objects must exist
        // when Start runs.
        this.playerInfo = GameObject.Find("Player").GetComponent("PlayerInfo");
        this.chObj = GameObject.Find("ConnectionHandler");
        this.buttons = GameObject.Find("Game Info").GetComponent("Buttons");
    }
    
    public void Update()
    {
        if (!this.ready)
        {
            // On level 5 the match waits for PlayerInfo.ready; on any other level ready is set on
            // the first frame.
            if (Application.loadedLevel == 5)
            {
                // The tutorial flag doubles as a guard, so disableAll runs once rather than every
                // frame while waiting.
                if (!RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(this.playerInfo, "ready")) && !RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(this.buttons, "tutorial")))
                {
                    RuntimeServices.SetProperty(this.buttons, "tutorial", true);
                    UnityRuntimeServices.Invoke(this.buttons, "disableAll", new object[]
                    {
                    }, typeof(MonoBehaviour));
                    return;
                }
                if (RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(this.playerInfo, "ready")))
                {
                    // Once ready is set, Update does nothing further, so this hand-back to
                    // minionMode happens once.
                    this.ready = true;
                    RuntimeServices.SetProperty(this.buttons, "minionMode", true);
                    RuntimeServices.SetProperty(this.buttons, "tutorial", false);
                    return;
                }
                return;
            }
            if (!this.ready)
            {
                this.ready = true;
                return;
            }
            return;
        }
    }
    
    public void OnGUI()
    {
        GUI.skin = this.mySkin;
        this.gameInfoWindowRect = GUI.Window(20, this.gameInfoWindowRect, new GUI.WindowFunction(this.gameInfoWindow), "Game Info");
        if (this.ready)
        {
            GUI.Label(new Rect(5, 5, 50, 50), UnityRuntimeServices.GetProperty(this.playerInfo, "passesPlayer").ToString(), this.bigSkin);
            GUI.Label(new Rect(45, 5, 40, 50), " : ", this.bigSkin);
            GUI.Label(new Rect(85, 5, 50, 50), UnityRuntimeServices.GetProperty(this.playerInfo, "passesEnemy").ToString(), this.bigSkin);
            // Remaining seconds are numberOfMinutes times 60 minus gameTime. With 5 minutes and
            // gameTime 250 this is 50, which is at most 60, so it is also shown in the large
            // style.
            this.time = UnityRuntimeServices.Invoke(typeof(UnityBuiltins), "parseInt", new object[]
            {
                RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(this.playerInfo, "numberOfMinutes"), 60), UnityRuntimeServices.GetProperty(this.playerInfo, "gameTime"))
            }, 
                typeof(MonoBehaviour));
            if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", this.time, 60)))
            {
                GUI.Label(new Rect(45, 60, 50, 50), this.time.ToString(), this.bigSkin);
            }
        }
        else
        {
            // Drawn without a title and centered horizontally by subtracting half its 300-pixel
            // width.
            GUI.Window(22, new Rect(Screen.width / 2 - 150, Screen.height / 2 - 130, 300, 60), new GUI.WindowFunction(this.WaitingWindow), string.Empty);
        }
        if (RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(this.playerInfo, "disconnectConfirmation")))
        {
            GUI.Window(21, new Rect(Screen.width / 2 - 110, Screen.height / 2 - 140, 220, 80), new GUI.WindowFunction(this.DisconnectWindow), "Exit");
            // Raised above the info window so the Yes and No buttons stay reachable.
            GUI.BringWindowToFront(21);
        }
    }
    
    public void gameInfoWindow(int windowID)
    {
        if (this.ready)
        {
            // Gold is formatted with two decimals, so 12.5 shows as Gold: 12.50.
            UnityRuntimeServices.Invoke(typeof(GUI), "Label", new object[]
            {
                new Rect(10, 20, 150, 25),
                RuntimeServices.InvokeBinaryOperator("op_Addition", "Gold: ", RuntimeServices.Invoke(UnityRuntimeServices.GetProperty(this.playerInfo, "playerPoints"), "ToString", new object[]
                {
                    "0.00"
                }))
            }, typeof(MonoBehaviour));
            string unit = "seconds";
            // Over a minute the value becomes whole minutes rounded up: 125 s gives 2+1 = 3
            // minutes and 120 s gives 1+1 = 2. This rewrites the shared time field, which OnGUI
            // recomputes before its next use.
            if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", this.time, 60)))
            {
                this.time = RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.Invoke(typeof(UnityBuiltins), "parseInt", new object[]
                {
                    RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeBinaryOperator("op_Subtraction", this.time, 1), 60f)
                }), 1);
                unit = "minutes";
                if (RuntimeServices.EqualityOperator(this.time, 1))
                {
                    unit = "minute";
                }
            }
            else
            {
                if (RuntimeServices.EqualityOperator(this.time, 1))
                {
                    unit = "second";
                }
            }
            UnityRuntimeServices.Invoke(typeof(GUI), "Label", new object[]
            {
                new Rect(115, 20, 300, 25),
                RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", this.time, " "), unit), " left.")
            }, typeof(MonoBehaviour));
            // GUI.skin is shared by every label drawn afterwards, so this alignment is set for one
            // label and restored right after. The rect starts at width minus 510, so in a 640-wide
            // window it ends 10 pixels from the right edge.
            GUI.skin.label.alignment = TextAnchor.UpperRight;
            UnityRuntimeServices.Invoke(typeof(GUI), "Label", new object[]
            {
                new Rect(this.gameInfoWindowRect.width - 510, 20, 500, 25),
                RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(this.playerInfo, "playerName"), " vs. "), UnityRuntimeServices.GetProperty(this.playerInfo, "opponentName"))
            }, typeof(MonoBehaviour));
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
            return;
        }
    }
    
    public void DisconnectWindow(int windowID)
    {
        GUI.skin.label.alignment = TextAnchor.UpperCenter;
        GUI.Label(new Rect(10, 20, 200, 25), "Are you sure?");
        GUI.skin.label.alignment = TextAnchor.UpperLeft;
        // Yes clears the prompt flag and resets the NetworkLevelLoad component on the
        // ConnectionHandler. It then leaves the network session and removes the host entry from
        // the master server list.
        if (GUI.Button(new Rect(20, 45, 80, 25), "Yes"))
        {
            RuntimeServices.SetProperty(this.playerInfo, "disconnectConfirmation", false);
            UnityRuntimeServices.Invoke(RuntimeServices.Invoke(this.chObj, "GetComponent", new object[]
            {
                "NetworkLevelLoad"
            }), "resetValues", new object[]
            {
            }, typeof(MonoBehaviour));
            Network.Disconnect();
            MasterServer.UnregisterHost();
        }
        // No only clears the flag, which stops OnGUI from drawing this window next frame.
        if (GUI.Button(new Rect(120, 45, 80, 25), "No"))
        {
            RuntimeServices.SetProperty(this.playerInfo, "disconnectConfirmation", false);
            return;
        }
    }
    
    public void WaitingWindow(int windowID)
    {
        GUI.skin.label.alignment = TextAnchor.UpperCenter;
        GUI.Label(new Rect(10, 20, 280, 25), "Waiting for second player...");
        GUI.skin.label.alignment = TextAnchor.UpperLeft;
    }
    
    public void Main()
    { }
}
