/*
 * Builds a fresh Driver for each test, steps the game through shell commands (click, key,
 * clickworld, wait, frames, waitfor), then checks scene objects found by name or tag and the
 * controls drawn in the last GUI pass. The helpers all read whatever scene the newest Driver
 * loaded, so they only make sense after Start or a Driver has reached the game level (loadedLevel
 * 3). Every test ends by asserting that Engine.Errors is empty, so any logged engine error fails
 * it. Level 1 is the main menu throughout.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Training, single player and leaving them (J12, J13, J15), and the game rules they rest on.</summary>
public class GameTests
{
    /// <summary>From the main menu: opens a menu window, sets one option there, starts the game; the computer's dice are seeded.</summary>
    static Driver Start(string window, string option, string start)
    {
        // Every test uses the same port. The Driver constructor has already run three frames, so
        // the seed covers only the random draws made from here on.
        var d = new Driver(25140);
        UnityEngine.Random.InitState(1);
        d.Run("click " + window, "frames 2");
        // A null option runs one frame instead of a click, which leaves the window's default
        // selected (for Single Player that is easy).
        d.Run(option == null ? "frames 1" : "click " + option, "frames 2");
        d.Run("click " + start, "frames 3");
        return d;
    }

    /// <summary>
    /// playerId 1 is the human side, since SendScout picks from Minions(1). playerId 2 is the
    /// computer. The query is rebuilt on every call, so it reflects the current frame.
    /// </summary>
    static Minion[] Minions(int player) =>
        GameObject.FindGameObjectsWithTag("Minion").Select(g => g.GetComponent<Minion>()).Where(m => m.playerId == player).ToArray();

    static Tower[] Towers(int player) =>
        GameObject.FindGameObjectsWithTag("Tower").Select(g => g.GetComponent<Tower>()).Where(t => t.playerId == player).ToArray();

    /// <summary>
    /// These are the shared type records that sent minions copy from. Changing or upgrading one
    /// affects later minions of that type, not ones already sent.
    /// </summary>
    static MinionAttributes MinionType(int i) => (MinionAttributes)GameObject.Find("Minion Spawn").GetComponent<MinionTypes>().minions[i];

    /// <summary>
    /// First throws when no such control was drawn in the last pass, so a missing button fails the
    /// test. Driver.Control would return null instead.
    /// </summary>
    static GUIControl InWindow(string window, string text) => GUI.LastPass.First(c => c.Window == window && c.Text == text);

    /// <summary>Queues one Scout (key a), waits its create time and sends it on the top lane.</summary>
    static Minion SendScout(Driver d)
    {
        // The wait covers one create time. The frame after the click lets the minion appear. Last
        // throws if player 1 has no minion.
        d.Run("key a", "wait 16.2", "click Scout", "frames 1");
        return Minions(1).Last();
    }

    [Fact]
    public void J13_TrainingOnThreeLanesAgainstTheComputer()
    {
        var d = new Driver(25140);
        UnityEngine.Random.InitState(1);
        // The "[ ] 3" checkbox selects three lanes, which is checked below through
        // TerrainInfo.lines.
        d.Run("click Training", "frames 2", "click [ ] 3", "frames 11");
        // The assert shows the count starts at 10: 10 + 5 × 10 = 60.
        for (int i = 0; i < 5; i++) d.Run("click +10", "frames 11"); // passes: the computer must not win within this test
        Assert.Equal(60, d.Handler.numberOfPasses);
        d.Run("click Start Training", "frames 3");
        Assert.Equal((3, 3), (Application.loadedLevel, GameObject.Find("Terrain").GetComponent<TerrainInfo>().lines));
        foreach (var corner in new[] { new Vector3(0, 10, 0), new Vector3(200, 10, 0), new Vector3(0, 10, 200), new Vector3(200, 10, 200) })
        {
            // z > 0 means the corner is in front of the camera. The x and y bounds are the 800×600
            // screen.
            var p = Camera.main.WorldToScreenPoint(corner); // the start view shows the whole field
            Assert.True(p.x >= 0 && p.x <= 800 && p.y >= 0 && p.y <= 600 && p.z > 0, p.ToString());
        }
        Assert.Contains("Label \"Gold: 200.00\"", d.Screen);
        Assert.Contains("Label \"Guest vs. Computer\"", d.Screen);
        Assert.Contains("minutes left.", d.Screen);
        // Gold goes from 200 to 140, so the q tower costs 60.
        d.Run("key q", "clickworld 40 108");
        Assert.Contains("Label \"Gold: 140.00\"", d.Screen);

        var mine = SendScout(d);
        Assert.Equal(0, (int)mine.lineNo);
        var camera = Camera.main.GetComponent<CameraMinionMode>();
        var at = mine.transform.position;
        // Invariant formatting keeps '.' as the decimal point whatever the test machine's culture.
        // The wait lets the camera move to the minion.
        d.Run("click Minion Mode", "frames 1", FormattableString.Invariant($"clickworld {at.x} {at.z}"), "wait 2");
        Assert.Equal((2, mine.transform), (camera.minionMode, camera.target));
        Assert.InRange(Vector3.Distance(camera.transform.position, mine.transform.position), 5, 60);
        d.Run("click Exit Minion Mode", "frames 1");
        // Leaving minion mode puts the camera back at this fixed start position rather than where
        // it was.
        Assert.Equal((0, new Vector3(-15, 140, -32)), (camera.minionMode, camera.transform.position));

        // After 80 s the player still has only the one tower. The computer has built only on its
        // own half, x 120 to 200.
        d.Run("wait 80");
        Assert.Single(Towers(1));
        Assert.NotEmpty(Towers(2));
        Assert.All(Towers(2), t => Assert.InRange(t.transform.position.x, 120, 200));
        Assert.True(d.Player.towersBuildEnemy > 0 && d.Player.minionsProducedEnemy > 0);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J12_SinglePlayerEndsInResultsWithTheScoreAndANewGameStarts()
    {
        var d = new Driver(25140);
        // Hands ConnectionHandler a login string. After that, the game's stats calls show up in
        // the printed output as "page:" lines, which are checked after the match.
        d.Run("page ConnectionHandler OnKongregateAPILoaded 5|Ann|t", "click Single Player", "frames 2");
        // The loop ends on hard, so the game starts with difficultyLevel 2, 35 passes and 40
        // minutes.
        foreach (var (option, passes, minutes) in new[] { ("easy", "15", "10"), ("medium", "25", "20"), ("hard", "35", "40") })
        {
            if (option != "easy") d.Run("click " + option, "frames 2");
            Assert.Contains("Label \"" + passes + "\"", d.Screen);
            Assert.Contains("Label \"" + minutes + "\"", d.Screen);
        }
        d.Run("click Start Game", "frames 3");
        var p = d.Player;
        Assert.Equal((3, 2, 35, 40), (Application.loadedLevel, p.difficultyLevel, p.numberOfPasses, p.numberOfMinutes));
        // Set on the live PlayerInfo after the start, so only the match length changes while the
        // difficulty stays hard.
        p.numberOfMinutes = 1; // the match ends by time after a minute
        SendScout(d);
        // waitfor prints "seen" once the Game Results window is drawn within 60 s.
        Assert.Contains("seen", d.Run("waitfor Game Results 60", "frames 3"));
        Assert.Equal(0, p.timeLeft);
        // Worked example: with no passes on either side and 2 gold earned, (0 + 35 − 0 + 1) × 2 ×
        // 3 = 216.
        var expected = (int)((p.passesPlayer + 35 - p.passesEnemy + 1) * p.goldEarnedPlayer * 3);
        Assert.Contains("Label \"Your final score is " + expected + " points.\"", d.Screen);
        Assert.Contains(p.passesPlayer > p.passesEnemy ? "You won!" : p.passesPlayer < p.passesEnemy ? "You lost!" : "Draw!", d.Screen);
        // Single requires exactly one such line, so the score is submitted once, under the
        // two-lane category.
        Assert.Single(d.Printed.Split('\n'), l => l == "page: kongregate.stats.submit(\"Single Player - 2 Lanes\", " + expected + ")");
        Assert.Single(d.Printed.Split('\n'), l => l.StartsWith("page: kongregate.stats.submit(\"Earned Gold\""));
        d.Run("click Exit", "frames 3");
        Assert.Equal(1, Application.loadedLevel);
        Assert.Contains("[Single Player]", d.Screen);
        // The score screen leads back to the menu with the Single Player window open. A new start
        // begins again at 200 gold, so nothing carries over from the match.
        d.Run("click Start Game", "frames 3");
        Assert.Equal(3, Application.loadedLevel);
        Assert.Contains("Label \"Gold: 200.00\"", d.Screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J15_ExitAsksNoKeepsPlayingYesGoesToTheMainMenu()
    {
        // Both modes run in one test, each with its own Driver on the same port. This works only
        // because the previous run has left the network disconnected.
        foreach (var (window, start) in new[] { ("Training", "Start Training"), ("Single Player", "Start Game") })
        {
            var d = Start(window, null, start);
            d.Run("click Exit", "frames 1");
            Assert.Contains("Label \"Are you sure?\"", d.Screen);
            // The wait lets play go on for a moment, to show that No leaves the game running on
            // level 3.
            d.Run("click No", "wait 2");
            Assert.DoesNotContain("Are you sure?", d.Screen);
            Assert.Equal(3, Application.loadedLevel);
            d.Run("click Exit", "frames 1", "click Yes", "frames 3");
            Assert.Equal(1, Application.loadedLevel);
            Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void TowersGoOnlyOnTheOwnSideAwayFromOtherTowersAndWhileTheGoldLasts()
    {
        var d = Start("Training", null, "Start Training");
        d.Run("key q");
        // None of these six clicks places a tower. The q selection survives the failures, since
        // the next click at 40 100 builds without pressing q again.
        foreach (var spot in new[] { "100 100", "150 100", "90 100", "4 100", "40 10", "40 190" })
            d.Run("clickworld " + spot);
        Assert.Empty(Towers(1));
        // The points at 35 100 and 40 96 lie 5 and 4 units from the first tower and are refused.
        // The point 50 100, 10 units away, succeeds next.
        d.Run("clickworld 40 100", "key q", "clickworld 35 100", "clickworld 40 96");
        Assert.Single(Towers(1));
        d.Run("clickworld 50 100", "key q", "clickworld 40 140");
        Assert.Equal(3, Towers(1).Length);
        // Three q towers at 60 each: 200 − 180 = 20, which is too little for any tower button.
        Assert.Equal(20, d.Player.playerPoints);
        Assert.All(GUI.LastPass.Where(c => c.Window == "Towers" && c.Kind == "Button"), c => Assert.False(c.Enabled));
        // The same kind of spot now fails for lack of gold alone.
        d.Run("key q", "clickworld 40 170");
        Assert.Equal(3, Towers(1).Length);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TowerUpgradesFollowTheTreeAtTheirPricesAndSellingGivesHalfOfAllSpent()
    {
        var d = Start("Training", null, "Start Training");
        // The w tower costs 40: 200 − 40 = 160.
        d.Run("key w", "clickworld 40 100");
        Assert.Equal(160, d.Player.playerPoints);
        Assert.Equal(new[] { "Upgrade (25)" }, GUI.LastPass.Where(c => c.Window == "Fast Tower" && c.Kind == "Button" && c.Text.StartsWith("Upgrade")).Select(c => c.Text));
        d.Run("click Upgrade (25)", "frames 1");
        var tower = Towers(1).Single().towerAttr;
        // The rounding absorbs float error in shotSpeed. levelId 0 is the first node reached in
        // the upgrade tree.
        Assert.Equal((135f, 0, 1.7, 16f, 12.5f), (d.Player.playerPoints, tower.levelId, Math.Round(tower.shotSpeed, 3), tower.shotPower, tower.shotRange));
        Assert.Contains("Label \"Level: 2\"", d.Screen);
        Assert.Contains("Label \"Shot Power: 16.0\"", d.Screen);
        // Two equally priced buttons are the two branches after level 2. Clicking by text picks
        // the first one drawn, which is the poison branch.
        Assert.Equal(2, GUI.LastPass.Count(c => c.Window == "Fast Tower" && c.Text == "Upgrade (35)"));
        d.Run("click Upgrade (35)", "frames 1");
        Assert.Equal((100f, 1, 20f, 3f), (d.Player.playerPoints, tower.levelId, tower.poison[0], tower.poison[1]));
        Assert.Contains("Label \"Poison: (20% ,3s)", d.Screen);
        Assert.Contains("Button \"Upgrade (35)\"", d.Screen);
        // Total spent is 40 + 25 + 35 = 100, so selling returns 50: 100 + 50 = 150.
        d.Run("click Sell for 50", "frames 1");
        Assert.Empty(Towers(1));
        Assert.Equal(150, d.Player.playerPoints);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AtMostEightQueuedSixteenWaitingAndTwelveOnALane()
    {
        var d = Start("Training", null, "Start Training");
        var spawn = GameObject.Find("Minion Spawn").GetComponent<MinionSpawn>();
        // Ten presses queue only eight. With none available yet, the Scout button is disabled.
        for (int i = 0; i < 10; i++) d.Run("key a");
        Assert.Equal(8, spawn.minionsQueue.length);
        Assert.False(InWindow("Minions", "Scout").Enabled);
        d.Run("wait 16.2");
        for (int i = 0; i < 10; i++) d.Run("key a");
        // After one create time all eight queued Scouts are available together. Ten more presses
        // refill the queue to eight.
        Assert.Equal((8, 8), ((int)spawn.availableMinions[0], spawn.minionsQueue.length));
        d.Run("wait 16.2", "key a");
        // The second eight join the first, making 16. The extra key press adds nothing, because
        // waiting is full.
        Assert.Equal((16, 0), ((int)spawn.availableMinions[0], spawn.minionsQueue.length));
        Assert.False(InWindow("Minions", "Scout").Enabled);
        for (int i = 0; i < 13; i++) d.Run("click Scout");
        // Only 12 of the 13 clicks send a Scout onto lane 0, leaving 16 − 12 = 4 waiting.
        Assert.Equal(12, Minions(1).Count(m => (int)m.lineNo == 0));
        Assert.Equal(4, (int)spawn.availableMinions[0]);
        Assert.Contains("Box \"12/12\"", d.Screen);
        Assert.False(d.Control("Scout").Enabled);
        // Queueing costs nothing here. Each Scout sent pays 2: 200 + 12 × 2 = 224.
        Assert.Equal(224, d.Player.playerPoints);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DamageUsesTheBetterOfArmourRatioAndFlatArmourWithSplashSharePoisonCutAndAtLeastOne()
    {
        var d = Start("Training", null, "Start Training");
        var m = SendScout(d);
        var a = m.minionAttr;
        var cannon = (TowerAttributes)GameObject.Find("Tower Spawn").GetComponent<TowerTypes>().towers[3];
        // Working on a copy keeps the cannon type itself unchanged for the rest of the game.
        var shot = cannon.getCopy();
        (a.lifePoints, a.armorPoints, shot.shotPower) = (1000, 50, 40);
        m.towerHit(shot, -1); // 40 less 50/(50+50) of it = 20; flat 40 - 50 is less
        // The hit takes the larger of the two reductions. The ratio leaves 20 and the flat one
        // leaves −10, so 20 comes off: 1000 − 20 = 980.
        Assert.Equal(980, a.lifePoints, 3);
        (a.armorPoints, shot.shotPower) = (10, 100);
        m.towerHit(shot, -1); // ratio 83.3 against flat 90
        // With armour 10 and power 100, the larger result is the flat 90: 980 − 90 = 890.
        Assert.Equal(890, a.lifePoints, 3);
        shot.splashDamage = 50;
        m.towerHit(shot, 0); // the splash's second target takes its share
        Assert.Equal(845, a.lifePoints, 3);
        shot.armorPiercing = 7;
        m.towerHit(shot, 1);
        // Armour piercing 7 lowers the minion's armour from 10 to 3 as well as dealing damage.
        Assert.Equal((755f, 3f), (a.lifePoints, a.armorPoints));
        var grunt = MinionType(1).getCopy(); // shot power 28
        a.armorPoints = 50;
        m.minionHit(grunt, 25); // 28 cut by its 25% poison = 21, less 14 for armour
        Assert.Equal(748, a.lifePoints, 3);
        m.minionHit(grunt, 60);
        // 60% poison cuts 28 to 11.2. Armour takes most of that, and the floor of one point leaves
        // 748 − 1 = 747.
        Assert.Equal(747, a.lifePoints, 3);

        m.applySlowdown(25, 2);
        m.applySlowdown(10, 5); // weaker: ignored
        Assert.Equal((25f, 2f), (m.slowdown, m.slowdownTime));
        m.applySlowdown(30, 1);
        Assert.Equal((30f, 1f), (m.slowdown, m.slowdownTime));
        m.applyPoison(20, 3);
        m.applyPoison(10, 9);
        Assert.Equal((20f, 3f), (m.poison, m.poisonTime));
        m.applyPoison(20, 1); // as strong: replaces and restarts
        Assert.Equal((20f, 1f), (m.poison, m.poisonTime));
        d.Run("wait 1.1");
        // Both effects had 1 s left, so after 1.1 s both are cleared.
        Assert.Equal((0f, 0f), (m.slowdown, m.poison));

        // A splash shot whose second target is gone hits the first once and goes.
        var first = SendScout(d);
        var splash = (Transform)UnityEngine.Object.Instantiate(cannon.towerPrefab.GetComponent<Tower>().shot, first.transform.position, Quaternion.identity);
        // The shot is aimed from the first Scout toward m, and m is destroyed before the shot
        // arrives.
        splash.GetComponent<Shot>().initializeSplashShotTower(first.gameObject, m.gameObject, shot);
        UnityEngine.Object.Destroy(m.gameObject);
        (first.minionAttr.lifePoints, first.minionAttr.armorPoints) = (1000, 0);
        d.Run("frames 30");
        Assert.True(splash == null);
        // A shot power of 100 against 0 armour takes exactly 100 off, once.
        Assert.Equal(900, first.minionAttr.lifePoints, 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EveryFifthSentOfATypeUpgradesAllTypesAndManualUpgradesCostMoreEachTime()
    {
        var d = Start("Training", null, "Start Training");
        for (int i = 0; i < 6; i++) d.Run("key a");
        d.Run("wait 16.2");
        // The first four Scouts sent leave the type records unchanged.
        for (int i = 0; i < 4; i++) d.Run("click Scout");
        Assert.Equal(6f, MinionType(1).minionSpeed);
        d.Run("click Scout", "frames 1"); // the fifth Scout: every type gets the Scout upgrade
        // Each type gains its own step, scaled by a ratio of two of its values. For the first type
        // that is 11.5 + 3 × 0.06 × 21.5 / 11.5.
        Assert.Equal(11.5f + 3 * 0.06f * 21.5f / 11.5f, MinionType(0).minionSpeed, 4);
        Assert.Equal(6f + 3 * 0.09f * 16f / 6f, MinionType(1).minionSpeed, 4);
        Assert.Equal(16f + 0.5f * 0.9f * 46f / 16f, MinionType(2).armorPoints, 4);
        Assert.Equal(26f * (1 - 1.5f * 0.004f), MinionType(3).createTime, 4);
        d.Run("click Scout", "frames 1");
        Assert.Equal(MinionType(0).minionSpeed, Minions(1).Last().minionAttr.minionSpeed);
        // A minion copies the type's values when it is sent. The first Scout left before the
        // upgrade and keeps 11.5.
        Assert.Equal(11.5f, Minions(1).First().minionAttr.minionSpeed);
        Assert.Equal(6f + 3 * 0.09f * 16f / 6f, MinionType(1).minionSpeed, 4); // the sixth does not upgrade again
        Assert.Equal(212, d.Player.playerPoints); // 2 gold a Scout sent

        var speed = MinionType(0).minionSpeed;
        // This is the vertical label of the first type's upgrade button. Holding it for one frame
        // buys one upgrade: 212 − 80 = 132, and the price rises to 90.
        d.Hold("U\nP\nG\nR\nA\nD\nE", 1);
        Assert.Equal((132f, 90f, speed + 1.5f), (d.Player.playerPoints, MinionType(0).upgradePrice, MinionType(0).minionSpeed));
        d.Hold("U\nP\nG\nR\nA\nD\nE", 1);
        // 132 − 90 = 42, and the next price is 110.
        Assert.Equal((42f, 110f), (d.Player.playerPoints, MinionType(0).upgradePrice));
        d.Run("frames 1");
        // At 42 gold, below the 110 price, the first Minions button is drawn disabled.
        Assert.False(GUI.LastPass.First(c => c.Window == "Minions" && c.Kind == "Button").Enabled);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PassesCountForTheirSideAndKillsPayTheKillPointsLeft()
    {
        var d = Start("Training", null, "Start Training");
        var mine = SendScout(d);
        mine.transform.position = new Vector3(195, 12, mine.transform.position.z); // almost through
        // Placed near the far end on the last waypoints, the Scout passes within a second.
        mine.GetComponent<MinionMovement>().setCurrentWaypoint(8);
        d.Run("wait 1");
        Assert.Equal((1, 0), (d.Player.passesPlayer, d.Player.passesEnemy));
        Assert.Empty(Minions(1));
        // The pass count is drawn as a label at this fixed rectangle.
        Assert.Contains("Label \"1\" (5,5,50,50)", d.Screen);

        // Frames are capped at 3000 so a computer minion that never arrives cannot hang the test.
        // The computer's minions come from high x, so x < 150 means it has passed waypoints.
        for (int i = 0; i < 3000 && !Minions(2).Any(m => m.transform.position.x < 150); i++) d.Shell.Frame();
        var enemy = Minions(2).First(m => m.transform.position.x < 150);
        var killPoints = enemy.minionAttr.killPoints;
        var full = ((MinionAttributes)GameObject.Find("Minion Spawn").GetComponent<MinionTypes>().enemyMinions[(int)enemy.minionAttrId]).killPoints;
        Assert.True(killPoints < full); // each waypoint passed takes 15% off
        var gold = d.Player.playerPoints;
        var shot = ((TowerAttributes)GameObject.Find("Tower Spawn").GetComponent<TowerTypes>().towers[3]).getCopy();
        shot.shotPower = 1000;
        // A power of 1000 kills outright. The kill pays the minion's current, reduced killPoints.
        enemy.towerHit(shot, -1);
        d.Run("frames 2");
        Assert.True(enemy == null);
        Assert.Equal((gold + killPoints, 1), (d.Player.playerPoints, d.Player.minionsKilledPlayer));

        // The player's pass count stays at 1, so only the computer scores in this stretch.
        for (int i = 0; i < 6000 && d.Player.passesEnemy == 0; i++) d.Shell.Frame();
        Assert.Equal(1, d.Player.passesPlayer);
        Assert.True(d.Player.passesEnemy > 0);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheHarderComputerWaitsLessBetweenWavesAndSaves()
    {
        // Each array is indexed by difficulty level: 0 easy, 1 medium, 2 hard.
        var (sent, first, saves, upgrades) = (new int[3], new float[3], new int[3], new int[3]);
        foreach (var (option, level) in new[] { ("easy", 0), ("medium", 1), ("hard", 2) })
        {
            var d = Start("Single Player", option == "easy" ? null : option, "Start Game");
            var waves = new System.Collections.Generic.List<float>();
            // Records the game time whenever the computer's produced-minion count changes, which
            // marks the start of each wave, until 100 s.
            for (int last = 0; Time.time < 100; d.Shell.Frame())
                if (d.Player.minionsProducedEnemy != last) { last = d.Player.minionsProducedEnemy; waves.Add(Time.time); }
            first[level] = waves[0];
            sent[level] = d.Player.minionsProducedEnemy;
            // Below 150 points the computer may save (weighed by 150 less its points and by the difficulty setting)
            // or upgrade a minion type at 80, then 90 (each type, the last listed too) instead of building.
            var ai = GameObject.Find("AI").GetComponent<AI>();
            for (int i = 0; i < 40; i++)
            {
                d.Player.enemyPoints = 100;
                // Points are reset to 100 before each of the 40 choices. A choice of −1 that
                // spends nothing counts as saving, while an upgrade would change the points.
                if ((int)ai.ChooseTower()[1] == -1 && d.Player.enemyPoints == 100) saves[level]++;
            }
            // Counts the computer's minion types upgraded at least twice. The final assert expects
            // four of them at every level.
            upgrades[level] = GameObject.Find("Minion Spawn").GetComponent<MinionTypes>().enemyMinions.Cast<MinionAttributes>().Count(t => t.upgradesCounter > 1);
            Assert.Empty(Engine.Errors);
        }
        Assert.True(saves.All(n => n > 0) && upgrades.All(n => n == 4), string.Join(" ", saves) + " / " + string.Join(" ", upgrades));
        Assert.True(first[0] == first[1] && first[1] == first[2], string.Join(" ", first)); // the first waves wait their create time and 2 s
        Assert.True(sent[0] < sent[1] && sent[1] < sent[2], string.Join(" ", sent)); // later ones 20, 10 or 0 s more
    }

    [Fact]
    public void TheComputerSpreadsItsWavesOverTheLanes()
    {
        Start("Single Player", null, "Start Game");
        var ai = GameObject.Find("AI").GetComponent<AI>();
        // Each wave adds to its lane's totals, which make that lane score lower next time: in the long run
        // every one of the seven small waves goes on both lanes.
        var waves = Enumerable.Range(0, 300).Select(_ => ai.makeChoice(1)).Select(c => c[0] + "/" + c[1]).ToArray();
        Assert.Equal(14, waves.Skip(200).Distinct().Count());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheGameEndsWhenASideReachesItsPassesAndTheWinnerScores()
    {
        var d = Start("Single Player", null, "Start Game");
        var p = d.Player;
        // With the pass target at 1, this single pass ends the match.
        p.numberOfPasses = 1;
        var mine = SendScout(d);
        mine.transform.position = new Vector3(195, 12, mine.transform.position.z);
        mine.GetComponent<MinionMovement>().setCurrentWaypoint(8);
        Assert.Contains("seen", d.Run("waitfor Game Results 5", "frames 2"));
        Assert.Contains("Label \"You won!\"", d.Screen);
        // Worked example: with timeLeft 580 the score is (1 + 1 − 0 + 1) × 582 × 1 = 1746. The
        // factor is 1 on easy, against 3 on hard in the single-player test.
        var expected = (1 + 1 - 0 + 1) * (int)(2 + p.timeLeft) * 1;
        Assert.Equal(2f, p.goldEarnedPlayer);
        Assert.InRange(p.timeLeft, 575, 590);
        Assert.Contains("Label \"Your final score is " + expected + " points.\"", d.Screen);
        Assert.Empty(Engine.Errors);
    }
}
