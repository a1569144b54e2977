using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tutorial (J14), walked through the shell as a new user would.</summary>
public class TutorialTests
{
    const int Port = 25150;

    static Minion[] Minions(int player) =>
        GameObject.FindGameObjectsWithTag("Minion").Select(g => g.GetComponent<Minion>()).Where(m => m.playerId == player).ToArray();

    static int OnLane(int player, int lane) => Minions(player).Count(m => (int)m.lineNo == lane);

    /// <summary>The tutorial window's title, or null while it is hidden.</summary>
    static string Step() =>
        GUI.LastPass.Where(c => c.Kind == "Window" && c.Caption.StartsWith("Tutorial - Step")).Select(c => c.Caption).SingleOrDefault();

    /// <summary>The captions of every enabled button on the screen, sorted.</summary>
    static string[] Enabled() =>
        GUI.LastPass.Where(c => c.Kind == "Button" && c.Enabled).Select(c => c.Text).OrderBy(t => t, StringComparer.Ordinal).ToArray();

    static bool InTutorialWindow(string text) =>
        GUI.LastPass.Any(c => c.Text == text && c.Window != null && c.Window.StartsWith("Tutorial - Step"));

    static Driver StartTutorial()
    {
        var d = new Driver(Port);
        d.Run("click Tutorial", "frames 2", "click Start Tutorial", "frames 3");
        return d;
    }

    /// <summary>Runs frames until the screen shows the step (at most limit game seconds); returns its time.</summary>
    static float RunUntil(Driver d, string step, float limit, Action eachFrame = null)
    {
        var end = Time.time + limit;
        while (Step() != step && Time.time < end) { d.Shell.Frame(); eachFrame?.Invoke(); }
        Assert.Equal(step, Step());
        return Time.time;
    }

    /// <summary>From the start of the tutorial to step 12 (send the minions): the tower at the given spot, the Scouts queued and ready.</summary>
    static void ToSendStep(Driver d, string towerSpot, int scouts)
    {
        for (int i = 0; i < 4; i++) d.Run("click Next Step", "frames 1");
        d.Run("key q", "clickworld " + towerSpot, "frames 1");
        RunUntil(d, "Tutorial - Step 6", 30);
        d.Run("click Next Step", "frames 1", "clickworld " + towerSpot, "frames 1", "click Upgrade (24)", "frames 1");
        d.Run("click Next Step", "frames 1", "click Next Step", "frames 1");
        for (int i = 0; i < scouts; i++) d.Run("key a");
        RunUntil(d, "Tutorial - Step 11", 20);
        d.Run("click Next Step", "frames 5");
        Assert.Equal("Tutorial - Step 12", Step());
        Assert.Equal(scouts, (int)GameObject.Find("Minion Spawn").GetComponent<MinionSpawn>().availableMinions[0]);
    }

