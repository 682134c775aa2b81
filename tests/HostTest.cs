using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test boots the host afresh, with its own PlayerPrefs file, and reads what it prints.
/// </summary>
public abstract class HostTest : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected HostTest()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        PlayerData.Reset();
        PlayerData.playerVehicle = EVehicle.F1;
        MainScreen.combiJustUnlocked = false;
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(PlayerPrefs.path);
    }

    /// <summary>Runs host commands and returns what they printed, one line each.</summary>
    protected string[] Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string command in commands) Program.Command(command);
        return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }

    protected void StartRace(string car = "F1")
    {
        Program.Boot();
        Run("click " + car, "wait 1");
    }

    /// <summary>Pulls back a quarter of the screen, which eases to about 0.707, and lets go.</summary>
    protected void Launch()
    {
        Run("press 500 500", "move 500 308", "wait 0.5", "release");
    }

    protected static Vehicle player { get { return Vehicle.player; } }
    protected static GameController game { get { return GameController.Instance; } }

    /// <summary>Takes the obstacles and AI cars off the track, so a test places its own.</summary>
    protected static void ClearTrack()
    {
        foreach (TrackItem item in TrackManager.Instance.items)
        {
            if (item is Obstacle || item is Vehicle && item != player) UnityEngine.Object.Destroy(item.gameObject);
        }
        TrackManager.Instance.items.RemoveAll(i => !i);
        TrackManager.Instance.vehicles.RemoveAll(v => !v);
    }

    /// <summary>A prefab's copy on the player's lane, dist ahead of it.</summary>
    protected static T Ahead<T>(string prefab, float dist) where T : TrackItem
    {
        T item = GameResourceManager.Get<T>(prefab);
        TrackManager.Instance.AddTrackItem(item, 0f, player.track, false);
        item.SetPos(player.nodeIndex, player.normSegProgress, player.track);
        player.track.IncSegDist(ref item.normSegProgress, ref item.nodeIndex, dist);
        item.SetPos(item.nodeIndex, item.normSegProgress);
        return item;
    }
}
