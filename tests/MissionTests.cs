/*
 * Checks how missions start and finish. It covers the opening message, money, gauges, car and
 * field state of a level, a task zone with its radius, the tutorial gate on level 1, and the win
 * menu's reward, save, Next, Restart and Menu paths.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests : GameTest
{
    [Fact]
    public void A_mission_level_starts_with_its_task_car_and_gauges()
    {
        StartMission(ItemType.Harvest);
        var screen = Show();

        Assert.Contains("Canvas/CareerPanel/Message: Level 6: Harvest the field", screen);
        Assert.Contains("Canvas/CommonGameGUI/Money/Value: 400", screen);
        Assert.Contains("Canvas/CommonGUI/Fuel: 100%", screen);
        Assert.Contains("Canvas/CommonGUI/Durability: 100%", screen);
        Assert.Equal(CarType.Harvester, GameManager.instance.playerCar.type);
        Assert.True(GameManager.instance.playerTransform.GetComponent<RCCCarControllerV2>().enabled);
        // The player car is placed exactly on the HarvestStart marker, and every cell of the first
        // field starts ready to harvest.
        Assert.Equal(Find("HarvestStart").transform.position, GameManager.instance.playerTransform.position);
        Assert.True(Active("HarvesterGUI"));
        Assert.All(GameManager.instance.fieldsController.farmFields[0].fieldInfo.cells.Cast<FieldCellInfo>(), c => Assert.Equal(FieldState.ReadyToBeHarvested, c.state));
    }

    [Fact]
    public void A_task_with_a_radius_has_its_target_zone_arrow_and_objects()
    {
        StartMission(ItemType.GoHomeWithTrailer);

        var taskController = GameManager.instance.taskController;
        Assert.True(taskController.GetComponent<SphereCollider>().enabled);
        // The task's sphere trigger has a radius of 10 around Home, and entering the task
        // controller itself is what wins the mission.
        Assert.Equal(10f, taskController.GetComponent<SphereCollider>().radius);
        Assert.Equal(Find("Home").transform.position, taskController.transform.position);
        Assert.True(Active("Arrow"));
        Assert.False(Active("Worker"));
        Assert.Equal(TraktorInstrumentType.Seeder, GameManager.instance.fieldsController.currentInstrument.type);

        Run("enter TaskController");
        Assert.True(Active("WinMenu"));
    }

    [Fact]
    public void The_tutorial_level_shows_its_task_once_the_tutorial_completes()
    {
        Start(GameRegime.Mission, 1);
        Assert.False(Active("CareerPanel"));
        // The flag starts at 0 in the fresh save folder, and 0.02 seconds of play are enough to
        // set it to 1 and show the level's task panel.
        Assert.Equal(0, PlayerData.tutorialCompleted);

        Run("wait 0.02");

        Assert.Equal(1, PlayerData.tutorialCompleted);
        Assert.Contains("Canvas/CareerPanel/Message: Level 1: Hitch the plow and plow the field", Show());
        Run("click CareerPanel/OK");
        Assert.False(Active("CareerPanel"));
    }

    [Fact]
    public void The_finish_point_wins_the_mission_and_next_level_starts_the_next_one()
    {
        StartMission(ItemType.Plowed);
        var printed = Run("enter FinishPoint");

        Assert.Contains("Canvas/WinMenu/Reward: 150", Show());
        // 550 is the starting 400 plus the reward of 150 shown on the win menu, and highestLevel
        // moves on to 2.
        Assert.Equal(550, PlayerData.Gold);
        Assert.Equal(2, PlayerData.highestLevel);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("Rate us: message shown", printed);
        Assert.False(Active("GameGUI"));
        // Winning writes the save file into the per-test folder.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "playerDatav0_2.dat")));

        Run("click Next", "wait 0.1");
        Assert.Equal(2, PlayerData.missionLevel);
        Assert.Contains("Canvas/CareerPanel/Message: Level 2: Hitch the fertilizer and fertilize the field", Show());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void A_level_below_the_highest_unlocks_nothing_and_the_win_menu_restarts_or_leaves()
    {
        Start(GameRegime.Mission, 3);
        var printed = Run("wait 1", "enter FinishPoint");
        // Finishing level 3 leaves highestLevel at 1, yet the rate-us prompt still prints.
        Assert.Equal(1, PlayerData.highestLevel);
        Assert.Contains("Rate us: message shown", printed);

        Run("click Restart", "wait 0.1");
        Assert.Equal(3, PlayerData.missionLevel);
        Assert.Contains("Level 3: Take the seeder to the shop and buy seeds", Show());
        Assert.False(Active("WinMenu"));

        // Restart replays the same level, so FinishPoint is entered again to bring the win menu
        // back before Menu goes to the menu scene.
        Run("enter FinishPoint", "click Menu");
        Assert.Contains("Scene: menu", Show());
    }
}
