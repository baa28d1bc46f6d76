/*
 * Drives the buildings and services through commands and checks gold, capacities, task counters
 * and UI. It covers the shop, the rewarded ad, refill and repair, the grain tube into the
 * container, winery boxes and wine, selling, barn delivery and the hired worker. Expected gold is
 * written as a sum that starts from the 400 a mission begins with.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : GameTest
{
    /// <summary>
    /// Returns the saved record for a trailer type; First throws if the save holds none of that
    /// type.
    /// </summary>
    static PlayerTrailer Trailer(TraktorInstrumentType type)
    {
        return PlayerData.instance.playerTrailers.First(t => t.type == type);
    }

    /// <summary>
    /// Both properties look the object up on every read, so nothing found before a restart is
    /// reused.
    /// </summary>
    static CargoContainer Container { get { return Get<CargoContainer>("Bandit750_Container/Container"); } }
    static ShopCargo Cargo { get { return Get<ShopCargo>("Bandit750_Container"); } }

    [Fact]
    public void The_shop_sells_seeds_for_the_hitched_seeder()
    {
        StartMission(ItemType.SeedsBought);
        // The seeder is hitched before the shop is entered, and the 0.1-second wait lets the menu
        // open. With it hitched, only Seeds among the checked buttons can be tapped.
        Run("enter terra_Seeder/Zone", "click PlugButton", "enter Shop", "click ShopButton", "wait 0.1");
        var screen = Show();
        Assert.Contains("Canvas/ShopMenu/SeedsPrice: 150", screen);
        Assert.Contains("Canvas/ShopMenu/FertilizerPrice: 100", screen);
        Assert.Contains("Canvas/ShopMenu/SugarPrice: 120", screen);
        Assert.Contains("[Canvas/ShopMenu/Seeds] can be tapped", screen);
        Assert.Contains("[Canvas/ShopMenu/Sugar] cannot be tapped", screen);
        Assert.Contains("[Canvas/ShopMenu/Earn] cannot be tapped", screen);
        Assert.Equal(0f, Time.timeScale);

        Run("click Seeds");
        // 400 - 150 + 250 = 500: the starting gold, less the shown seed price, plus 250.
        Assert.Equal(400 - 150 + 250, PlayerData.Gold);
        // Buying seeds sets the seeder to 1000, the same value a fresh save gives it.
        Assert.Equal(1000, Trailer(TraktorInstrumentType.Seeder).Capacity);
        Assert.Equal(1, GameManager.instance.taskController.SeedsBought);
        Assert.True(Active("WinMenu"));
    }

    [Fact]
    public void The_shop_loads_sugar_on_the_container_until_the_trailer_is_full()
    {
        StartMission(ItemType.SugarBought);
        Run("enter Bandit750_Container/Zone", "click PlugButton", "enter Shop", "click ShopButton", "wait 0.1", "click Sugar");

        // 400 - 120 + 550 = 830, where 120 is the shown sugar price; one purchase already brings
        // up the Full trailer message.
        Assert.Equal(400 - 120 + 550, PlayerData.Gold);
        Assert.True(Cargo.SugarBought);
        Assert.True(Active("SugarBags"));
        Assert.Contains("Canvas/ShopMenu/Message: Full trailer", Show());
        Assert.True(Active("WinMenu"));

        Run("click Home");
        Assert.False(Active("ShopMenu"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void The_shop_has_nothing_without_a_trailer_nor_without_the_gold()
    {
        StartMission(ItemType.SeedsBought);
        Run("enter Shop");
        // With nothing hitched, the shop shows the no-trailer popup and no shop button; the curly
        // apostrophe in the label must match exactly.
        Assert.Contains("Canvas/Popup/Label: You don’t have any trailer.", Show());
        Assert.False(Active("ShopButton"));

        // 100 gold is below the 150 seed price, so Seeds cannot be tapped and clicking it leaves
        // the gold as it was.
        PlayerData.Gold = 100;
        Run("enter terra_Seeder/Zone", "click PlugButton", "enter Shop", "click ShopButton", "wait 0.1");
        Assert.Contains("[Canvas/ShopMenu/Seeds] cannot be tapped", Show());
        Run("click Seeds");
        Assert.Equal(100, PlayerData.Gold);
    }

    [Fact]
    public void A_watched_ad_pays_150_once_while_the_shop_is_open()
    {
        StartMission(ItemType.SugarBought);
        // The private static delegate field is read by reflection and invoked as an Action while
        // the shop is open, which takes gold from 400 to 550.
        var adWatched = typeof(MIBEVO_Show).GetField("IncentivizedComplited", BindingFlags.Static | BindingFlags.NonPublic);
        Run("enter Bandit750_Container/Zone", "click PlugButton", "enter Shop", "click ShopButton", "wait 0.1");
        ((System.Action)adWatched.GetValue(null))();
        Assert.Equal(550, PlayerData.Gold);

        Run("click Home");
        // Closing the shop with Home sets the field to null, so the payment is no longer hooked
        // up.
        Assert.Null(adWatched.GetValue(null));
    }

    [Fact]
    public void Refilling_fills_the_tank_for_70_gold()
    {
        StartMission(ItemType.Refuel);
        Run("enter Refill");
        Assert.Contains("Canvas/CommonGUI/RefillButton/Caption: Refill", Show());
        Run("click RefillButton");

        Assert.Equal(100f, PlayerData.Fuel);
        // 400 - 70 + 800 = 1130, where 70 is the refill price.
        Assert.Equal(400 - 70 + 800, PlayerData.Gold);
        Assert.Equal(1, GameManager.instance.taskController.Refueled);
        Assert.False(Active("RefillButton"));
        Assert.True(Active("WinMenu"));
    }

    [Fact]
    public void Repairing_mends_the_car_for_120_gold_and_leaving_hides_the_button()
    {
        StartMission(ItemType.Repaired);
        Run("enter Repair");
        Assert.True(Active("RepairButton"));
        // Leaving the zone hides the button, so the zone has to be entered again before clicking.
        Run("exit Repair");
        Assert.False(Active("RepairButton"));

        Run("enter Repair", "click RepairButton");
        Assert.Equal(100f, PlayerData.Durability);
        // 400 - 120 + 850 = 1130, where 120 is the repair price.
        Assert.Equal(400 - 120 + 850, PlayerData.Gold);
        Assert.Equal(1, GameManager.instance.taskController.Repaired);
    }

    [Fact]
    public void A_full_tank_needs_no_refill_nor_repair_and_too_little_gold_pays_for_neither()
    {
        StartMission(ItemType.Plowed);
        Run("enter Refill");
        Assert.Contains("Canvas/Popup/Label: You don't need to refill", Show());
        Assert.False(Active("RefillButton"));

        Run("wait 5", "enter Repair");
        Assert.Contains("Canvas/Popup/Label: You don't need to repair", Show());

        PlayerData.Gold = 100;
        // Durability is forced to 50 and gold to 100, below the 120 price. The zone is then left
        // and re-entered so the button reflects the new values: it cannot be tapped, and a click
        // prints so and leaves durability at 50.
        PlayerData.Durability = 50f;
        Run("exit Repair", "enter Repair");
        Assert.Contains("[Canvas/CommonGUI/RepairButton] cannot be tapped", Show());
        // Either a sub-text is shown or the button is non-interactable, and the assertion accepts
        // both.
        Assert.True(Active("RepairSubText") || !Get<Button>("RepairButton").interactable);
        Assert.Contains("RepairButton cannot be tapped", Run("click RepairButton"));
        Assert.Equal(50f, PlayerData.Durability);
    }

    [Fact]
    public void The_open_tube_fills_the_container_a_unit_every_0_3_seconds()
    {
        StartMission(ItemType.LoadedInContainer);
        Assert.Equal(100, GameManager.instance.currentPlayerCarInfo.Capacity);
        // The tube is opened before the container is entered, and the Grain particles play while
        // it pours.
        Run("click FillTubeButton", "enter Bandit750_Container/Container");
        Assert.True(Get<ParticleSystem>("Grain").isPlaying);
        Run("wait 1.1");

        // 1.1 seconds give 4 units: the container reads 4, the car drops from 100 to 96, and the
        // task counter matches. Only the first grape visual is on so far.
        Assert.Equal(4, Container.ContainerCapacity);
        Assert.Equal(96, GameManager.instance.currentPlayerCarInfo.Capacity);
        Assert.Equal(4, GameManager.instance.taskController.LoadedInContainer);
        Assert.True(Active("Grape0"));
        Assert.False(Active("Grape1"));
        Run("wait 2");
        Assert.True(Active("WinMenu"));
    }

    [Fact]
    public void A_full_container_takes_no_more()
    {
        StartMission(ItemType.LoadedInContainer);
        // A container already at 1000 takes nothing. After 0.1 seconds the car still holds 100,
        // the counter stays 0, a full-trailer popup shows, and every grape visual is on.
        Trailer(TraktorInstrumentType.Bandit750_Container).Capacity = 1000;
        Run("click FillTubeButton", "enter Bandit750_Container/Container", "wait 0.1");

        Assert.Equal(1000, Container.ContainerCapacity);
        Assert.Equal(100, GameManager.instance.currentPlayerCarInfo.Capacity);
        Assert.Equal(0, GameManager.instance.taskController.LoadedInContainer);
        Assert.Contains("Pull/Popup/InGamePopup(Clone)/Text: Trailer is full!", Show());
        Assert.All(Container.grapeContainers, g => Assert.True(g.activeSelf));
    }

    [Fact]
    public void The_winery_unloads_grape_into_a_grape_box()
    {
        StartMission(ItemType.GrapeDeliveredToWinary);
        // The 500 units are emptied to 0 at the winery, and one grape box appears in the store
        // stack.
        Assert.Equal(500, Container.ContainerCapacity);
        Run("enter Bandit750_Container/Zone", "click PlugButton", "enter Winary");

        var winary = Get<Winary>("Winary");
        Assert.Equal(1, winary.grapeBoxSpawner.countCurrent);
        // Only active children named GrapeBox are counted, so inactive boxes do not add to the
        // total.
        Assert.Equal(1, Find("GrapeStore/Stack").GetComponentsInChildren<Transform>().Count(b => b.gameObject.activeSelf && b.name.StartsWith("GrapeBox")));
        Assert.Equal(0, Container.ContainerCapacity);
        Assert.False(Active("Grape0"));
        Run("wait 2");
        Assert.True(Active("WinMenu"));
    }

    [Fact]
    public void The_winery_unloads_sugar_into_a_sugar_box()
    {
        StartMission(ItemType.SugarDeliveredToWinary);
        Assert.True(Active("SugarBags"));
        Run("enter Winary");

        // Sugar aboard becomes one sugar box, and the bought flag and bag visuals are cleared.
        Assert.Equal(1, Get<Winary>("Winary").sugarBoxSpawner.countCurrent);
        Assert.False(Cargo.SugarBought);
        Assert.False(Active("SugarBags"));
        Run("wait 3");
        Assert.True(Active("WinMenu"));
    }

    [Fact]
    public void In_free_ride_the_winery_makes_wine_from_a_grape_box_and_a_sugar_box_and_it_sells()
    {
        Start(GameRegime.Free);
        Run("wait 1", "enter Bandit750_Container/Zone", "click PlugButton");
        // Capacity 500 makes the first winery visit yield a grape box; sugar is then bought and
        // brought back, so the winery holds one box of each.
        Trailer(TraktorInstrumentType.Bandit750_Container).Capacity = 500;
        Run("enter Winary", "enter Shop", "click ShopButton", "wait 0.1", "click Sugar", "click Home", "enter Winary");
        var winary = Get<Winary>("Winary");
        Assert.Equal(1, winary.grapeBoxSpawner.countCurrent);
        Assert.Equal(1, winary.sugarBoxSpawner.countCurrent);

        // Exiting and entering again uses up both boxes and fills the container to MaxWine.
        Run("exit Winary", "enter Winary");
        Assert.Equal(Container.MaxWine, Container.Wine);
        Assert.Equal(0, winary.grapeBoxSpawner.countCurrent);
        Assert.Equal(0, winary.sugarBoxSpawner.countCurrent);
        Assert.False(Active("SugarStore/Stack/SugarBox[0:0:0]"));

        Run("enter SellPoint", "click SellButton");
        // The sale pays 60 per unit, so the popup shows 60 times MaxWine.
        Assert.Contains("Canvas/Popup/Label: Sold for " + 60 * Container.MaxWine, Show());
        Assert.Equal(0, Container.Wine);
    }

    [Fact]
    public void A_container_at_a_winery_without_a_sugar_box_or_with_bought_fertilizer_gets_no_wine()
    {
        Start(GameRegime.Free);
        Run("wait 1", "enter Bandit750_Container/Zone", "click PlugButton");
        Trailer(TraktorInstrumentType.Bandit750_Container).Capacity = 500;
        // With only a grape box in store, exiting and re-entering makes no wine.
        Run("enter Winary", "exit Winary", "enter Winary");

        Assert.Equal(0, Container.Wine);
        Assert.Equal(1, Get<Winary>("Winary").grapeBoxSpawner.countCurrent);

        // Sugar is bought and delivered, then fertilizer is bought. Entering with FertilizerBought
        // set still gives no wine, and the sugar box stays unused.
        Run("enter Shop", "click ShopButton", "wait 0.1", "click Sugar", "click Home", "enter Winary",
            "enter Shop", "click ShopButton", "wait 0.1", "click Fertilizer", "click Home", "enter Winary");
        Assert.Equal(0, Container.Wine);
        Assert.True(Cargo.FertilizerBought);
        Assert.Equal(1, Get<Winary>("Winary").sugarBoxSpawner.countCurrent);
    }

    [Fact]
    public void Wine_sells_for_60_a_bottle()
    {
        StartMission(ItemType.Sold);
        Run("enter SellPoint", "click SellButton");

        // 400 + 360 + 750 = 1510, where 360 is six bottles at 60.
        Assert.Equal(400 + 360 + 750, PlayerData.Gold);
        Assert.Equal(0, Container.Wine);
        Assert.All(Container.wineContainers, w => Assert.False(w.activeSelf));
        Assert.True(Active("WinMenu"));
    }

    [Fact]
    public void Nothing_to_sell_says_so()
    {
        StartMission(ItemType.Plowed);
        // The sell point is entered by the container, and the popup replaces the sell button.
        Run("enter SellPoint Bandit750_Container");
        Assert.Contains("Canvas/Popup/Label: YOU DON'T HAVE ANYTHING TO SELL", Show());
        Assert.False(Active("SellButton"));
    }

    [Fact]
    public void Fertilizer_bought_and_brought_to_the_barn_refills_the_fertilizer_trailer()
    {
        StartMission(ItemType.DeliveredToHomeStore);
        // The fertilizer trailer is emptied first, so its refill to 3000 on delivery is visible.
        Trailer(TraktorInstrumentType.Fertilizer).Capacity = 0;
        Run("enter Bandit750_Container/Zone", "click PlugButton", "enter Shop", "click ShopButton", "wait 0.1", "click Fertilizer", "click Home");
        Assert.True(Cargo.FertilizerBought);

        // The container reaches Home with FertilizerBought set, and the delivery clears the flag.
        Run("enter Home Bandit750_Container");
        Assert.Contains("Canvas/Popup/Label: You successfully delivered your purchases.", Show());
        Assert.False(Cargo.FertilizerBought);
        Assert.Equal(3000, Trailer(TraktorInstrumentType.Fertilizer).Capacity);
        Assert.True(Active("WinMenu"));
    }

    [Fact]
    public void The_player_at_the_barn_is_told_what_it_is()
    {
        StartMission(ItemType.Plowed);
        Run("enter Home");
        // The label has no space after the full stop and must match exactly as written.
        Assert.Contains("Canvas/Popup/Label: This is your barn.You store all your stuff here", Show());
    }

    [Fact]
    public void A_hired_worker_does_the_next_step_of_the_field_in_10_seconds()
    {
        Start(GameRegime.Free);
        Run("wait 1", "enter Worker");
        var screen = Show();
        Assert.Contains("Canvas/WorkerDialog/Text1: Plow ", screen);
        Assert.Contains("Canvas/WorkerDialog/Text2:  this field for 100", screen);
        Assert.Equal(0f, Time.timeScale);

        Run("click Accept", "wait 5");
        // After Accept the job takes 10 seconds: 5 show 50% on the progress text, and 6 more
        // finish it. The 300 gold matches 400 less the 100 fee.
        Assert.Equal("50%", Get<TextMesh>("Worker/Progress").text);
        Run("wait 6");
        Assert.All(GameManager.instance.fieldsController.farmFields[0].fieldInfo.cells.Cast<FieldCellInfo>(), c => Assert.Equal(FieldState.Plowed, c.state));
        Assert.Equal(300, PlayerData.Gold);
        Assert.Contains("Canvas/WorkerFinishDialog/Text1: Worker has plowed the field ", Show());
        Assert.Equal(1, GameManager.instance.taskController.WorkerHired);
    }

    [Fact]
    public void A_worker_harvesting_the_crop_earns_250()
    {
        Start(GameRegime.Free);
        Run("wait 1");
        // All cells are first set ready to harvest, so the worker offers harvesting instead of
        // plowing.
        GameManager.instance.fieldsController.SetAllCellsTo(FieldState.ReadyToBeHarvested);
        Run("enter Worker");
        Assert.Contains("Canvas/WorkerDialog/Text1: Harvest the crop ", Show());

        Run("click Accept", "wait 11.1");
        // 650 matches 400 plus 250. All 16 cells of the first field count as harvested and go back
        // to Raw.
        Assert.Equal(650, PlayerData.Gold);
        Assert.True(Active("WorkerHarvestFinished"));
        Assert.Equal(16, GameManager.instance.fieldsController.farmFields[0].HarvestedCells);
        Assert.All(GameManager.instance.fieldsController.farmFields[0].fieldInfo.cells.Cast<FieldCellInfo>(), c => Assert.Equal(FieldState.Raw, c.state));
    }

    [Fact]
    public void The_worker_cannot_be_hired_without_the_gold_and_deny_closes_the_dialog()
    {
        StartMission(ItemType.WorkerHired);
        // 50 gold is below the 100 fee, so Accept cannot be tapped; Deny closes the dialog,
        // resumes time and hires no one.
        PlayerData.Gold = 50;
        Run("enter Worker/TriggerPart");
        var screen = Show();
        Assert.Contains("[Canvas/WorkerDialog/Accept] cannot be tapped", screen);
        Assert.Contains("Canvas/WorkerDialog/NotEnoughMoney: Not enough money", screen);

        Run("click Deny");
        Assert.False(Active("WorkerDialog"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, GameManager.instance.taskController.WorkerHired);
    }
}
