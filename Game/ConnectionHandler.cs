/*
 * Connects a browser game portal's JavaScript API to the game and runs a connection test once per
 * frame until it reaches a final result. Awake asks the page to load the portal API. Its callback
 * and a later login event both pass an "id|name|token" string to OnKongregateUserSignedIn, which
 * fills the player fields. Update keeps calling TestConnection until doneTesting is set, which
 * fixes useNat and the status texts. OnFailedToConnect raises a flag that OnGUI uses to draw a
 * modal popup until OK clears it.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class ConnectionHandler : UnityEngine.MonoBehaviour
{
    public UnityEngine.GUISkin mySkin;

    /// <summary>
    /// True only while a blocked public IP is being rechecked with the NAT test; it pairs with
    /// timer, the Time.time at which that recheck gives up.
    /// </summary>
    private bool probingPublicIP = false;
    private float timer = 0.0f;
    private string testStatus = "Connection test in progress...";
    public string testMessage = "Test in progress.";
    private string shouldEnableNatMessage = string.Empty;

    /// <summary>
    /// Starts as Undetermined and is overwritten by every TestConnection call.
    /// </summary>
    private UnityEngine.ConnectionTesterStatus connectionTestResult = UnityEngine.ConnectionTesterStatus.Undetermined;

    public string gameName = "You must change this";
    public int serverPort = 25002;
    public string matchName = "Test Game";

    public bool isKongregate = false;
    public int userId;
    public string playerNick = "Guest";
    public string gameAuthToken = string.Empty;
    public bool isGuest = true;

    public int playersNo = 1;
    public int terrainType = 1;

    public System.Boolean filterNATHosts;
    public System.Boolean doneTesting;
    public System.Boolean useNat;

    public int numberOfPasses = 10;
    public int numberOfMinutes = 10;

    public int isRanked = 1;

    public int activeWindow;
    public int linesToolbarInt;
    public int prevLinesToolbarInt;

    public bool toggle2lines = true;
    public bool toggle3lines;

    public bool prevToggle2lines;
    public bool prevToggle3lines;

    public bool toggleYes = true;
    public System.Boolean toggleNo;

    public bool prevToggleYes;
    public System.Boolean prevToggleNo;

    public int difficulty;
    public bool toggleEasy = true;
    public System.Boolean toggleMedium;
    public System.Boolean toggleHard;

    public bool prevToggleEasy;
    public bool prevToggleMedium;
    public bool prevToggleHard;

    public int[] easy = {15, 10};
    public int[] medium = {25, 20};
    public int[] hard = {35, 40};

    public virtual void Awake()
    {
        UnityEngine.Application.targetFrameRate = 30;
        // The page script runs only if the portal support object exists. The strings name this
        // object and its callback, so renaming either stops OnKongregateAPILoaded from being
        // called.
        UnityEngine.Application.ExternalEval(RuntimeServices.op_Addition(RuntimeServices.op_Addition("if(typeof(kongregateUnitySupport) != 'undefined'){", " kongregateUnitySupport.initAPI('ConnectionHandler', 'OnKongregateAPILoaded');"), "};"));
    }

    public virtual void OnKongregateAPILoaded(object userInfoString)
    {
        isKongregate = true;
        OnKongregateUserSignedIn(userInfoString);
        // A guest can still log in later, so a page-side login listener is added that sends the
        // new id, name and token, joined with '|', to OnKongregateUserSignedIn.
        if(isGuest)
        {
            UnityEngine.Application.ExternalEval(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("kongregate.services.addEventListener('login', function(){", "   var services = kongregate.services;"), "   var params=[services.getUserId(), services.getUsername(), services.getGameAuthToken()].join('|');"), "   kongregateUnitySupport.getUnityObject().SendMessage('ConnectionHandler', 'OnKongregateUserSignedIn', params);"), "});"));
        }
    }

    public virtual void OnKongregateUserSignedIn(object userInfoString)
    {
        // Expects "id|name|token", for example "123|Bob|abc" gives userId 123, playerNick "Bob",
        // gameAuthToken "abc" and isGuest false.
        object userInfo = UnityRuntimeServices.Invoke(userInfoString, "Split", new object[] { '|' }, typeof(UnityEngine.MonoBehaviour));
        userId = RuntimeServices.UnboxInt32(UnityRuntimeServices.Invoke(typeof(UnityBuiltins), "parseInt", new object[] { RuntimeServices.GetSlice(userInfo, string.Empty, new object[] { 0 }) }, typeof(UnityEngine.MonoBehaviour)));
        // An empty name field falls back to "Guest" rather than leaving an empty nickname.
        if(!RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(userInfo, string.Empty, new object[] { 1 }), string.Empty))
        {
            playerNick = (string)RuntimeServices.Coerce(RuntimeServices.GetSlice(userInfo, string.Empty, new object[] { 1 }), typeof(string));
        }else
        {
            playerNick = "Guest";
        }
        gameAuthToken = (string)RuntimeServices.Coerce(RuntimeServices.GetSlice(userInfo, string.Empty, new object[] { 2 }), typeof(string));
        // The id alone decides guest status: "0||" gives userId 0 and isGuest true.
        if(userId == 0)
        {
            isGuest = true;
        }else
        {
            isGuest = false;
        }
    }

    public virtual void Update()
    {
        // Retried every frame until a case in TestConnection sets doneTesting.
        if(!doneTesting)
        {
            TestConnection();
        }
    }

    public virtual void OnGUI()
    {
        UnityEngine.GUI.skin = mySkin;
        if(showConnectionFailure)
        {
            // A 220 by 80 window, centred horizontally and raised 140 pixels above centre; on an
            // 800 by 600 screen it sits at (290, 160).
            UnityEngine.GUI.Window(71, new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 110, UnityEngine.Screen.height / 2 - 140, 220, 80), ConnectionFailureWindow, "Connection Failure");
            // Called every frame while shown, so the popup stays above any other windows.
            UnityEngine.GUI.BringWindowToFront(71);
        }
    }

    public virtual void OnFailedToConnectToMasterServer(UnityEngine.NetworkConnectionError info)
    {
        UnityEngine.Debug.Log(info);
    }

    private bool showConnectionFailure = false;

    public virtual void OnFailedToConnect(UnityEngine.NetworkConnectionError info)
    {
        UnityEngine.Debug.Log(info);
        showConnectionFailure = true;
    }

    public virtual void ConnectionFailureWindow(int windowID)
    {
        // GUI.skin is the shared mySkin, so the centred alignment is set back to UpperLeft
        // afterwards to keep it from affecting other labels.
        UnityEngine.GUI.skin.label.alignment = UnityEngine.TextAnchor.UpperCenter;
        UnityEngine.GUI.Label(new UnityEngine.Rect(10, 20, 200, 25), "Try to choose different game.");
        UnityEngine.GUI.skin.label.alignment = UnityEngine.TextAnchor.UpperLeft;
        if(UnityEngine.GUI.Button(new UnityEngine.Rect(70, 45, 80, 25), "OK"))
        {
            showConnectionFailure = false;
        }
    }

    public virtual void TestConnection()
    {
        connectionTestResult = UnityEngine.Network.TestConnection();

        switch(connectionTestResult)
        {
        case UnityEngine.ConnectionTesterStatus.Error:
            testMessage = "Warning!\nCould not test your connection.";
            doneTesting = true;
            break;
        // No final result yet, so doneTesting stays false and Update runs the test again next
        // frame.
        case UnityEngine.ConnectionTesterStatus.Undetermined:
            testMessage = "Warning!\nCould not test your connection.";
            doneTesting = false;
            break;
        case UnityEngine.ConnectionTesterStatus.PublicIPIsConnectable:
            testMessage = "Full hosting capability.\nYou can create games.";
            useNat = false;
            doneTesting = true;
            break;
        case UnityEngine.ConnectionTesterStatus.PublicIPPortBlocked:
            testMessage = "You cannot create games.\nTry to open ports 25000-25010.";
            useNat = false;
            // First time this result appears, the NAT test is started and a 10-second deadline is
            // set. On later frames, if the result is still blocked after the deadline, NAT is
            // chosen. For example, first seen at time 3.0 gives a timer of 13.0, and a blocked
            // result at 13.1 ends testing with useNat true.
            if(!probingPublicIP)
            {
                connectionTestResult = UnityEngine.Network.TestConnectionNAT();
                probingPublicIP = true;
                testStatus = "Testing if blocked public IP can be circumvented";
                timer = (UnityEngine.Time.time + 10);
            }else
                if(UnityEngine.Time.time > timer)
            {
                probingPublicIP = false;
                useNat = true;
                doneTesting = true;
            }
            break;
        case UnityEngine.ConnectionTesterStatus.PublicIPNoServerStarted:
            testMessage = "You cannot create games.\nTry to open ports 25000-25010.";
            doneTesting = true;
            break;
        case UnityEngine.ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
            testMessage = "Limited hosting capabilities.\nYou can create games but not everyone will be able to connect.";
            useNat = true;
            doneTesting = true;
            break;
        case UnityEngine.ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
            testMessage = "Limited hosting capabilities.\nYou can create games but not everyone will be able to connect.";
            useNat = true;
            doneTesting = true;
            break;
        case UnityEngine.ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
        case UnityEngine.ConnectionTesterStatus.NATpunchthroughFullCone:
            testMessage = "Full hosting capability.\nYou can create games.";
            useNat = true;
            doneTesting = true;
            break;
        // Any other status leaves doneTesting as it was, so testing goes on.
        default:
            testMessage = "Warning!\nCould not test your connection.";
            break;
        }

        // The NAT message and final status are written only once the test has a final result, from
        // whatever useNat the chosen case left.
        if(doneTesting)
        {
            if(useNat)
            {
                shouldEnableNatMessage = RuntimeServices.op_Addition("When starting a server the NAT ", "punchthrough feature will be enabled.");
            }else
            {
                shouldEnableNatMessage = "NAT punchthrough not needed.";
            }
            testStatus = "Testing finished.";
        }
    }

    public virtual void Main()
    {
        // Keeps this component alive across scene loads so its login fields and test result stay
        // available.
        UnityEngine.Object.DontDestroyOnLoad(this);
    }
}
