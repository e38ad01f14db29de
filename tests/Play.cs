using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a fresh run through the player loop, with fresh PlayerPrefs, and plays it with the host's
/// commands (wait, click, tap, drag, key, screen, debug, ...), as fast as frames come.
/// </summary>
public static class Play
{
    private static StringWriter output;

    public static void Start(string script)
    {
        SoundManager.instance = null;
        Program.realTime = false;
        output = new StringWriter();
        Console.SetOut(output);
        Program.Start(script, null);
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Execute(command);
        }
    }

    /// <summary>
    /// The tune settings a test starts Blob's sing run with.
    /// </summary>
    public static SongConfig SingConfig()
    {
        SongConfig config = new SongConfig();
        config.timeAdjuster = 1.0;
        config.songButtonAdjust = 5.0;
        config.hitSound = "Bell";
        return config;
    }

    /// <summary>
    /// All the run has printed so far.
    /// </summary>
    public static string Output
    {
        get { return output.ToString(); }
    }

    /// <summary>
    /// What the host's screen command prints now.
    /// </summary>
    public static string Screen()
    {
        int start = output.GetStringBuilder().Length;
        Program.Execute("screen");
        return output.ToString().Substring(start);
    }
}
