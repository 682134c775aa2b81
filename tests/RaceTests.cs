/*
 * Plays races through HostTest input scripts and checks GameController's stages, clock and
 * pullback launch. It also covers lane steering, how a race ends, the HUD, pause and the debug
 * keys. Tests begin with StartRace and usually Launch, then Run advances simulated time. Run
 * returns sound and tracking lines and, with "show", the visible objects.
 */
using System;
using UnityEngine;
using Xunit;

public class RaceTests : HostTest
{
    [Fact]
    public void PullingBackPastOnePercentAndLettingGoLaunchesInProportion()
    {
        StartRace();
        Assert.Contains("PullbackTutorial", Run("wait 4", "show"));

        // A 6-pixel drag stays under the one-percent threshold, so the stage is still INTRO.
        Run("press 500 500", "move 500 494");
        Assert.Equal(EStage.INTRO, game.stage);
        // A 192-pixel drag gives normPullback 0.707; the line is that share of
        // MAX_PULLBACK_DISTANCE plus NOSE_TO_WHEEL.
        Run("move 500 308", "wait 0.5");
        Assert.Equal(EStage.PULLBACK, game.stage);
        Assert.Equal(0.707f, game.normPullback, 2);
        Assert.Equal(0.707f * GameController.MAX_PULLBACK_DISTANCE + GameController.NOSE_TO_WHEEL, game.pullbackLine.line.localScale.y, 2);

        string[] launched = Run("release");
        Assert.Equal(EStage.RACING, game.stage);
        Assert.Contains("[sound] IngameLoop1", launched);
        // Launch speed is topSpeed scaled by normPullback.
        Assert.Equal(player.topSpeed * game.normPullback, player.speed, 1);
        // Distance starts behind the line, less the first frame's move.
        Assert.InRange(player.distanceTraveled, -0.707f * GameController.MAX_PULLBACK_DISTANCE, -0.45f);
    }

    [Fact]
    public void TheClockRunsBeepsAndChecksPointsTopItUp()
    {
        StartRace();
        // The clock stays at zero until launch, then starts at INIT_TIME.
        Assert.Equal(0f, game.timeRemaining);
        Launch();
        Assert.Equal(GameController.INIT_TIME, game.timeRemaining, 1);

        float before = game.timeRemaining;
        // Placing the car at the second checkpoint's distance adds 20 s, so after 0.5 s before +
        // 20 - 0.5 remains.
        player.distanceTraveled = Checkpoint.checkpoints[1].nextDistance;
        Run("wait 0.5");
        Assert.Equal(before + 20f - 0.5f, game.timeRemaining, 1);
        Assert.Equal(1, game.checkpointsReached);

        // With every checkpoint out of reach the clock runs out, giving six beep3 sounds and one
        // barrier hit before RESULTS.
        foreach (Checkpoint checkpoint in Checkpoint.checkpoints) checkpoint.nextDistance = float.MaxValue;
        string[] sounds = Run("wait 50");
        Assert.Equal(6, Array.FindAll(sounds, s => s == "[sound] beep3").Length);
        Assert.Single(sounds, "[sound] BarrierHit");
        Assert.Equal(EStage.RESULTS, game.stage);
    }

    [Fact]
    public void AddTimeTopsUpLessEachTimeAndRestartsAnExpiredClock()
    {
        StartRace();
        Launch();
        // The key combination empties the clock, so the first AddTime restarts it at 20.
        Run("key RightAlt+RightControl+Z");
        game.AddTime();
        Assert.Equal(20f, game.timeRemaining, 2);
        // Each later top-up is one second less, 19, 18 and so on, and it floors at 5, so the pass
        // with expected 4 still adds 5.
        for (float expected = 19f; expected >= 4f; expected--)
        {
            float before = game.timeRemaining;
            game.AddTime();
            Assert.Equal(Mathf.Max(expected, 5f), game.timeRemaining - before, 2);
        }
    }

