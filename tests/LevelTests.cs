/*
 * Plays single levels through scripted input and checks finishing, dying on spikes, lasers and
 * enemies, hints, skipping, sharing, slow-device effects and enemy behaviour. Open reaches level
 * select, opens the chosen levels through the LevelManager and loads the first of them. Spike,
 * Laser, Enemy and Clear are pipe-separated scripts run by Do. Boom reports whether the death
 * particles exist. Gm looks up the GameManager on each use instead of keeping one.
 */
using System.IO;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// Each script ends by releasing the touch or centring the axis, so the next script starts with
    /// no input held.
    /// </summary>
    const string Spike = "touch 637 861|wait 3|release", Laser = "axis 0 -1|wait 3|axis 0 0",
        Enemy = "axis -1 0.6|wait 6.5|axis -0.5 -1|wait 5|axis 0 0", Clear = "touch 360 640|wait 1|touch 360 1083|wait 2|release";

    // Starts the game, opens the given levels in level select and loads the first of them.
    LevelManager Open(params int[] levels)
    {
        Start();
        Play("wait 3", "click Menu Play LevelSelect", "wait 1");
        LevelManager lm = Find<LevelManager>("LevelManager");
        // levels is indexed from zero, so level n is levels[n - 1].
        foreach (int i in levels) lm.OpenLevel(lm.levels[i - 1]);
        Play("click LevelSelect LoadLevel " + levels[0], "wait 1");
        return lm;
    }

    void Do(string commands) { Play(commands.Split('|')); }

    /// <summary>
    /// A death is detected by the spawned Particles(Clone) object.
    /// </summary>
    static bool Boom { get { return GameObject.Find("Particles(Clone)") != null; } }

    static GameManager Gm { get { return Find<GameManager>("GameManager"); } }

    [Fact]
    public void TheBallTakesTheKeyAndTheExitAndTheNextLevelLoads()
    {
        LevelManager lm = Open(47);
        Play("axis 0 1", "wait 0.5", "axis 0 0");
        Assert.True(GameObject.Find("Player").transform.position.z > -3);
        Play("touch 360 640", "wait 1", "release");
        Assert.Null(GameObject.Find("Key"));
        Assert.True(Find<BoxCollider>("Exit").enabled && Find<Projector>("Projector").fieldOfView >= 28);
        Play("follow 360 1083", "wait 2");
        // completed and opened are indexed from zero too: index 46 is level 47 and index 47 is
        // level 48.
        Assert.True(lm.completed[46] && lm.opened[47] && !lm.completed[47]);
        Play("click GameManager LoadNextLevel", "wait 0.1");
        Assert.Equal("48", Scene);
        Do(Clear + "|click GameManager LoadNextLevel|wait 0.1");
        // Finishing level 48 returns to level select while Infinity is locked; after UnlockAll it
        // goes on to Infinity.
        Assert.Equal("LevelSelect", Scene);
        lm.UnlockAll();
        Play("click LevelSelect LoadLevel 48", "wait 1");
        Do(Clear + "|click GameManager LoadNextLevel|wait 0.1");
        Assert.Equal("Infinity", Scene);
    }

    [Fact]
    public void SpikeLaserAndEnemyKillTheBallAndEachFailCountsTowardTheHint()
    {
        LevelManager lm = Open(2);
        Do(Spike);
        // A spike death shows particles, counts one fail, shows the watch icon and fires the retry
        // trigger.
        Assert.True(Boom && Find<Player>("Player").l.range <= 0 && GameManager.fails == 1 && Gm.WatchIcon.enabled);
        Assert.Contains("retry", Gm.GetComponent<Animator>().triggers);
        Play("click GameManager RestartLevel", "wait 1");
        Assert.False(Boom);
        Do(Laser);
        // A laser death adds a second fail and shows no hint panel.
        Assert.True(Boom && GameManager.fails == 2 && GameObject.Find("Info") == null);
        Play("click GameManager RestartLevel", "wait 1");
        lm.OpenLevel(lm.levels[2]);
        Do(Enemy);
        // With level 3 open, the enemy kill on the third fail leaves no particles, hides the watch
        // icon and shows the difficulty tip.
        Assert.True(!Boom && Find<Player>("Player").l.range <= 0 && GameManager.fails == 3 && !Gm.WatchIcon.enabled);
        Assert.Equal("You can change difficulty\nin settings.", Find<UnityEngine.UI.Text>("TutorialText").text);
        // Moving the dead ball and waiting must not count another fail or blow it up.
        GameObject.Find("Player").transform.position = new Vector3(-3.5f, 0, -5);
        Play("wait 1");
        Assert.True(!Boom && GameManager.fails == 3);
        Play("click GameManager BackToMenu", "wait 0.1");
        // Going back to the menu resets the static fail counter.
        Assert.True(Scene == "LevelSelect" && GameManager.fails == 0);
    }

    [Fact]
    public void AShieldTakenAfterAShieldedDeathEndsAndTheSpikeItSitsInKillsTheBall()
    {
        Open(2);
        // After the shield is taken, the laser still blows up the ball, yet its collider stays a
        // trigger.
        Do("touch 139 197|wait 1|release|" + Laser);
        Assert.True(Boom && Find<Collider>("Player").isTrigger);
        Play("click GameManager RestartLevel", "wait 1");
        // With the shield taken again, the spike does not kill at once; about six seconds later
        // the shield ends, the collider turns solid and the spike kills, for a second fail.
        Do("touch 139 197|wait 1|" + Spike);
        Assert.True(!Boom && Find<Collider>("Player").isTrigger);
        Play("wait 6");
        Assert.True(Boom && !Find<Collider>("Player").isTrigger && GameManager.fails == 2);
    }

    [Fact]
    public void HintsComeOnTheThirdSeventhTwelfthEighteenthAndTwentyFifthFailAsTheSkipTipPastSixOrOnEasy()
    {
        Open(2);
        string hints = "";
        // Runs 28 fails; before the 26th the menu resets the fail count and two ChangeDifficult
        // clicks move to the easier setting, so fails 26 to 28 count as 1 to 3.
        for (int i = 1; i <= 28; i++)
        {
            if (i == 26) Play("click GameManager BackToMenu", "wait 1", "click LevelSelect Back", "wait 1", "click Menu ChangeDifficult",
                "click Menu ChangeDifficult", "click Menu Play LevelSelect", "wait 1", "click LevelSelect LoadLevel 2", "wait 1");
            Play("click GameManager Fail", "wait 0.1");
            // Records the fail count and the ninth character of the tip: 'c' from "You can
            // change", 's' for the skip tip.
            if (GameObject.Find("Info") != null) hints += GameManager.fails + Find<UnityEngine.UI.Text>("TutorialText").text.Substring(8, 1);
            Play("click GameManager RestartLevel", "wait 0.1");
        }
        // Hints come on fails 3, 7, 12, 18 and 25, and only the first is the difficulty tip; on
        // the easier setting the third fail already gives the skip tip.
        Assert.Equal("3c7s12s18s25s3s", hints);
    }

    [Fact]
    public void SkipGoesOnAtOnceWhenTheNextLevelIsOpenOrAtTheLastElseAfterARewardedVideoThatOpensIt()
    {
        LevelManager lm = Open(2);
        Do(Spike);
        Play("click GameManager Skip", "wait 1");
        // Skipping with level 3 unopened opens it through a video, loads it and resets fails.
        Assert.True(Scene == "3" && lm.opened[2] && GameManager.fails == 0);
        lm.OpenLevel(lm.levels[3]);
        Do(Spike);
        Play("click GameManager Skip", "wait 1");
        // With level 4 already open, skip loads it at once.
        Assert.Equal("4", Scene);
        lm.OpenLevel(lm.levels[47]);
        Play("click GameManager BackToMenu", "wait 1", "click LevelSelect LoadLevel 48", "wait 1");
        Do(Spike);
        Play("click GameManager Skip", "wait 1");
        // Level 48 has no next level, so skip returns to level select; of the three skips only the
        // first showed a rewarded video.
        Assert.Equal("LevelSelect", Scene);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(Output.ToString(), "showing rewarded video"));
    }

    [Fact]
    public void ShareSendsThePictureWithTheFailedCompletedOrInfinityText()
    {
        Open(2);
        // Shares once after a spike death and once after clearing the level, then checks the
        // picture path and both texts.
        Do(Spike + "|click GameManager Share|click GameManager RestartLevel|wait 1|" + Clear + "|click GameManager Share");
        Assert.NotEmpty(Directory.GetFiles(Data, "*.png"));
        Assert.Contains("EXTRA_STREAM = android.net.Uri(file://" + Data, Output.ToString());
        Assert.Contains("EXTRA_TEXT = Can`t complete level 2! Can you help me?", Output.ToString());
        Assert.Contains("EXTRA_TEXT = Just comleted level 2! Try it!", Output.ToString());
        Restart();
        Start(SystemLanguage.Russian);
        Play("wait 3");
        Find<LevelManager>("LevelManager").UnlockAll();
        // In Russian, Infinity's share text reports the seconds survived.
        Play("click Menu Play Infinity", "wait 1", "axis 1 0.5", "wait 6", "click GameManager Share");
        Assert.Contains("EXTRA_TEXT = Продержался 2.1 секунд в infinity уровне!", Output.ToString());
    }

    [Fact]
    public void ASlowDeviceDropsAntialiasingThenEffectsAndAfterFourSlowLevelsWithoutFailsForGood()
    {
        LevelManager lm = Open(2);
        // At 20 frames per second antialiasing goes off after about a second, bloom and HDR after
        // about two, and the trail takes the eco material.
        Play("fps 20", "click GameManager Fail", "wait 1.1");
        Camera cam = Camera.main;
        Assert.True(!cam.GetComponent<Antialiasing>().enabled && cam.GetComponent<BloomOptimized>().enabled && cam.hdr);
        Play("wait 1");
        Assert.True(!cam.GetComponent<BloomOptimized>().enabled && !cam.hdr);
        Assert.Equal("EcoTail", Find<Player>("Player").PTrail.GetComponent<Renderer>().material.name);
        // Four more slow levels, 3 to 6, without a fail make the switch permanent; DisableEffects
        // stays false until after the fourth.
        for (int i = 3; i <= 6; i++)
        {
            Assert.False(Menu.DisableEffects);
            Play("click GameManager LoadNextLevel", "wait 2.2");
        }
        Assert.True(Menu.DisableEffects && lm.GetSettingsKey("EffectsDisable"));
        Play("click GameManager LoadNextLevel", "wait 0.1");
        // Bloom stays off in the next level.
        Assert.False(Camera.main.GetComponent<BloomOptimized>().enabled);
    }

    [Fact]
    public void EnemiesWanderChaseTheBallTheySeeStopWhenItDiesAndDieOnASpike()
    {
        Open(2);
        NavMeshAgent enemy = Find<NavMeshAgent>("Enemy");
        Play("wait 2");
        // An enemy that has not seen the ball wanders at speed 0.25.
        Assert.Equal(0.25f, enemy.speed);
        // Shortens the Enemy script so it ends soon after the kill; the enemy should chase faster
        // than 3 and kill the ball.
        Do(Enemy.Replace("wait 5", "wait 2.5"));
        Assert.True(enemy.speed > 3 && enemy.transform.position.x < -8 && Find<Player>("Player").l.range <= 0);
        Play("wait 2.5");
        // After the kill the enemy slows back to wandering speed.
        Assert.Equal(0.25f, enemy.speed);
        Play("click GameManager RestartLevel", "wait 1");
        enemy = Find<NavMeshAgent>("Enemy");
        // Placed here, the enemy is expected to speed up after the touch and die a second later,
        // leaving particles.
        enemy.transform.position = new Vector3(3.2f, 0, 5);
        Play("touch 714 585", "wait 2");
        float slow = enemy.speed;
        Play("wait 0.8");
        Assert.True(enemy.speed > slow && enemy.gameObject.activeSelf && !Boom);
        Play("wait 1");
        Assert.True(!enemy.gameObject.activeSelf && Boom);
    }
}
