/*
 * Checks that state survives a quit followed by a new Start. This covers gold, the tutorial flag,
 * field progress, car positions, bought cargo, winery boxes and wine, including mission play
 * between free rides and a deleted save file.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    /// <summary>
    /// This is read on each use rather than stored, so it follows the current persistent path.
    /// </summary>
    static string SaveFile { get { return Path.Combine(Application.persistentDataPath, "playerDatav0_2.dat"); } }

    [Fact]
    public void A_free_ride_quit_and_started_again_is_back_as_it_was_left()
    {
        Start(GameRegime.Free);
        Run("wait 1", "enter Bandit750_Container/Zone", "click PlugButton");
        // A capacity of 500 is set after hitching so that the winery visit unloads grape into a
        // grape box, which the later asserts on the grape stack expect.
        PlayerData.instance.playerTrailers.First(t => t.type == TraktorInstrumentType.Bandit750_Container).Capacity = 500;
        Run("enter Winary", "enter Shop", "click ShopButton", "wait 0.1", "click Sugar", "click Home", "click PlugButton",
            "enter plow/Zone", "click PlugButton", "enter Field", "enter Repair");
        Get<CargoContainer>("Bandit750_Container/Container").Wine = 3;
        var carPosition = Find("Repair").transform.position;
        Run("quit");

        Start(GameRegime.Free);
        Run("wait 0.1");
        // 280 matches a starting 400 less the 120 sugar price shown in the shop.
        Assert.Equal(280, PlayerData.Gold);
        Assert.Equal(1, PlayerData.tutorialCompleted);
        Assert.All(GameManager.instance.fieldsController.farmFields[0].fieldInfo.cells.Cast<FieldCellInfo>(), c => Assert.Equal(FieldState.Plowed, c.state));
        Assert.Equal(TraktorInstrumentType.Fertilizer, GameManager.instance.fieldsController.farmFields[0].fieldRequiresInstrument);
        // The tractor comes back where it was left, at the Repair point, and the container keeps
        // its 3 wine.
        Assert.Equal(carPosition, Find("HeadTracktor").transform.position);
        Assert.True(Get<ShopCargo>("Bandit750_Container").SugarBought);
        Assert.True(Active("SugarBags"));
        Assert.Equal(1, Get<Winary>("Winary").grapeBoxSpawner.countCurrent);
        Assert.Equal(1, Find("GrapeStore/Stack").GetComponentsInChildren<Transform>().Count(b => b.gameObject.activeSelf && b.name.StartsWith("GrapeBox")));
        Assert.Equal(3, Get<CargoContainer>("Bandit750_Container/Container").Wine);
    }

    [Fact]
    public void A_mission_saves_the_car_positions_that_free_ride_stored()
    {
        Start(GameRegime.Free);
        Run("wait 1", "enter Repair", "click NextCar", "enter Shop", "quit");

        Start(GameRegime.Mission, 2);
        // A mission started and quit in between must not overwrite the car positions that free
        // ride stored.
        Run("wait 1", "quit");

        Start(GameRegime.Free);
        Run("wait 0.1");
        Assert.Equal(Find("Repair").transform.position, Find("HeadTracktor").transform.position);
        Assert.Equal(Find("Shop").transform.position, Find("Harvester").transform.position);
    }

    [Fact]
    public void A_start_with_the_gold_saved_but_no_file_writes_one_with_the_defaults()
    {
        Start(GameRegime.Free);
        PlayerData.Gold = 900;
        Run("quit");
        // With the file gone but the 900 gold still kept, the next Start writes a new file with
        // the defaults: a seeder capacity of 1000 and two cars.
        File.Delete(SaveFile);

        Start(GameRegime.Free);
        Assert.True(File.Exists(SaveFile));
        Assert.Equal(900, PlayerData.Gold);
        Assert.Equal(1000, PlayerData.instance.playerTrailers.First(t => t.type == TraktorInstrumentType.Seeder).Capacity);
        Assert.Equal(2, PlayerData.instance.playerCars.Length);
    }

    [Fact]
    public void Without_free_ride_gold_saved_the_file_is_read_all_the_same()
    {
        Start(GameRegime.Mission, 1);
        Run("wait 1", "enter FinishPoint");
        // The highestLevel written by a mission win must be read back by the next mission start,
        // even with no free ride run.
        Assert.Equal(2, PlayerData.highestLevel);

        Start(GameRegime.Mission, 2);
        Assert.Equal(2, PlayerData.highestLevel);
        Assert.Equal(1, PlayerData.tutorialCompleted);
    }
}