    [Fact]
    public void TapsAndSwipesSteerBetweenLanesAndEndTheSteerTutorial()
    {
        // Reflection sets the private static flag so the steer tutorial shows.
        typeof(HUD).GetField("showSteerTutorial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
        StartRace();
        Launch();
        Assert.Contains("SteerTutorial", Run("wait 1", "show"));

        // Presses in the top band do not steer; a tap on the left half moves one lane left.
        Run("press 100 760", "release", "press 900 300", "release");
        Assert.Equal(TrackManager.Instance.tracks[2], player.track);
        Run("press 100 300", "release");
        Assert.Equal(TrackManager.Instance.tracks[1], player.track);
        Assert.DoesNotContain("SteerTutorial", Run("wait 0.1", "show"));

        // The wait lets the previous change finish; a 30-pixel rightward swipe then moves one lane
        // right and leaves changeLane at 1.
        Run("wait 1", "press 500 300", "move 530 300", "release");
        Assert.Equal(TrackManager.Instance.tracks[2], player.track);
        Assert.Equal(1, player.changeLane);
    }

    [Fact]
    public void TheRaceEndsOnlyWhenTheCarHasStoppedAndRecordsTheBest()
    {
        // A best of 5 is passed within seconds, so the record highlight shows with a nonzero
        // alpha.
        PlayerData.RecordDistance(5f, EVehicle.F1);
        StartRace();
        ClearTrack();
        Launch();
        string[] racing = Run("wait 4", "show");
        Assert.Contains(racing, s => s.StartsWith("RecordHighlight (alpha") && !s.EndsWith("0.00)"));

        foreach (Checkpoint checkpoint in Checkpoint.checkpoints) checkpoint.nextDistance = float.MaxValue;
        // At 18 s the clock is at zero but the car still rolls, so the stage stays RACING until it
        // stops.
        Run("wait 18");
        Assert.Equal(0f, game.timeRemaining);
        Assert.True(player.speed > 0f);
        Assert.Equal(EStage.RACING, game.stage);

        string[] results = Run("wait 10", "show");
        Assert.Equal(EStage.RESULTS, game.stage);
        // The stored best equals the final distance, printed with "000.00", so 12.3 would show as
        // 012.30.
        Assert.Equal(player.distanceTraveled, PlayerData.GetPersonalBest(EVehicle.F1));
        Assert.Contains("Record: " + player.distanceTraveled.ToString("000.00"), results);
    }

    [Fact]
    public void TheHudShowsTheRace()
    {
        StartRace();
        Assert.DoesNotContain("MainHud", Run("show"));
        Launch();
        string[] shown = Run("wait 1", "show");
        Assert.Contains("MainHud", shown);
        Assert.Contains("SpeedoText: 100", shown);
        Assert.Contains("Pip9", shown);
        Assert.Contains(shown, s => s.StartsWith("Distance: ") && Mathf.Abs(float.Parse(s.Substring(10)) - player.distanceTraveled) < 0.2f);

        player.PickupCollected();
        player.Impact();
        Run("wait 0.05");
        // One pickup fills 1/15 of the reveal image's width.
        Assert.Equal(1f / 15f, HUD.Instance.gui_pickupMask.transform.Find("pickupReveal/image anchor/image").localScale.x, 3);
        // The impact leaves the speedo displaced from the origin.
        Assert.NotEqual(Vector3.zero, HUD.Instance.gui_speedo.transform.position);

        // Under six seconds the pips blank for a quarter second in every half.
        Run("key RightAlt+RightControl+Z");
        // After the clock is emptied, AddTime(5f) leaves exactly five seconds.
        game.AddTime(5f);
        Assert.Contains("SpeedoText: 028", Run("wait 0.01", "show"));
        bool blank = false, lit = false;
        // Sampling every 0.02 s for 0.6 s spans more than one half-second cycle, so both a blank
        // phase and a lit phase are caught.
        for (int i = 0; i < 30; i++)
        {
            Run("wait 0.02");
            blank |= !HUD.Instance.gui_pips[0].visible;
            lit |= HUD.Instance.gui_pips[2].visible && !HUD.Instance.gui_pips[3].visible;
        }
        Assert.True(blank && lit);
    }

    [Fact]
    public void PauseFreezesTheRaceAndMenuRestartAndTheDebugKeysLeaveIt()
    {
        StartRace();
        Launch();
        Run("wait 1", "click Pause");
        // While paused, timeRemaining must not change at all.
        float frozen = game.timeRemaining;
        Assert.Contains("PausePanel", Run("wait 1", "show"));
        Assert.Equal(frozen, game.timeRemaining);
        Run("click Pause", "wait 1");
        Assert.True(game.timeRemaining < frozen);

        GameController first = game;
        Run("click Pause", "click Restart", "wait 1");
        // Restart builds a new GameController back in INTRO and returns timeScale to 1.
        Assert.NotEqual(first, game);
        Assert.Equal(EStage.INTRO, game.stage);
        Assert.Equal(1f, Time.timeScale);

        // The E and Q combinations switch the vehicle; the choice after Q differs from the one
        // after E, and the spawned player is named after PlayerData.playerVehicle.
        Run("key RightAlt+RightControl+E", "wait 1");
        EVehicle next = PlayerData.playerVehicle;
        Run("key RightAlt+RightControl+Q", "wait 1");
        Assert.NotEqual(next, PlayerData.playerVehicle);
        Assert.Equal(PlayerData.playerVehicle.ToString(), player.name);

        // The Escape combination, like Menu from pause, returns to the Main level showing the F1
        // button.
        Assert.Contains("F1", Run("key RightAlt+RightControl+Escape", "wait 1", "show"));
        Assert.Equal("Main", Application.loadedLevelName);
        StartRace();
        Assert.Contains("F1", Run("click Pause", "click Menu", "wait 1", "show"));
    }
}
