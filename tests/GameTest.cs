// Each test starts from a fresh engine: no objects or scenes, time 0, a new empty data folder, fresh static
// fields of the game's classes; console output is captured so tests can read what the game printed.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    protected readonly StringWriter Output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Directory.CreateDirectory(Data);
        Engine.Reset(Data);
        Console.SetOut(Output);
    }

    /// <summary>As a new run of the game on the same device: fresh engine and statics, the same saved data.</summary>
    protected void Restart() { Engine.Reset(Data); }

    /// <summary>Starts the example's game at the splash and plays the given commands.</summary>
    protected void Start(SystemLanguage language = SystemLanguage.English)
    {
        Engine.SetLanguage(language);
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    protected void Play(params string[] commands)
    {
        foreach (string c in commands) Commands.Execute(c);
    }

    protected static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

    protected string Scene { get { return SceneManager.GetActiveScene().name; } }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(Data, true);
        Assert.DoesNotContain("Exception", Output.ToString());
    }
}