    [Fact]
    public void J14_TheTutorialWalksItsSeventeenStepsAndExitsToTheMenu()
    {
        var d = StartTutorial();
        Assert.Equal(4, Application.loadedLevel);
        Assert.Contains("Label \"Gold: 90.00\"", d.Screen);
        Assert.Contains("Label \"Guest vs. Tutor\"", d.Screen);
        Assert.Equal("Tutorial - Step 1", Step());
        Assert.Equal(new[] { "Exit", "Next Step" }, Enabled()); // Exit: the Minions window's leave-the-game button

        for (int s = 2; s <= 5; s++)
        {
            d.Run("click Next Step", "frames 1");
            Assert.Equal("Tutorial - Step " + s, Step());
        }

        // Step 5: only the basic tower can be chosen, and there is no Next Step.
        Assert.Equal(new[] { "Balanced Tower", "Exit" }, Enabled());
        d.Run("click Balanced Tower", "frames 1", "clickworld 40 160", "frames 1");
        var tower = GameObject.FindGameObjectsWithTag("Tower").Single();
        Assert.Equal((40f, 160f), ((float)Math.Round(tower.transform.position.x), (float)Math.Round(tower.transform.position.z)));
        Assert.Contains("Label \"Gold: 30.00\"", d.Screen);
        Assert.Null(Step()); // the window steps aside while the tutor's Scouts come

        var scouts = new Dictionary<Minion, float>();
        RunUntil(d, "Tutorial - Step 6", 40, () =>
        {
            foreach (var m in Minions(2).Where(m => !scouts.ContainsKey(m))) scouts[m] = Time.time;
        });
        Assert.Equal(3, scouts.Count);
        Assert.All(scouts.Keys, m => Assert.Equal(0, (int)m.lineNo));
        var times = scouts.Values.OrderBy(t => t).ToArray();
        Assert.InRange(times[1] - times[0], 1, 1.1);
        Assert.InRange(times[2] - times[1], 1, 1.1);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Minion")); // the step ends when all three are gone
        Assert.Equal(3, d.Player.passesEnemy + d.Player.minionsKilledPlayer);

        // Step 7: upgrade the tower (click it, then its first level); no Next Step.
        d.Run("click Next Step", "frames 1");
        Assert.Equal("Tutorial - Step 7", Step());
        Assert.False(InTutorialWindow("Next Step"));
        d.Run("wait 2");
        Assert.Equal("Tutorial - Step 7", Step());
        d.Run("clickworld 40 160", "frames 1", "click Upgrade (24)", "frames 1");
        Assert.Equal("Tutorial - Step 8", Step());
        Assert.Equal(0, tower.GetComponent<Tower>().towerAttr.levelId);
        Assert.Contains("Label \"Gold: 6.00\"", d.Screen);

        // Step 10: queue Scouts; it ends when one is ready.
        d.Run("click Next Step", "frames 1", "click Next Step", "frames 1");
        Assert.Equal("Tutorial - Step 10", Step());
        Assert.False(InTutorialWindow("Next Step"));
        Assert.Equal(new[] { "Exit", "Scout" }, Enabled());
        d.Run("key a", "key a", "key a");
        var queued = Time.time;
        Assert.InRange(RunUntil(d, "Tutorial - Step 11", 20) - queued, 15.9, 16.1);

        // Step 12: send them with a lane button; the tutor answers; the step ends 12 s after the first answer.
        d.Run("click Next Step", "frames 2");
        Assert.Equal("Tutorial - Step 12", Step());
        Assert.False(InTutorialWindow("Next Step"));
        Assert.Equal(new[] { "Exit", "Scout", "Scout", "Scout" }, Enabled()); // the two lane buttons and the queue button
        d.Run("click Scout");
        Assert.Equal(1, OnLane(1, 0));
        float answered = 0;
        var step13 = RunUntil(d, "Tutorial - Step 13", 20, () =>
        {
            if (answered == 0 && Minions(2).Length > 0) answered = Time.time;
        });
        Assert.True(answered > 0);
        Assert.InRange(step13 - answered, 12, 12.1);

        for (int s = 14; s <= 17; s++)
        {
            Assert.True(InTutorialWindow("Next Step"));
            d.Run("click Next Step", "frames 1");
            Assert.Equal("Tutorial - Step " + s, Step());
        }
        Assert.False(InTutorialWindow("Next Step"));
        Assert.True(InTutorialWindow("Exit"));
        Assert.DoesNotContain("Balanced Tower", Enabled());
        Assert.DoesNotContain("Scout", Enabled());

        d.Run("click Exit 2", "frames 3"); // the first Exit is the Minions window's
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
        Assert.Contains("Button \"Start Tutorial\"", d.Screen);

        d.Run("click Main Menu", "frames 2", "click Training", "frames 2", "click Start Training", "frames 3");
        Assert.Equal(3, Application.loadedLevel);
        Assert.Contains("Label \"Gold: 200.00\"", d.Screen);
        Assert.Contains("Label \"Guest vs. Computer\"", d.Screen);
        Assert.Contains("Balanced Tower", Enabled());
        Assert.Contains("Scout", Enabled());
        Assert.Null(Step());
        d.Run("wait 3");
        Assert.Empty(Engine.Errors);
        Assert.DoesNotContain("error:", d.Printed);
    }

    [Fact]
    public void TheTutorAnswersOnALaneWhereThePlayerHasMoreMinionsAndNotOnEqualCounts()
    {
        var d = StartTutorial();
        ToSendStep(d, "40 100", 4); // the tower between the lanes, out of their reach
        Assert.Empty(GameObject.FindGameObjectsWithTag("Minion"));

        d.Run("click Scout", "click Scout", "frames 1"); // two on the top lane (the first lane button)
        Assert.Equal((2, 1, 0), (OnLane(1, 0), OnLane(2, 0), OnLane(2, 2)));
        d.Run("wait 1.2"); // one answer a second while the player has more
        Assert.Equal((2, 0), (OnLane(2, 0), OnLane(2, 2)));
        d.Run("wait 2"); // 2 against 2: no answer
        Assert.Equal((2, 0), (OnLane(2, 0), OnLane(2, 2)));

        d.Run("click Scout 2", "wait 1.2"); // one on the bottom lane (the second lane button)
        Assert.Equal((1, 2, 1), (OnLane(1, 2), OnLane(2, 0), OnLane(2, 2)));
        d.Run("wait 2"); // equal on both lanes: no answer
        Assert.Equal((2, 1), (OnLane(2, 0), OnLane(2, 2)));
        Assert.Equal((3, 3), (Minions(1).Length, Minions(2).Length)); // none has met another yet
        Assert.Empty(Engine.Errors);
    }
}
