/*
 * Checks the splash and the main menu: the splash timing, settings toggles and difficulty, the
 * settings panel, the menu's wandering ball and enemies, the slow-device fallback and the scene
 * changes. The settings tests call Engine.Quit and then Restart, and expect every changed setting
 * back after the relaunch.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void SplashWaitsThenItsClipLoadsTheMenu()
    {
        Start();
        // The logo animator starts disabled, is enabled within 0.1 seconds, and the menu loads
        // about half a second later.
        Assert.False(Find<Animator>("logo").enabled);
        Play("wait 0.1");
        Assert.True(Find<Animator>("logo").enabled);
        Play("wait 0.5");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void MenuSettingsApplyAndLastAcrossARestart()
    {
        Start();
        // Each toggle turns on the option it names; two ChangeDifficult clicks set the difficulty
        // to -1, shown as Easy after the relaunch.
        Play("wait 1", "toggle Music on", "toggle Effects on", "toggle Eco on", "toggle Cyan on",
            "click Menu ChangeDifficult", "click Menu ChangeDifficult", "click Menu Rate", "wait 2");
        AudioSource music = Find<AudioSource>("Audio");
        // Music fades: after two seconds it is muted and nearly silent.
        Assert.True(music.mute && music.volume < 0.02f);
        Assert.False(Find<Camera>("Camera").hdr || Find<BloomOptimized>("Camera").enabled);
        Assert.Equal("EcoTail", Find<Renderer>("Trail").material.name);
        Assert.Equal(Color.cyan, Find<ParticleSystem>("Trail").colorOverLifetime.color.gradient.colorKeys[1].color);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(-15, Find<Transform>("DifficultIm").localPosition.y, 0);
        Assert.Equal((-1, 3.5f), (PlayerPrefs.GetInt("Dif"), Menu.EnemySpeed));
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.cysavel.lastlight", Output.ToString());

        Engine.Quit();
        Restart();
        Start();
        Play("wait 2");
        // After the relaunch every toggle reads back on, and the light takes the cyan colour.
        Assert.True(Find<Toggle>("Music").isOn && Find<Toggle>("Effects").isOn && Find<Toggle>("Eco").isOn && Find<Toggle>("Cyan").isOn);
        Assert.True(Find<AudioSource>("Audio").mute && Menu.DisableEffects && Application.targetFrameRate == 30);
        Assert.Equal(Color.cyan, Find<Light>("Light").color);
        Assert.Equal("Easy", Find<Text>("DifText").text);
        Play("toggle Music off", "wait 2");
        music = Find<AudioSource>("Audio");
        // Turning music off unmutes it, and it fades back to full volume within two seconds.
        Assert.False(music.mute || music.volume < 0.98f);
        Play("click Menu Play LevelSelect", "wait 1", "click LevelSelect LoadLevel 1", "wait 1");
        // With difficulty still at -1, the ball in level 1 moves at speed 10.
        Assert.Equal(10, Find<Player>("Player").speed);
    }

    [Fact]
    public void SettingsPanelKeepsTheStickAndShowsVkOnlyInRussian()
    {
        Start(SystemLanguage.Russian);
        // Turns the stick option on and goes back; the Close trigger should fire between 0.3 and
        // 0.6 seconds after Back.
        Play("wait 1", "click Menu OpenSettings true", "click Settings SetActive true", "wait 0.1", "toggle Stick on", "click Settings Back", "wait 0.3");
        // The VK object shows only in Russian.
        Assert.True(Find<Animator>("Menu").bools["Settings"] && Scenes.Find("VK").activeSelf);
        Assert.DoesNotContain("Close", Find<Animator>("Menu").triggers);
        Play("wait 0.3");
        Assert.False(Scenes.Find("Settings").activeSelf);
        Assert.Contains("Close", Find<Animator>("Menu").triggers);

        Engine.Quit();
        Restart();
        Start();
        Play("wait 1", "click Settings SetActive true", "wait 0.1");
        Assert.True(Find<Toggle>("Stick").isOn && Settings.useStick);
        Assert.False(Scenes.Find("VK").activeSelf);
    }

    [Fact]
    public void MenuBallWandersHidesFarEnemiesAndStopsItsShieldOnStart()
    {
        Start();
        Play("wait 1");
        // Only two enemies are active near the menu ball; moving one far away hides it on the next
        // frame, and moving it onto the ball shows it again.
        GameObject[] near = GameObject.FindGameObjectsWithTag("Enemy");
        Assert.Equal(2, near.Length);
        near[0].transform.position = new Vector3(20, 0, 20);
        Engine.Frame();
        Assert.False(near[0].activeSelf);
        near[0].transform.position = Find<Transform>("Player").position;
        Engine.Frame();
        Assert.True(near[0].activeSelf);
        Play("wait 5");
        float r = Find<Transform>("Player").position.magnitude;
        // After five seconds of wandering the ball stays between 1 and 3.5 units from the origin.
        Assert.InRange(r, 1, 3.5f);
        Assert.False(Find<Toggle>("Effects").isOn);
        Play("click Player StartGame");
        // Starting the game turns the shield off: no emission, no obstacle and a solid collider.
        Assert.False(Find<ParticleSystem>("LightShield").emission.enabled || Find<NavMeshObstacle>("LightShield").enabled || Find<Collider>("Player").isTrigger);
    }

    [Fact]
    public void SlowDeviceDropsHiddenEnemiesAndTurnsTheEffectsToggleOn()
    {
        // The frame rate is set before Start, so the game runs slow from the splash on.
        Play("fps 15");
        Start();
        while (Scene != "Menu") Engine.Frame();
        GameObject[] all = GameObject.FindGameObjectsWithTag("Enemy");
        Play("wait 3");
        all[21].transform.position = Find<Transform>("Player").position;
        Engine.Frame();
        // Enemy 21 should stay inactive even on the ball's position, and the Effects toggle should
        // be turned on with effects disabled.
        Assert.False(all[21].activeSelf);
        Assert.True(Find<Toggle>("Effects").isOn && Menu.DisableEffects);
    }

    [Fact]
    public void PlayLoadsTheChosenSceneWhenItsClipEndsAndASecondMenuKeepsOneManager()
    {
        Start();
        Play("wait 1", "toggle Eco on", "click Menu Play LevelSelect", "wait 0.4");
        // The scene changes only when the Play clip ends, between 0.4 and 0.6 seconds after the
        // click.
        Assert.Equal("Menu", Scene);
        Play("wait 0.2");
        Assert.Equal("LevelSelect", Scene);
        Play("click LevelSelect Back", "wait 1");
        Assert.Equal("Menu", Scene);
        // Going back to the menu must leave one LevelManager and one Audio object, and the Eco
        // toggle keeps its state.
        Assert.Single(GameObject.FindGameObjectsWithTag("LevelManager"));
        Assert.Single(GameObject.FindGameObjectsWithTag("Audio"));
        Assert.True(Find<Toggle>("Eco").isOn);
        Play("click Menu Play Infinity", "wait 0.6");
        // Infinity is expected to load as build index 51.
        Assert.Contains("Loaded scene 51 \"Infinity\"", Output.ToString());
    }
}
