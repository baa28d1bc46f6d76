/*
 * Gives each xunit test a fresh game. Each test gets a private temporary save folder, engine
 * output captured into one string, a launched scene with a command runner over it, and cleanup
 * plus an error check on dispose. Tests run one at a time because the output writer, the
 * environment variable and game state are shared statics.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test: its own save folder, a new world, the host's commands, and no error logged.</summary>
public abstract class GameTest : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter log = new StringWriter();
    Commands commands;

    protected GameTest()
    {
        Directory.CreateDirectory(folder);
        // This is set before any Start, so the game sees the per-test folder from its first read.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        Engine.Output = log;
    }

    protected void Start(GameRegime regime, int level = 0, CarType car = CarType.Traktor)
    {
        Launcher.Start(regime, level, car);
        commands = new Commands(log);
    }

    protected void StartMission(ItemType mission)
    {
        Start(GameRegime.Mission, Array.IndexOf(GameScene.Missions, mission));
        Run("wait 1");
    }

    /// <summary>Runs the commands; what they printed.</summary>
    protected string Run(params string[] lines)
    {
        // Only text written after this offset is returned, so each call yields just what its own
        // commands printed. Start must have run first, or commands is still null.
        int from = log.GetStringBuilder().Length;
        foreach (var line in lines) commands.Run(line);
        return log.ToString().Substring(from);
    }

    protected string Show()
    {
        return Run("show");
    }

    protected static GameObject Find(string name)
    {
        return Commands.Find(name);
    }

    protected static T Get<T>(string name)
    {
        return Find(name).GetComponent<T>();
    }

    protected static bool Active(string name)
    {
        return Find(name).activeInHierarchy;
    }

    public void Dispose()
    {
        Engine.Output = null;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
        // The folder is deleted before the error check, so a failing assert still leaves no files
        // behind.
        Directory.Delete(folder, true);
        Assert.Empty(Engine.Errors);
    }
}
