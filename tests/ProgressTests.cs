/*
 * Checks that a LevelManager's settings and unlocked levels persist: one instance writes them, the
 * engine quits and restarts, and a fresh instance must read them back.
 */
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
    static LevelManager NewLevelManager()
    {
        LevelManager lm = null;
        Engine.Build(() => { GameObject g = new GameObject("LevelManager"); g.tag = "LevelManager"; lm = g.AddComponent<LevelManager>(); });
        return lm;
    }

    [Fact]
    public void SettingsAndUnlockedLevelsLastAcrossARestart()
    {
        LevelManager lm = NewLevelManager();
        lm.SetSettingsKey("Eco", true);
        lm.UnlockAll();
        Engine.Quit();
        // The restart discards the first instance, so every assertion below reads only stored
        // data.
        Restart();
        lm = NewLevelManager();
        Assert.True(lm.GetSettingsKey("Eco"));
        Assert.All(lm.opened, Assert.True);
        Assert.True(lm.GetSettingsKey("AllOpened"));
    }
}
