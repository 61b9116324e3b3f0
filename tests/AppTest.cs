using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Starts the app as the start does, from a fresh world, and runs the start's commands.</summary>
public abstract class AppTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    protected readonly string prefsPath = Path.GetTempFileName();

    protected AppTest()
    {
        File.Delete(prefsPath);
        PlayerPrefs.path = prefsPath;
        Console.SetOut(output);
        Scene.Start();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefsPath);
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    protected string Run(params string[] lines)
    {
        output.GetStringBuilder().Clear();
        foreach (var line in lines) Commands.Run(line);
        return output.ToString();
    }

    protected static GameObject Find(string name) => Scene.Find(name);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static bool Shown(string name) => Find(name).activeSelf;
    protected static Transform Camera => Find("FreeplayCamera").transform;

    /// <summary>A CustomButton in its highlighted colour (blue), not its normal one (white).</summary>
    protected static bool Highlighted(string name) => Get<Image>(name).color.r == 0;
}
