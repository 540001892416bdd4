// The example's commands, one a line, as the player's taps, keys and waits would come to the game.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Runs one command line; returns false on quit. A wrong line prints one error line instead of throwing.
    /// </summary>
    public static bool Execute(string line)
    {
        // Passing null separators splits on any whitespace, and RemoveEmptyEntries drops the empty
        // pieces between repeated spaces, so "click  A  B" gives three words and a blank line
        // gives none.
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are skipped and keep the read loop going.
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        try
        {
            switch (w[0])
            {
                // The fourth word is optional: without it only parameterless methods match in
                // Click. A line with too few words throws IndexOutOfRangeException, which the
                // catch below turns into a bad-command line.
                case "click": Click(w[1], w[2], w.Length > 3 ? w[3] : null); return true;
                case "toggle": Switch(w[1], w[2]); return true;
                case "touch": Engine.SetTouch(true, new Vector3(Number(w[1]), Number(w[2]), 0)); return true;
                case "release": Engine.SetTouch(false, Input.mousePosition); return true;
                case "follow": Engine.RightClick(new Vector3(Number(w[1]), Number(w[2]), 0)); return true;
                case "axis": Engine.SetAxes(Number(w[1]), Number(w[2])); return true;
                case "fps": Engine.SetDeviceFps(Number(w[1])); return true;
                case "wait": Engine.Run(Number(w[1])); return true;
                case "show": Show(w[1]); return true;
                case "quit": Engine.Quit(); return false;
            }
            // Reached only when no case matched, because every known command returns inside the
            // switch.
            Console.WriteLine("Unknown command: " + line);
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is InvalidCastException || e is OverflowException)
        {
            // Only missing words and parse or conversion failures are reported here. Any other
            // exception propagates to the caller.
            Console.WriteLine("Bad command: " + line);
        }
        return true;
    }

    /// <summary>
    /// InvariantCulture makes "0.5" parse as one half whatever the machine's locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static GameObject Find(string name)
    {
        // Scenes.Find also reaches inactive objects of the current scene, so hidden buttons can
        // still be clicked.
        GameObject g = Scenes.Find(name);
        if (g == null) Console.WriteLine("No object named " + name);
        return g;
    }

    static void Click(string name, string method, string arg)
    {
        GameObject g = Find(name);
        if (g == null) return;
        // SetActive with an argument belongs to the GameObject itself rather than to a script, so
        // it is handled before the method search. bool.Parse accepts "true" or "false" in any
        // case, and anything else throws FormatException.
        if (method == "SetActive" && arg != null)
        {
            g.SetActive(bool.Parse(arg));
            return;
        }
        foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
            foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] ps = m.GetParameters();
                // A method matches by name and by arity: no parameters when no argument was given,
                // exactly one when one was. The first match in component order runs, and the
                // search then stops.
                if (m.Name != method || ps.Length != (arg == null ? 0 : 1)) continue;
                // Convert.ChangeType turns the word into the parameter's type; for example, "2"
                // becomes int 2 for an int parameter. Text that cannot be converted throws, and
                // the line is reported as bad.
                object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) };
                // An exception inside the invoked method arrives wrapped in
                // TargetInvocationException. It is printed with its inner exception, so the
                // remaining commands still run.
                try { m.Invoke(b, args); }
                catch (TargetInvocationException e) { Console.WriteLine("Exception in " + b.GetType().Name + "." + method + ": " + e.InnerException); }
                return;
            }
        // Reached only when no component had a method with that name and arity.
        Console.WriteLine("No method " + method + " on " + name);
    }

    static void Switch(string name, string state)
    {
        GameObject g = Find(name);
        if (g == null) return;
        Toggle t = g.GetComponent<Toggle>();
        // The state must be "on" or "off". Any other word throws FormatException and is reported
        // as a bad command.
        if (t == null) Console.WriteLine("No toggle on " + name);
        else if (state == "on" || state == "off") t.isOn = state == "on";
        else throw new FormatException();
    }

    static void Show(string name)
    {
        GameObject g = Find(name);
        if (g == null) return;
        Console.WriteLine(g.name + (g.activeInHierarchy ? " active" : " inactive") + " at " + g.transform.position + " turned " + g.transform.eulerAngles);
        Describe(g.transform);
    }

    static void Describe(Transform t)
    {
        // Every line gets the same two-space indent whatever the depth. "(hidden)" marks an object
        // that is inactive in the hierarchy, including one hidden by an inactive parent.
        string name = "  " + t.name + (t.gameObject.activeInHierarchy ? "" : " (hidden)");
        Text text = t.GetComponent<Text>();
        Toggle toggle = t.GetComponent<Toggle>();
        Image image = t.GetComponent<Image>();
        // Newlines are escaped so each component stays on one output line, and a null text prints
        // as empty.
        if (text != null) Console.WriteLine(name + " text \"" + (text.text ?? "").Replace("\n", "\\n") + "\" " + text.color);
        if (toggle != null) Console.WriteLine(name + " toggle " + (toggle.isOn ? "on" : "off"));
        if (image != null) Console.WriteLine(name + " image " + (image.enabled ? "on" : "off"));
        NavMeshObstacle obstacle = t.GetComponent<NavMeshObstacle>();
        if (obstacle != null) Console.WriteLine(name + " obstacle " + (obstacle.enabled ? "on" : "off"));
        // The recursion is depth-first: an object's own lines come before its children's, and the
        // children follow in transform order.
        foreach (Transform child in t) Describe(child);
    }
}
