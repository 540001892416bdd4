/*
 * Drives the level select screen through scripted commands and checks locking, saving, ads,
 * purchases, sharing and Infinity mode. Each test starts at the splash, reaches level select with
 * the shared Select steps, and then replays fixed scripts such as Win, Die and Leave. Results are
 * read from scene names, object colours and the captured console output. Restart between steps
 * stands for a relaunch on the same device, so only what the game saved survives it.
 */
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class LevelSelectTests : GameTest
{
    /// <summary>
    /// Waits past the splash into the menu, opens level select and waits for it to load.
    /// </summary>
    static readonly string[] Select = { "wait 3", "click Menu Play LevelSelect", "wait 2" };
    /// <summary>
    /// Clears the current level with touch input, then loads the next level.
    /// </summary>
    static readonly string[] Win = { "touch 360 640", "wait 3", "touch 360 1083", "wait 4", "release", "click GameManager LoadNextLevel", "wait 0.1" };
    /// <summary>
    /// Kills the ball once and restarts the same level, so each use adds one fail.
    /// </summary>
    static readonly string[] Die = { "touch 637 861", "wait 4", "release", "click GameManager RestartLevel", "wait 0.1" };
    /// <summary>
    /// Opens level one and goes back, which is one return to level select per use.
    /// </summary>
    static readonly string[] Leave = { "click LevelSelect LoadLevel 1", "wait 1", "click GameManager BackToMenu", "wait 0.1" };

    /// <summary>
    /// Simulates a completed store purchase by calling the purchase handler on the object tagged
    /// Audio directly.
    /// </summary>
    static void Buy(string id) { GameObject.FindGameObjectWithTag("Audio").GetComponent<Audio>().ProcessPurchase(new PurchaseEventArgs(new Product(id))); }
    /// <summary>
    /// Counts regex matches in everything printed so far, so counts accumulate over the whole test.
    /// </summary>
    int Count(string s) { return Regex.Matches(Output.ToString(), s).Count; }

    [Fact]
    public void LockedLevelOpensThePanelAndOpenOneLoads()
    {
        Start();
        Play(Select);
        // Level 5 is locked on a fresh start, so asking for it opens the unlock panel instead of
        // loading the level.
        Play("click LevelSelect LoadLevel 5", "wait 0.1");
        Assert.True(Scenes.Find("UnlockPanel").activeSelf);
        Play("click LevelSelect CloseWindow", "wait 1");
        Assert.False(Scenes.Find("UnlockPanel").activeSelf);
        Play("click LevelSelect Back", "wait 1");
        Assert.Equal("Menu", Scene);
        Play("click Menu Play LevelSelect", "wait 2", "click LevelSelect LoadLevel 1", "wait 1");
        Assert.Equal("1", Scene);
    }

    [Fact]
    public void LevelSelectSpeaksRussianAndFitsATablet()
    {
        // A 1536 by 2048 screen is the tablet case; the asserts expect a smaller panel scale and a
        // lowered slider.
        Engine.SetScreen(1536, 2048);
        Start(SystemLanguage.Russian);
        Play(Select);
        Text header = Scenes.Find("Header").GetComponent<Text>();
        Assert.Equal("Закрыто", header.text);
        Assert.Equal("ru", header.font.name);
        Assert.Equal("ru", Find<Text>("ShareText").font.name);
        Assert.Equal(0.9f, Find<Transform>("LevelPanel").localScale.x);
        Assert.Equal(-65, Find<Transform>("LevelSlider").localPosition.y);
    }

    [Fact]
    public void ProgressIsSavedEveryThirdLevelAndOnPause()
    {
        Start();
        Play(Select);
        Play("click LevelSelect LoadLevel 1", "wait 1");
        // Four wins go from level 1 to level 5.
        Play(Win); Play(Win); Play(Win); Play(Win);
        Assert.Equal("5", Scene);
        Restart();
        Start();
        Play(Select);
        // After the relaunch level 3 shows its image and level 4 does not, yet level 4 is open and
        // level 5 is locked, so only the first three completions were saved.
        Assert.True(Find<Transform>("3").GetComponentInChildren<Image>().enabled);
        Assert.False(Find<Transform>("4").GetComponentInChildren<Image>().enabled);
        Assert.Equal(Color.white, Find<Transform>("4").GetComponentInChildren<Text>().color);
        Assert.Equal(Color.grey, Find<Transform>("5").GetComponentInChildren<Text>().color);
        Play("click LevelSelect LoadLevel 4", "wait 1");
        Play(Win);
        // Pausing must save progress, so level 5 shows open after the next relaunch.
        Engine.Pause(true);
        Restart();
        Start();
        Play(Select);
        Assert.Equal(Color.white, Find<Transform>("5").GetComponentInChildren<Text>().color);
    }

    [Fact]
    public void RewardedVideoOpensALockedLevelAndWaitsForALateAd()
    {
        Start();
        Play(Select);
        // The first rewarded video plays at once, and the level loads within a second.
        Play("click LevelSelect LoadLevel 5", "click LevelSelect WatchAndUnlock", "wait 1");
        Assert.Equal("5", Scene);
        // The second request is expected to show the fade while it waits, clear it after about
        // four seconds and load level 7 a second later.
        Play("click GameManager BackToMenu", "wait 0.1", "click LevelSelect LoadLevel 7", "click LevelSelect WatchAndUnlock", "wait 0.1");
        Assert.True(Find<Image>("Fade").enabled);
        Play("wait 4");
        Assert.False(Find<Image>("Fade").enabled);
        Play("wait 1");
        Assert.Equal("7", Scene);
        Assert.Equal(2, Count("showing rewarded"));
        Play("click GameManager BackToMenu", "wait 0.1");
        // Pushes the private rewardedAt time far ahead through reflection so no video arrives; the
        // fade should give up between 7.4 and 7.6 seconds and leave level 9 locked.
        typeof(Appodeal).GetField("rewardedAt", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1e9f);
        Play("click LevelSelect LoadLevel 9", "click LevelSelect WatchAndUnlock", "wait 7.4");
        Assert.True(Find<Image>("Fade").enabled);
        Play("wait 0.2");
        Assert.False(Find<Image>("Fade").enabled);
        Play("wait 2");
        Assert.Equal("LevelSelect", Scene);
        Assert.Equal(Color.grey, Find<Transform>("9").GetComponentInChildren<Text>().color);
    }

    [Fact]
    public void InterstitialEveryThirdReturnAndAfterManyFailsUntilAdsRemoved()
    {
        Start();
        Play(Select);
        Play(Leave); Play(Leave);
        // Two returns bring no interstitial, and the third brings one.
        Assert.Equal(0, Count("interstitial"));
        Play(Leave);
        Assert.Equal(1, Count("interstitial"));
        Play("wait 5");
        // Opening all levels lets the test move through levels 3, 4 and 5 with LoadNextLevel.
        Buy("unlockall");
        Play("click LevelSelect LoadLevel 3", "wait 1");
        Play(Die); Play(Die); Play(Die);
        Play("click GameManager LoadNextLevel", "wait 0.1");
        Play(Die); Play(Die);
        Play("click GameManager LoadNextLevel", "wait 0.1");
        // Three fails on level 3 and two on level 4 bring no new interstitial.
        Assert.Equal(1, Count("interstitial"));
        Play(Die); Play(Die); Play(Die);
        Play("click GameManager LoadNextLevel", "wait 0.1");
        // Three more fails on level 5 bring the second one.
        Assert.Equal(2, Count("interstitial"));
        Play("click GameManager BackToMenu", "wait 0.1", "click LevelSelect Back", "wait 1");
        Buy("removeads");
        Play("wait 5", "click Menu Play LevelSelect", "wait 2");
        Play(Leave); Play(Leave); Play(Leave);
        Play("click LevelSelect LoadLevel 6", "wait 1");
        Play(Die); Play(Die); Play(Die);
        Play("click GameManager LoadNextLevel", "wait 0.1");
        // After ads are removed, neither three returns nor three fails bring another interstitial.
        Assert.Equal(2, Count("interstitial"));
    }

    [Fact]
    public void UnpaidPurchasesChangeNothingPaidOnesRemoveAdsAndOpenAll()
    {
        Start();
        // With no payment made, the test expects two "unpaid" lines and level 48 still locked.
        Play("wait 3", "click Menu BuyItem removeads", "click Menu RestoreP", "click Menu Play LevelSelect", "wait 2", "click LevelSelect UnlockAll");
        Assert.Equal(2, Count("unpaid"));
        Assert.Equal(Color.grey, Find<Transform>("48").GetComponentInChildren<Text>().color);
        Play("click LevelSelect Back", "wait 1");
        Assert.NotNull(GameObject.Find("RemoveButton"));
        Buy("removeads");
        // A paid ad removal hides its button at once and leaves the unlock button in place.
        Assert.Null(GameObject.Find("RemoveButton"));
        Assert.NotNull(GameObject.Find("UnlockButton"));
        Play("click Menu Play LevelSelect", "wait 2");
        Buy("unlockall");
        // A paid unlock opens level 48 and Infinity.
        Assert.Equal(Color.white, Find<Transform>("48").GetComponentInChildren<Text>().color);
        Play("click LevelSelect PlayInfinity", "wait 1");
        Assert.Equal("Infinity", Scene);
        Play("click GameManager BackToMenu", "wait 0.1", "click LevelSelect Back", "wait 1");
        Assert.Null(GameObject.Find("UnlockButton"));
    }

    [Fact]
    public void ChallengeShareUnlocksInfinityForGood()
    {
        Start();
        Play(Select);
        Play("click LevelSelect Share", "wait 0.1");
        // Sharing writes one picture into the data folder; the test expects Infinity to be
        // unlocked afterwards and to stay unlocked after a Russian relaunch.
        Assert.Single(Directory.GetFiles(Data, "*.png"));
        Assert.Contains("EXTRA_TEXT = i like #lastlight", Output.ToString());
        Assert.Equal(Color.white, Find<Text>("InfinityText").color);
        Restart();
        Start(SystemLanguage.Russian);
        Play("wait 3", "click Menu Play Infinity", "wait 1");
        Assert.Equal("Infinity", Scene);
        Play("click GameManager BackToMenu", "wait 0.1");
        Assert.Equal(37, PlayerPrefs.GetInt("SHR"));
        Assert.Equal(Color.white, Find<Text>("InfinityText").color);
        Play("click LevelSelect Share", "wait 0.1");
        Assert.Contains("EXTRA_TEXT = Мне нравится", Output.ToString());
    }

    [Fact]
    public void InfinityOpensOnlyWhenUnlocked()
    {
        Start();
        Play(Select);
        Play("click LevelSelect PlayInfinity", "wait 1");
        Assert.Equal("LevelSelect", Scene);
        // A locked Infinity button plays its Click trigger instead of loading the scene.
        Assert.Contains("Click", Find<Animator>("InfinityButton").triggers);
        Play("click LevelSelect Back", "wait 1", "click Menu Play Infinity", "wait 1");
        Assert.Equal("LevelSelect", Scene);
        Assert.Contains("\"Infinity\"", Output.ToString());
        // After a share, Infinity opens from level select.
        Play("click LevelSelect Share", "wait 0.1", "click LevelSelect PlayInfinity", "wait 2");
        Assert.Equal("Infinity", Scene);
    }
}
