/*
 * Checks how a run is lost and what follows. Lose zones and a grounded log open the lose screen
 * and pause time, a mission timer runs out, a finished mission keeps the timer from losing, and
 * checkpoints advance the task target.
 */
using UnityEngine;
using Xunit;

public class LoseTests : GameTest
{
    [Theory]
    [InlineData("LoseTrigger")]
    [InlineData("GameOverZone")]
    public void A_lose_zone_ends_the_game(string zone)
    {
        StartMission(ItemType.Plowed);
        Run("enter plow/Zone", "click PlugButton", "enter " + zone);

        Assert.True(Active("LoseScreen"));
        // A time scale of 0 is the pause, and Restart must bring it back to 1 after the short
        // wait.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Active("CommonGUI"));
        Assert.False(Active("GameGUI"));
        Assert.False(Active("PlowGUI"));
        Run("click LoseScreen/Restart", "wait 0.1");
        Assert.False(Active("LoseScreen"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void A_log_touching_the_ground_is_lost()
    {
        StartMission(ItemType.Plowed);
        Assert.True(Get<LineRenderer>("Rope0").enabled);
        // The log touching the terrain is raised through both the trigger and the collision
        // commands, and both rope line renderers must switch off with the loss.
        Run("enter Terrain Log", "hit Log Terrain");

        Assert.True(Active("LoseScreen"));
        Assert.True(Active("LostLogMessage"));
        Assert.False(Get<LineRenderer>("Rope0").enabled);
        Assert.False(Get<LineRenderer>("Rope1").enabled);
    }

    [Fact]
    public void The_mission_timer_counts_down_and_loses_when_it_runs_out()
    {
        StartMission(ItemType.Refuel);
        // After StartMission's one-second wait, the 90-second timer reads 01:29. Sixty more
        // seconds give 00:29, and the last 30 reach zero and the lose screen.
        Assert.Contains("Canvas/GameGUI/Timer/TimerText: 01:29", Show());
        Run("wait 60");
        Assert.Contains("Canvas/GameGUI/Timer/TimerText: 00:29", Show());
        Run("wait 30");
        Assert.True(Active("LoseScreen"));
    }

    [Fact]
    public void A_completed_mission_stops_the_timer_losing()
    {
        StartMission(ItemType.Refuel);
        Run("enter Refill", "click RefillButton");
        Assert.True(Active("WinMenu"));
        // The win menu sets the time scale to 0, so it is restored by hand; otherwise the
        // 90-second wait would not advance the timer past its end.
        Time.timeScale = 1f;
        Run("wait 90");

        Assert.False(Active("LoseScreen"));
        Assert.False(Active("Timer"));
    }

    [Fact]
    public void A_level_without_a_timer_hides_it()
    {
        StartMission(ItemType.Plowed);
        Assert.False(Active("TimerText"));
        Assert.False(Active("TimerBackground"));
    }

    [Fact]
    public void Checkpoints_move_the_target_to_the_next_and_the_last_hides_the_arrow()
    {
        StartMission(ItemType.Refuel);
        Assert.True(Active("Arrow"));
        // The target transform is held once, and each entered checkpoint must move it onto the
        // next checkpoint; the third one hides the arrow.
        var target = GameManager.instance.taskController.transform;
        Run("enter Checkpoint1");
        Assert.Equal(Find("Checkpoint2").transform.position, target.position);
        Assert.True(Active("Checkpoint2"));
        Assert.False(Active("Checkpoint1"));
        Run("enter Checkpoint2");
        Assert.Equal(Find("Checkpoint3").transform.position, target.position);
        Run("enter Checkpoint3");
        Assert.False(Active("Arrow"));
    }
}
