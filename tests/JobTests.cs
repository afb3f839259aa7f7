/*
 * Plays the game's jobs through Host's typed lines and checks the returned screen text and the
 * captured console output. The constructor clears saved prefs, resets time scale and audio pause,
 * captures the console and reopens MainMenu; Dispose restores the console. Host, SceneManager,
 * PlayerPrefs and the console are static, so tests run one at a time. Do and PlayLevel chain lines
 * and return only the last screen.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each job of the game, played from the start's MainMenu with typed lines.</summary>
public class JobTests : IDisposable
{
    readonly StringWriter output = new();
    readonly TextWriter console = Console.Out;

    public JobTests()
    {
        // These values are static and would otherwise carry over from the previous test.
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1f;
        AudioListener.pause = false;
        // Redirected before Open, so the first frame's output, such as the banner removal, is
        // captured.
        Console.SetOut(output);
        Host.Open();
    }

    public void Dispose() => Console.SetOut(console);

    static string Do(params string[] lines)
    {
        var screen = "";
        foreach (var line in lines) screen = Host.Run(line);
        return screen;
    }

    /// <summary>
    /// Waits past the three-second loading count (3.1 s is 155 frames), then passes the given
    /// number of bumps.
    /// </summary>
    static string PlayLevel(int level, int bumps) =>
        Do([$"levelLoad {level}", "wait 3.1", .. Enumerable.Repeat("bump", bumps)]);

    [Fact]
    public void MenuOpensWithCashAndLocksOfCompletedLevelsHidden()
    {
        Assert.Equal("MainMenu | main | car 0, select | locks on levels 1 2 3 4", Host.Screen());
        Assert.Contains("ad: banner defaultBanner removed", output.ToString());
        PlayerPrefs.SetInt("TotalCash", 7);
        PlayerPrefs.SetInt("LevelComplete", 2);
        // Reopening reloads MainMenu with the new prefs: two completed levels hide locks 1 and 2.
        Host.Open();
        Assert.Equal("MainMenu | main | car 0, select | locks on levels 3 4", Host.Screen());
        Assert.Contains("level selection: cash 7", Do("startGame"));
    }

    [Fact]
    public void PlayOpensCarSelection() =>
        Assert.Equal("MainMenu | car selection: cash 0 | car 0, select | locks on levels 1 2 3 4", Do("play"));

    [Fact]
    public void BrowsingWrapsBothWaysAndShowsBuyOrSelect()
    {
        Assert.Contains("car 1, buy price 2 |", Do("play", "Carforward"));
        // From car 1, two steps back pass car 0 and wrap to car 4; one step forward from 4 wraps
        // to 0.
        Assert.Contains("car 4, buy price 8 |", Do("Carbackwork", "Carbackwork"));
        Assert.Contains("car 0, select |", Do("Carforward"));
    }

    [Fact]
    public void BuyingTakesCashAndOwnsTheCarAndThoseBefore()
    {
        PlayerPrefs.SetInt("TotalCash", 5);
        // 5 cash minus car 2's price of 4 leaves 1, and car 2 turns selectable.
        Assert.Contains("cash 1 | car 2, select |", Do("play", "Carforward", "Carforward", "buy"));
        Assert.Contains("car 1, select |", Do("Carbackwork"));
        Assert.Equal(2, PlayerPrefs.GetInt("CarUnlock"));
    }

    [Fact]
    public void BuyingWithTooLittleCashChangesNothing()
    {
        PlayerPrefs.SetInt("TotalCash", 3);
        Host.Open();
        // Car 2 costs 4, so cash, the buy button and the unlock count stay as they were.
        Assert.Contains("cash 3 | car 2, buy price 4 |", Do("play", "Carforward", "Carforward", "buy"));
        Assert.Equal(3, PlayerPrefs.GetInt("TotalCash"));
        Assert.Equal(0, PlayerPrefs.GetInt("CarUnlock"));
    }

    [Fact]
    public void SelectingACarStoresItAndOpensLevelSelection()
    {
        PlayerPrefs.SetInt("CarUnlock", 1);
        Assert.Contains("| level selection: cash 0 |", Do("play", "Carforward", "startGame"));
        Assert.Equal(1, PlayerPrefs.GetInt("carSelectedNo"));
    }

    [Fact]
    public void PickingALevelCountsThreeSecondsThenLoadsIt()
    {
        Assert.Contains("loading: loading 0 %", Do("levelLoad 2"));
        Assert.Contains("loading: loading 50 %", Do("wait 1.5"));
        // At 0.02 s a frame: 1 frame shows 0 %, 75 more show 50 %, 70 more (2.92 s) are still
        // MainMenu, and 10 more (3.12 s) load Game with levels 0 to 2 on.
        Assert.StartsWith("MainMenu", Do("wait 1.4"));
        Assert.Contains("levels 0 1 2", Do("wait 0.2"));
        Assert.Equal(2, PlayerPrefs.GetInt("LevelID"));
    }

    [Fact]
    public void BackButtonAndEscapeReturnToTheMainPanel()
    {
        Assert.StartsWith("MainMenu | main |", Do("play", "startGame", "back"));
        Assert.StartsWith("MainMenu | main |", Do("play", "esc"));
    }

    [Fact]
    public void MoreGamesOpensTheStoreAndExitQuits()
    {
        var quit = false;
        Action onQuit = () => quit = true;
        // Removed after the lines, since quitting is a static event every test shares.
        Application.quitting += onQuit;
        Do("more", "exit");
        Application.quitting -= onQuit;
        Assert.Contains("OpenURL https://play.google.com/store/apps/developer?id=Example+Studio", output.ToString());
        Assert.True(quit);
    }

    [Fact]
    public void LevelStartsWithItsSegmentsTheChosenCarAndTheHud()
    {
        PlayerPrefs.SetInt("carSelectedNo", 3);
        // Level 1 gives 90 s shown as 01 : 30, two bumps, levels 0 and 1 on, car 3 from
        // carSelectedNo and both steering modes off.
        Assert.Equal("Game | play: time 01 : 30, bumps 0 / 2 | car 3: wheel False, accelerometer False | levels 0 1",
            PlayLevel(1, 0));
        Assert.Contains("ad: banner defaultBanner shown", output.ToString());
    }

    [Fact]
    public void AtZeroTheFailPanelShowsThenAnInterstitial()
    {
        PlayLevel(1, 1);
        // 90 s minus the 60 waited leaves 30; the one passed bump stays counted.
        Assert.Contains("play: time 00 : 30, bumps 1 / 2", Do("wait 60"));
        var screen = Do("wait 29.8");
        // Single frames after 89.8 s, at most 20 of them (0.4 s), so the test need not know the
        // exact frame on which the clock runs out.
        for (int i = 0; i < 20 && !screen.Contains("failed"); i++) screen = Do("");
        Assert.Contains("mission failed: cash 0, bumps 1, time 90", screen);
        Assert.DoesNotContain("interstitial shown", output.ToString());
        Do("wait 0.2");
        Assert.Contains("ad: interstitial shown", output.ToString());
    }

    [Fact]
    public void EachBumpCountsOnce()
    {
        Assert.Contains("bumps 1 / 2", PlayLevel(1, 1));
        // After two bumps on levels 0 and 1 neither bump's collider is enabled, so the third bump
        // command finds none.
        Assert.Contains("bumps 2 / 2", Do("bump"));
        Do("bump");
        Assert.Contains("no bump left", output.ToString());
        Assert.Equal(2, GameManager.instance.speedBumpPassed);
    }

    [Fact]
    public void AllBumpsPassedPromptOnceThenCompletePaysAndUnlocks()
    {
        PlayerPrefs.SetInt("TotalCash", 4);
        Assert.Contains("| rate us |", PlayLevel(0, 1));
        var screen = Do("NoRemindMelatter", "wait 1");
        // 4 saved cash plus 1 earned gives 5; the time shows level 0's 60 s.
        Assert.Contains("mission complete: cash 5, bumps 1, time 60 |", screen);
        Assert.DoesNotContain("rate us", screen);
        Assert.Equal(1, PlayerPrefs.GetInt("LevelComplete"));
        Assert.EndsWith("locks on levels 2 3 4", Do("mainMenu"));
    }

    [Fact]
    public void RatingOpensTheStoreThenShowsCompleteAndPays()
    {
        PlayLevel(1, 2);
        Assert.Contains("mission complete: cash 2, bumps 2, time 90 |", Do("YesRateUs"));
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=", output.ToString());
    }

    [Fact]
    public void CompletingLevelsZeroToThreeUnlocksEveryLevel()
    {
        for (int level = 0; level < 4; level++)
        {
            // Level n needs n + 1 bumps, so each run completes its level before returning to the
            // menu.
            PlayLevel(level, level + 1);
            Do("NoRemindMelatter", "mainMenu");
        }
        Assert.Equal(4, PlayerPrefs.GetInt("LevelComplete"));
        Assert.EndsWith("locks on levels", Host.Screen());
    }

    [Fact]
    public void EscapePausesAndStopsTheClockUntilResume()
    {
        PlayLevel(0, 0);
        Do("wait 10");
        // After 10 s the pause panel shows the level's full 60 s, and pausing shows an
        // interstitial.
        Assert.Contains("pause: cash 0, bumps 0, time 60", Do("esc"));
        Assert.Contains("ad: interstitial shown", output.ToString());
        // Five seconds while paused leave the clock at 00 : 50; after resume, five more take it to
        // 00 : 45.
        Assert.Contains("time 00 : 50,", Do("wait 5"));
        Assert.DoesNotContain("pause", Do("resume", "wait 5"));
        Assert.Contains("time 00 : 45,", Host.Screen());
    }

    [Fact]
    public void GamePanelsRetryNextMainMenuMoreAndExit()
    {
        PlayLevel(3, 1);
        // retry reloads level 3 with its four bumps uncounted and leaves LevelID at 3.
        Assert.Contains("bumps 0 / 4", Do("pause", "retry"));
        Assert.Equal(3, PlayerPrefs.GetInt("LevelID"));
        Assert.Contains("levels 0 1 2 3 4", Do("next", "next"));
        Assert.Equal(4, PlayerPrefs.GetInt("LevelID"));
        Do("more", "exit");
        Assert.Contains("OpenURL https://play.google.com/store/apps/developer?id=Example+Studio", output.ToString());
        Assert.Contains("Application.Quit", output.ToString());
        Assert.StartsWith("MainMenu | main |", Do("mainMenu"));
        // The managers of scenes left behind hear no more ad events: one onAdLoaded per pause.
        PlayLevel(0, 0);
        Do("pause");
        // Split yields one piece more than there are matches; exactly two means one load per pause
        // typed in this test.
        Assert.Equal(2, output.ToString().Split("handler onAdmobEvent---onAdLoaded").Length - 1);
    }

    [Fact]
    public void ChangeControllerCyclesWheelAccelerometerNeither()
    {
        PlayLevel(0, 0);
        // Each change steps from wheel to accelerometer to neither, then back to wheel.
        Assert.Contains("wheel True, accelerometer False", Do("changeController"));
        Assert.Contains("wheel False, accelerometer True", Do("changeController"));
        Assert.Contains("wheel False, accelerometer False", Do("changeController"));
        Assert.Contains("wheel True, accelerometer False", Do("changeController"));
    }
}
