/*
 * Checks the menu screens by driving a fresh Driver in each test with text commands (clicks,
 * typing, page callbacks, frame steps) and then reading the drawn screen text, single controls and
 * fields on the Handler. Some steps trigger work that finishes over later frames, such as the
 * connection test or a toggle change. Those steps are followed by "frames" or "waitfor" before
 * anything is asserted.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartShowsMainMenuAndTheConnectionTestResult()
    {
        var d = new Driver();
        d.Run("frames 2");
        Assert.Contains("Box \"logo\"", d.Screen);
        foreach (var b in new[] { "Multiplayer", "Single Player", "Training", "Tutorial", "About" })
            Assert.Contains("Button \"" + b + "\"", d.Screen);
        // Clicking Multiplayer starts the connection test, and the waitfor step keeps running
        // frames until its final hosting message is drawn.
        Assert.Contains("seen", d.Run("click Multiplayer", "waitfor Full hosting capability. 5"));
        Assert.Contains("[Connection Test]", d.Screen);
        Assert.True(d.Handler.doneTesting);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PortalSignInMakesThePlayerAndAGuestGetsTheLoginListener()
    {
        var d = new Driver();
        // The page callback's payload is id|name|token, and it maps to userId, playerNick and
        // gameAuthToken as the next assertion shows.
        d.Run("page ConnectionHandler OnKongregateAPILoaded 123|Bob|abc", "click Multiplayer", "frames 2");
        Assert.Equal(("Bob", 123, "abc", false, true), (d.Handler.playerNick, d.Handler.userId, d.Handler.gameAuthToken, d.Handler.isGuest, d.Handler.isKongregate));
        Assert.Equal("Label", d.Control("Bob").Kind);
        Assert.DoesNotContain("addEventListener", d.Printed);

        d = new Driver();
        // An id of 0 with an empty name and token leaves the player a guest, and a login listener
        // is printed to the page instead.
        var printed = d.Run("page ConnectionHandler OnKongregateAPILoaded 0||");
        Assert.Equal(("Guest", true), (d.Handler.playerNick, d.Handler.isGuest));
        Assert.Contains("page: kongregate.services.addEventListener('login'", printed);
    }

    [Fact]
    public void SignInWithAnEmptyNameKeepsGuestAsNickAndTheIdDecidesGuestStatus()
    {
        var d = new Driver();
        // The empty name leaves the nick as Guest, but the non-zero id 7 alone makes isGuest
        // false.
        d.Run("page ConnectionHandler OnKongregateUserSignedIn 7||tok");
        Assert.Equal(("Guest", 7, false), (d.Handler.playerNick, d.Handler.userId, d.Handler.isGuest));
    }

    [Fact]
    public void GuestEditsTheNickCutTo16Characters()
    {
        var d = new Driver();
        d.Run("click Multiplayer", "frames 2", "click Guest", "type Alice");
        Assert.Equal("Alice", d.Handler.playerNick);
        // The nick is capped at 16 characters: "Alice" (5) plus only the first 11 typed letters
        // gives AliceABCDEFGHIJK.
        d.Run("type ABCDEFGHIJKLMNOPQRSTUVWXYZ");
        Assert.Equal("AliceABCDEFGHIJK", d.Handler.playerNick);
    }

    [Fact]
    public void AboutShowsVersionAndCreditsAndGoesBack()
    {
        var d = new Driver();
        d.Run("click About", "frames 1");
        Assert.Contains("TDTest v.1.0", d.Screen);
        Assert.Contains("Implementation", d.Screen);
        d.Run("click Main Menu", "frames 1");
        Assert.Contains("[Main Menu]", d.Screen);
    }

    [Fact]
    public void HandbookPagesWrapBothWaysAndGoBack()
    {
        var d = new Driver();
        d.Run("click Tutorial", "frames 1", "click Summoner's Handbook", "frames 1");
        Assert.Contains("Page 1/12", d.Screen);
        Assert.Contains("Minion - Scout", d.Screen);
        Assert.Contains("Box \"Scout\"", d.Screen);
        // Going back from page 1 wraps to page 12, and going forward from 12 wraps to 1.
        d.Run("click <", "frames 1");
        Assert.Contains("Page 12/12", d.Screen);
        Assert.Contains("Effect - Armor Piercing", d.Screen);
        d.Run("click >", "frames 1");
        Assert.Contains("Page 1/12", d.Screen);
        d.Run("click >", "frames 1");
        Assert.Contains("Page 2/12", d.Screen);
        d.Run("click Go Back", "frames 1");
        Assert.Contains("[Tutorial]", d.Screen);
    }

    [Fact]
    public void TogglesActAsRadioGroups()
    {
        var d = new Driver();
        d.Run("page ConnectionHandler OnKongregateAPILoaded 5|Ann|t", "click Multiplayer", "frames 2");
        // Checking the 3-lane toggle clears the 2-lane one, and clicking the checked toggle again
        // leaves it checked.
        d.Run("click [ ] 3", "frames 2");
        Assert.Equal((false, true), (d.Handler.toggle2lines, d.Handler.toggle3lines));
        d.Run("click [x] 3", "frames 2");
        Assert.Equal((false, true), (d.Handler.toggle2lines, d.Handler.toggle3lines));
        d.Run("click [ ] No", "frames 2");
        Assert.Equal((false, true), (d.Handler.toggleYes, d.Handler.toggleNo));
        d.Run("click Main Menu", "frames 1", "click Single Player", "frames 2", "click [ ] hard", "frames 2");
        // Choosing hard clears easy and medium and sets difficulty to 2.
        Assert.Equal((false, false, true, 2), (d.Handler.toggleEasy, d.Handler.toggleMedium, d.Handler.toggleHard, d.Handler.difficulty));
        Assert.Contains("Label \"40\"", d.Screen);
    }

    [Fact]
    public void CountersStayIn5To60AndStepAtMostEvery200Milliseconds()
    {
        var d = new Driver();
        d.Run("click Training", "frames 20");
        // Subtracting 10 from the starting count clamps at the floor of 5, which also disables the
        // minus button.
        d.Run("click -10", "frames 20");
        Assert.Equal(5, d.Handler.numberOfPasses);
        Assert.False(d.Control("-").Enabled);
        // Holding plus repeats the step, but the rate limit lets only three steps through in these
        // frames: 5 becomes 8.
        d.Hold("+", 30);
        d.Run("frames 11");
        Assert.Equal(8, d.Handler.numberOfPasses);
        // Each click is 11 frames apart so the step limit does not drop it: 18, 28, 38, 48, 58,
        // then 60 clamped, which disables +10.
        for (int i = 0; i < 6; i++) d.Run("click +10", "frames 11");
        Assert.Equal(60, d.Handler.numberOfPasses);
        Assert.False(d.Control("+10").Enabled);
    }

    [Fact]
    public void StartServerNeedsTheFinishedTestANickAndAGameName()
    {
        var d = new Driver();
        d.Run("click Multiplayer", "waitfor Full hosting capability. 5", "frames 1");
        Assert.True(d.Control("Start Server").Enabled);
        // The button's enabled state is worked out again on every frame, so each field change is
        // checked after one more frame.
        d.Handler.matchName = "";
        d.Run("frames 1");
        Assert.False(d.Control("Start Server").Enabled);
        d.Handler.matchName = "Game";
        d.Handler.playerNick = "";
        d.Run("frames 1");
        Assert.False(d.Control("Start Server").Enabled);
    }
}
