/*
 * These xUnit tests cover free-ride tasks: a TaskGiver trigger starts its task, the FinishPoint
 * completes it and pays the reward, and Continue clears it. The tests check which givers are shown
 * for the chosen car, the 300-second wait before a giver offers again, the random giver's choice,
 * putting task objects back in place, and losing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FreeRideTests : GameTest
{
    static FreeRideTaskController Tasks { get { return GameManager.instance.freeRideTaskController; } }

    [Fact]
    public void A_task_giver_starts_its_task_and_the_finish_point_completes_it()
    {
        Start(GameRegime.Free);
        Run("wait 1");
        Assert.True(Active("TaskGiverTraktor"));
        Assert.False(Active("TaskGiverHarvester"));
        // TruckLog0 is moved away first, so the reset to the local origin below shows that
        // starting the task puts it back.
        Find("TruckLog0").transform.localPosition = new Vector3(9, 9, 9);

        Run("enter TaskGiverTraktor");
        Assert.Contains("Canvas/TaskPanel/Message: Drive the tractor to the finish flag", Show());
        // While the task panel is open, time is stopped; the Continue step later restores it to 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Active("Arrow"));
        Assert.False(Active("TaskGiverRandom"));
        Assert.False(Active("TaskGiverTraktor/Marker"));
        Assert.True(Active("TruckLog0"));
        Assert.Equal(new Vector3(0, 0, 0), Find("TruckLog0").transform.localPosition);
        // The task controller is moved to the finish point when the task starts.
        Assert.Equal(Find("FinishPoint").transform.position, Tasks.transform.position);

        Run("click TaskPanel/OK", "exit TaskGiverTraktor", "enter FinishPoint");
        Assert.Contains("Canvas/TaskCompletionMenu/Reward: 300", Show());
        // 700 after a 300 reward means 400 before it, and the new total is also saved under
        // GoldCurrent.
        Assert.Equal(700, PlayerData.Gold);
        Assert.Equal(700, PlayerPrefs.GetInt("GoldCurrent"));
        Assert.False(Active("TruckLog0"));
        Run("click Continue");
        Assert.Null(Tasks.CurrentTask);
        Assert.True(Active("TaskGiverRandom"));
        Assert.False(Active("Arrow"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void A_blocked_giver_offers_its_task_again_after_300_seconds()
    {
        Start(GameRegime.Free);
        Run("wait 1", "enter TaskGiverTraktor", "click TaskPanel/OK", "exit TaskGiverTraktor", "enter FinishPoint", "click Continue");

        Run("enter TaskGiverTraktor");
        // Right after completing, the same giver offers nothing; after a 300-second wait it offers
        // its task again.
        Assert.Null(Tasks.CurrentTask);
        Run("exit TaskGiverTraktor", "wait 300", "enter TaskGiverTraktor");
        Assert.NotNull(Tasks.CurrentTask);
        Assert.True(Active("TaskGiverTraktor/Marker") == false);
    }

    [Fact]
    public void The_random_giver_puts_back_the_objects_of_the_task_it_picked_next()
    {
        Start(GameRegime.Free);
        var giver = Get<TaskGiver>("TaskGiverRandom");
        Run("wait 1", "enter TaskGiverRandom", "click TaskPanel/OK", "exit TaskGiverRandom", "enter FinishPoint", "click Continue");
        // The next pick is made certain: the container is cut down to one task other than the one
        // just done, and that task's objects now include the Log.
        var next = giver.randomMissionContainer.First(t => t != giver.task);
        next.setObjectsActiveForTask.objects = new[] { Find("FinishPoint"), Find("Log") };
        giver.randomMissionContainer = new[] { next };
        var log = Find("Log").transform;
        var start = log.position;

        Run("wait 300", "enter TaskGiverRandom", "click TaskPanel/OK", "exit TaskGiverRandom");
        Assert.Same(next, Tasks.CurrentTask);
        // The Log is moved 5 units during the task and is expected back at its start 0.1 seconds
        // after Continue.
        log.position += new Vector3(5, 0, 0);
        Run("enter FinishPoint", "click Continue", "wait 0.1");
        Assert.Equal(start, log.position);
    }

    [Fact]
    public void Givers_of_the_other_car_stay_hidden_and_the_random_giver_picks_from_its_list()
    {
        // Starting on the harvester shows only the harvester giver. The random giver stays hidden,
        // but its task is still one from its own list.
        Start(GameRegime.Free, 0, CarType.Harvester);
        Run("wait 1");
        Assert.True(Active("TaskGiverHarvester"));
        Assert.False(Active("TaskGiverTraktor"));
        Assert.False(Active("TaskGiverRandom"));
        var random = Find("TaskGiverRandom").GetComponent<TaskGiver>();
        Assert.Contains(random.task, random.randomMissionContainer);
    }

    [Fact]
    public void Losing_ends_the_free_ride_task()
    {
        Start(GameRegime.Free);
        // Entering LoseTrigger during a task shows the lose screen, clears the task and hides the
        // arrow.
        Run("wait 1", "enter TaskGiverTraktor", "click TaskPanel/OK", "enter LoseTrigger", "wait 0.1");

        Assert.True(Active("LoseScreen"));
        Assert.Null(Tasks.CurrentTask);
        Assert.False(Active("Arrow"));
    }
}
