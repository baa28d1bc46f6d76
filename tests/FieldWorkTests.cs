/*
 * These xUnit tests drive one instrument at a time over the first farm field and check every
 * cell's state, the counters, trailer capacities, button sprites and popups. Hitch enters an
 * instrument's zone and clicks PlugButton, which the tests expect to attach the closest instrument
 * the car faces. Each mission starts the field in the state its instrument needs, so one theory
 * row per step covers the field cycle plowed, fertilized, seeded, ready to harvest and raw.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FieldWorkTests : GameTest
{
    static FieldsController Controller { get { return GameManager.instance.fieldsController; } }
    static Field TheField { get { return Controller.farmFields[0]; } }
    /// <summary>
    /// Cast flattens the field's cells into one array of states, so each assertion covers every
    /// cell; the tests count 16 cells.
    /// </summary>
    static FieldState[] States { get { return TheField.fieldInfo.cells.Cast<FieldCellInfo>().Select(c => c.state).ToArray(); } }

    static PlayerTrailer Trailer(TraktorInstrumentType type)
    {
        return PlayerData.instance.playerTrailers.First(t => t.type == type);
    }

    void Hitch(string instrument)
    {
        Run("enter " + instrument + "/Zone", "click PlugButton");
    }

    /// <summary>
    /// The columns are: mission, instrument to hitch (null means the car works alone), button to
    /// press, warm-up wait, state expected afterwards, and the next sprite on the field's map mark.
    /// </summary>
    [Theory]
    [InlineData(ItemType.Plowed, "plow", null, 0f, FieldState.Plowed, "fertilize")]
    [InlineData(ItemType.Fertilized, "fertilizer", "FertilizeButton", 0.1f, FieldState.Fertilized, "seed")]
    [InlineData(ItemType.Sow, "terra_Seeder", null, 0f, FieldState.Seeded, "wet")]
    [InlineData(ItemType.Watered, "UF1801_watering", "SprinkleButton", 8f, FieldState.ReadyToBeHarvested, "harvest")]
    [InlineData(ItemType.Harvest, null, "ReelToWorkStateButton", 0f, FieldState.Raw, "plow")]
    public void Each_instrument_turns_the_cells_it_works_on_and_wins_its_mission(ItemType mission, string instrument, string button, float warmUp, FieldState after, string nextSprite)
    {
        StartMission(mission);
        if (instrument != null) Hitch(instrument);
        if (button != null) Run("click " + button);
        Run("wait " + warmUp, "enter Field");

        Assert.All(States, s => Assert.Equal(after, s));
        Assert.Equal(nextSprite, TheField.mapMark.sprite.name);
        Assert.True(Active("WinMenu"));
        switch (mission)
        {
            case ItemType.Plowed:
                Assert.Equal(16, TheField.PlowedCells);
                break;
            case ItemType.Fertilized:
                Assert.Equal(16, TheField.FertilizedCells);
                // One unit is used per cell: 16 cells take a full 3000 fertilizer down to 2984,
                // and 1000 seeds down to 984.
                Assert.Equal(3000 - 16, Trailer(TraktorInstrumentType.Fertilizer).Capacity);
                break;
            case ItemType.Sow:
                Assert.Equal(16, TheField.SowedCells);
                Assert.Equal(1000 - 16, Trailer(TraktorInstrumentType.Seeder).Capacity);
                // Only the first four sprouts are shown after sowing; Sprout4 stays hidden.
                Assert.Equal(new[] { true, true, true, true, false }, Enumerable.Range(0, 5).Select(i => Active("Sprout" + i)));
                break;
            case ItemType.Watered:
                Assert.Equal(16, TheField.WateredCells);
                break;
            case ItemType.Harvest:
                Assert.Equal(16, TheField.HarvestedCells);
                Assert.Equal(16, GameManager.instance.currentPlayerCarInfo.Capacity);
                // 16 of the 1000 units at which the harvester counts as full is 1.6%, shown as 2%,
                // so the gauge rounds rather than truncates.
                Assert.Equal("2%", Get<Text>("HarvesterGUI/ContainerPercentage/Value").text);
                break;
        }
    }

    [Fact]
    public void The_plug_button_hitches_the_closest_instrument_when_facing_it_and_unhitches_it()
    {
        StartMission(ItemType.Plowed);
        var car = GameManager.instance.playerTransform;
        // Turned 180 degrees away from the plow, the car sees no PlugButton even inside its zone.
        car.rotation = Quaternion.Euler(0, 180, 0);
        Run("enter plow/Zone");
        Assert.False(Active("PlugButton"));

        car.rotation = Quaternion.identity;
        // The 0.02-second wait lets the button update after the car turns back to face the plow.
        Run("wait 0.02", "click PlugButton");
        Assert.Equal("plow", Controller.currentInstrument.name);
        // Hitching joins the plow to the car's Rigidbody, shows PlowGUI, hides the highlight and
        // disables the anti-space collider. Unhitching reverses each of these.
        Assert.Same(car.GetComponent<Rigidbody>(), Find("plow").GetComponent<ConfigurableJoint>().connectedBody);
        Assert.True(Active("PlowGUI"));
        Assert.False(Active("plow/Zone/HighlightTrailer"));
        Assert.False(Find("plow/AnitSpaceCollider").GetComponent<BoxCollider>().enabled);

        Run("click PlugButton");
        Assert.Null(Controller.currentInstrument);
        Assert.Null(Find("plow").GetComponent<ConfigurableJoint>().connectedBody);
        Assert.False(Active("PlowGUI"));
        Assert.True(Find("plow/AnitSpaceCollider").GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void Instrument_buttons_switch_the_work_and_show_it_on_their_sprite()
    {
        StartMission(ItemType.Watered);
        Hitch("UF1801_watering");
        var sprinkle = Get<Button>("SprinkleButton");
        var trigger = Find("UF1801_watering").GetComponents<Collider>().First(c => c.isTrigger);
        Run("click SprinkleButton");
        Assert.Equal("drive", sprinkle.image.overrideSprite.name);
        Assert.True(Get<Animator>("UF1801_watering").GetBool("Active"));
        // For about 8 seconds after switching on, the button cannot be tapped and the sprinkler's
        // trigger stays off. Both come back after 8.1 seconds, the same warm-up the field theory
        // waits for.
        Assert.Contains("SprinkleButton cannot be tapped", Run("wait 7.9", "click SprinkleButton"));
        Assert.False(trigger.enabled);
        Run("wait 0.2");
        Assert.True(trigger.enabled);
        Run("wait 2");
        Assert.True(sprinkle.interactable);
        Assert.True(Get<ParticleSystem>("Water").isPlaying);
        Run("click SprinkleButton");
        Assert.Equal("work", sprinkle.image.overrideSprite.name);
        Assert.False(Get<ParticleSystem>("Water").isPlaying);

        // Unhitching the plow while it works sets its animator back to inactive and its sprite
        // back to work.
        Run("click PlugButton");
        Hitch("plow");
        Run("click PlowButton");
        Assert.True(Get<Animator>("plow").GetBool("Active"));
        Assert.Equal("drive", Get<Button>("PlowButton").image.overrideSprite.name);
        Run("click PlugButton");
        Assert.False(Get<Animator>("plow").GetBool("Active"));
        Assert.Equal("work", Get<Button>("PlowButton").image.overrideSprite.name);
    }

    [Fact]
    public void The_harvester_tube_and_the_fertilizer_button_switch_their_triggers()
    {
        StartMission(ItemType.LoadedInContainer);
        var tube = Find("HarvesterTube/Tube").GetComponent<Collider>();
        // The tube collider is on only while the fill tube is active; a second click turns it off.
        Run("click FillTubeButton");
        Assert.True(tube.enabled);
        Assert.True(Get<Animator>("HarvesterTube").GetBool("Active"));
        Run("click FillTubeButton");
        Assert.False(tube.enabled);

        // The fertilizer's trigger is on 0.02 seconds after the button is pressed.
        Run("click NextCar", "enter fertilizer/Zone", "click PlugButton", "click FertilizeButton", "wait 0.02");
        Assert.True(Find("fertilizer").GetComponents<Collider>().First(c => c.isTrigger).enabled);
        Assert.Equal("drive", Get<Button>("FertilizeButton").image.overrideSprite.name);
    }

    [Fact]
    public void A_wrong_instrument_or_field_state_changes_nothing()
    {
        StartMission(ItemType.Fertilized);
        // The field starts Plowed, so neither driving in with no instrument nor driving in with a
        // seeder changes any cell, uses any seeds or counts any work.
        Run("enter Field");
        Hitch("terra_Seeder");
        Run("enter Field");

        Assert.All(States, s => Assert.Equal(FieldState.Plowed, s));
        Assert.Equal(1000, Trailer(TraktorInstrumentType.Seeder).Capacity);
        Assert.Equal(0, GameManager.instance.taskController.Fertilized + GameManager.instance.taskController.Sowed);
    }

    [Theory]
    [InlineData(ItemType.Sow, "terra_Seeder", TraktorInstrumentType.Seeder, "Your seeding machine is empty. Buy some seeds.", FieldState.Fertilized)]
    [InlineData(ItemType.Fertilized, "fertilizer", TraktorInstrumentType.Fertilizer, "Your fertilizer machine is empty. Buy some fertilizers.", FieldState.Plowed)]
    public void An_empty_seeder_or_fertilizer_says_so_and_does_no_work(ItemType mission, string instrument, TraktorInstrumentType type, string message, FieldState unchanged)
    {
        StartMission(mission);
        // With the machine emptied, both rows press FertilizeButton, enter the field and expect
        // only the warning popup, with no cell changed.
        Trailer(type).Capacity = 0;
        Hitch(instrument);
        Run("click FertilizeButton", "wait 0.1", "enter Field");

        Assert.All(States, s => Assert.Equal(unchanged, s));
        Assert.Contains("Canvas/Popup/Label: " + message, Show());
    }

    [Fact]
    public void A_full_harvester_says_so_and_harvests_no_more()
    {
        StartMission(ItemType.Harvest);
        // At 999, one harvested cell brings the container to 1000 and makes it full, so 1 cell
        // turns Raw and the other 15 stay ready.
        GameManager.instance.currentPlayerCarInfo.Capacity = 999;
        Run("click ReelToWorkStateButton", "enter Field");

        Assert.Equal(1, States.Count(s => s == FieldState.Raw));
        Assert.Equal(15, States.Count(s => s == FieldState.ReadyToBeHarvested));
        Assert.Equal(1000, GameManager.instance.currentPlayerCarInfo.Capacity);
        Assert.Contains("Canvas/Popup/Label: Your harvester is Full", Show());
    }
}
