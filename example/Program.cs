// The example's entry point: a fresh engine on the saved data, the system language from the first argument, then
// scene 0 and the commands read from standard input until quit or the end of the input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
        string data = Path.Combine(home == "" ? Directory.GetCurrentDirectory() : home, "TopDownGame");
        Directory.CreateDirectory(data);
        Engine.Reset(data);
        if (args.Length > 0) Engine.SetLanguage((SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[0], true));
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Commands.Execute(line)) return;
        }
        Engine.Quit();
    }
}
