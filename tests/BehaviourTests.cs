using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// These xUnit tests use GameTest's scene helpers to start a Plowed mission, drive the scene with
/// text commands (enter, exit, click, wait, send, drag, slide) and then assert on object state.
/// Timed steps use waits on either side of a threshold, so each test shows that a change has not
/// happened yet and then that it has.
/// </summary>
public class BehaviourTests : GameTest
{
    [Fact]
    public void The_tow_holds_the_car_a_coupled_evacuation_gives_the_logs_bodies_and_decoupling_takes_them()
    {
        StartMission(ItemType.Plowed);
        Run("enter Tow CarToEvacuate");
        Assert.Same(Find("CarToEvacuate"), Get<Tow>("Tow").carToEvacuate);

        // At 2.9 seconds the truck is already Coupled and the car is under the tow, but TruckLogA
        // has no Rigidbody yet; 0.2 seconds later, at 3.1, it has one with mass 300. The log
        // bodies therefore appear somewhere between those two times.
        Run("click WinchCouple", "wait 2.9");
        Assert.Equal(EvacuationState.Coupled, Get<CarEvacuation>("EvacuationTruck").State);
        Assert.True(Find("CarToEvacuate").transform.IsChildOf(Find("Tow").transform));
        Assert.Null(Get<Rigidbody>("TruckLogA"));
        Run("wait 0.2");
        Assert.Equal(300f, Get<Rigidbody>("TruckLogA").mass);
        Assert.NotNull(Get<Rigidbody>("TruckLogB"));

        // Closing the winch undoes the coupling: the state is Decoupled, the car has no parent
        // again, and TruckLogA's Rigidbody is gone.
        Run("click WinchClose", "wait 0.1");
        Assert.Equal(EvacuationState.Decoupled, Get<CarEvacuation>("EvacuationTruck").State);
        Assert.Null(Find("CarToEvacuate").transform.parent);
        Assert.Null(Get<Rigidbody>("TruckLogA"));
    }

    [Fact]
    public void The_rope_is_drawn_between_its_ends_and_hidden_past_5_metres()
    {
        StartMission(ItemType.Plowed);
        var rope = Get<LineRenderer>("Rope1");
        Assert.Equal(Find("RopeStart1").transform.position, rope.positions[0]);
        Assert.Equal(Find("RopeEnd1").transform.position, rope.positions[1]);
        Assert.Equal(0.05f, rope.startWidth);

        // Moving the Log 10 units along z is expected to push the rope past the 5-metre limit. The
        // second point still follows RopeEnd1 while the renderer is off.
        Find("Log").transform.position += new Vector3(0, 0, 10);
        Run("wait 0.02");
        Assert.False(rope.enabled);
        Assert.Equal(Find("RopeEnd1").transform.position, rope.positions[1]);
    }

    [Fact]
    public void The_winch_breaks_a_tree_closes_plays_its_sound_and_cleans_up_after_5_seconds()
    {
        StartMission(ItemType.Plowed);
        Run("click WinchCouple");
        // Once the hook reaches Tree1, the tree gets a 2000-mass body, Tree0 and Tree2 become its
        // children, the break sound plays and the truck is left Decoupled.
        Run("enter Tree1 WinchHook");

        var tree = Find("Tree1");
        Assert.Equal(2000f, tree.GetComponent<Rigidbody>().mass);
        Assert.Same(tree.transform, Find("Tree0").transform.parent);
        Assert.Same(tree.transform, Find("Tree2").transform.parent);
        Assert.True(GameManager.instance.treeBreak.isPlaying);
        Assert.Equal(EvacuationState.Decoupled, Get<CarEvacuation>("EvacuationTruck").State);

        // 5.1 seconds is just past the five-second cleanup, after which both the Rigidbody and the
        // Collider are removed from the tree.
        Run("wait 5.1");
        Assert.Null(tree.GetComponent<Rigidbody>());
        Assert.Null(tree.GetComponent<Collider>());
    }

    [Fact]
    public void A_popup_shows_once_then_fades_and_the_time_independent_one_fades_while_paused()
    {
        StartMission(ItemType.Plowed);
        GameManager.instance.popupInfo.Show("first");
        // A second Show while the first popup is visible does not replace the label, so "first" is
        // still shown.
        GameManager.instance.popupInfo.Show("second");
        Assert.Equal("first", GameManager.instance.popupInfo.label.text);
        // At 3.5 seconds the popup is partly faded, and at 4.1 seconds it is inactive.
        Run("wait 3.5");
        Assert.InRange(GameManager.instance.popupInfo.label.color.a, 0.01f, 0.99f);
        Run("wait 0.6");
        Assert.False(Active("Canvas/Popup"));

        // After Pause, the time-independent popup must still be closed after a 2.1-second wait, so
        // its timing cannot rest on scaled game time.
        GameManager.instance.Pause();
        GameManager.instance.popupInfo.ShowTimeIndependent("paused");
        Run("wait 2.1");
        Assert.False(Active("Canvas/Popup"));
    }

    [Fact]
    public void In_game_popups_come_from_the_pool_and_go_back_to_it()
    {
        StartMission(ItemType.Plowed);
        GameManager.instance.Popup("Hello");
        var popup = Find("InGamePopup(Clone)");
        Assert.Equal("Hello", popup.GetComponentInChildren<Text>().text);
        // The popup is placed 0.2 units above the player.
        Assert.Equal(GameManager.instance.playerTransform.position + new Vector3(0, 0.2f, 0), popup.transform.position);
        // A 1.6-second wait is just past InGamePopup's 1.5-second showTime, after which it is
        // handed back to the pool and deactivated.
        Run("wait 1.6");
        Assert.False(popup.activeSelf);

        GameManager.instance.Popup("Again");
        // The second popup reuses the same pooled object, and only one object with that name
        // exists.
        Assert.Same(popup, Find("InGamePopup(Clone)"));
        Assert.Single(Engine.AllObjects, o => o.name == "InGamePopup(Clone)");
    }

    [Fact]
    public void The_field_window_shows_its_message_until_ok()
    {
        StartMission(ItemType.Plowed);
        Run("send GameManager ShowWindow Ready");
        Assert.Contains("Canvas/FieldWindow/Message: Ready", Show());
        Run("click FieldWindow/OK");
        Assert.False(Active("FieldWindow"));
    }

    /// <summary>
    /// Both zone names run the same test: entering either one sets inDirt, and leaving it clears
    /// inDirt.
    /// </summary>
    [Theory]
    [InlineData("DirtZone")]
    [InlineData("SnowZone")]
    public void Dirt_and_snow_zones_mark_the_car_in_dirt(string zone)
    {
        StartMission(ItemType.Plowed);
        Run("enter " + zone);
        Assert.True(GameManager.instance.inDirt);
        Run("exit " + zone);
        Assert.False(GameManager.instance.inDirt);
    }

    [Fact]
    public void The_target_marker_hides_near_the_player()
    {
        StartMission(ItemType.Plowed);
        Run("enter TargetMarker");
        // The marker's renderer stays off only while the player is inside its trigger.
        Assert.False(Get<MeshRenderer>("TargetMarker").enabled);
        Run("exit TargetMarker");
        Assert.True(Get<MeshRenderer>("TargetMarker").enabled);
    }

    [Fact]
    public void The_first_person_gui_and_its_joystick_follow_the_player_on_foot()
    {
        StartMission(ItemType.Plowed);
        // Activating the on-foot player shows PlayerCanvas, and deactivating it hides the canvas
        // again.
        Find("PlayerPerson").SetActive(true);
        Assert.True(Active("PlayerCanvas"));
        GameManager.instance.EnableElementsForPlayerGUI(true);
        Assert.True(Active("PlayerMapButton"));

        // After the drag, the Knob is expected at the JoystickArea's position, with both joystick
        // images disabled.
        Run("wait 0.02", "drag JoystickArea 300 100");
        Assert.Equal(Find("JoystickArea").transform.position, Find("Knob").transform.position);
        Assert.False(Get<Image>("Knob").enabled);
        Assert.False(Get<Image>("Back").enabled);

        Find("PlayerPerson").SetActive(false);
        Assert.False(Active("PlayerCanvas"));
    }

    [Fact]
    public void The_slider_hides_its_fill_near_zero()
    {
        StartMission(ItemType.Plowed);
        // At 0.01 the fill area is hidden, and at 0.5 it is shown.
        Run("slide Slider 0.01");
        Assert.False(Active("Fill Area"));
        Run("slide Slider 0.5");
        Assert.True(Active("Fill Area"));
    }

    [Fact]
    public void Smooth_look_at_turns_towards_its_target()
    {
        StartMission(ItemType.Plowed);
        var looker = Find("SmoothLookAt").transform;
        // The direction is taken once, before the wait, so the test expects the first car to stay
        // in place. A dot product above 0.99 means less than about 8 degrees between the two
        // vectors.
        var toTarget = (GameManager.instance.cars[0].transform.position - looker.position).normalized;
        Run("wait 2");
        Assert.True(Vector3.Dot(looker.forward, toTarget) > 0.99f);
    }

    [Fact]
    public void Tow_sounds_play_from_animation_events_and_stop()
    {
        StartMission(ItemType.Plowed);
        var clip = AudioManager.instance.clipSource;
        Run("send PlayerAnimSounds PlayTowSound");
        // The short tow sound uses the hydraulic clip and stops within 1.1 seconds, while the long
        // one is still playing after 5.
        Assert.Equal("hydraulic", clip.clip.name);
        Assert.True(clip.isPlaying);
        Run("wait 1.1");
        Assert.False(clip.isPlaying);
        Run("send PlayerAnimSounds PlayLongTowSound", "wait 5");
        Assert.True(clip.isPlaying);
    }

    [Fact]
    public void The_garage_button_opens_the_garage()
    {
        StartMission(ItemType.Plowed);
        // The garage button works only after SetGarage true. It opens GarageMenu and hides
        // RCCCanvas.
        Run("send GameManager SetGarage true", "click GarageButton");
        Assert.True(Active("GarageMenu"));
        Assert.False(Active("RCCCanvas"));
    }

    [Fact]
    public void The_object_limiter_spawns_and_shows_boxes_through_its_spawner()
    {
        StartMission(ItemType.Plowed);
        // Spawn 4 creates four GrapeBox objects under the stack, and Set 2 activates two of them,
        // the first placed at the stack's own position.
        Run("send BoxLimiter Spawn 4", "send BoxLimiter Set 2");
        var boxes = Find("GrapeStore/Stack").GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("GrapeBox")).ToList();
        Assert.Equal(4, boxes.Count);
        Assert.Equal(2, boxes.Count(b => b.gameObject.activeSelf));
        Assert.Equal(Find("GrapeStore/Stack").transform.position, boxes[0].position);
        Run("send BoxLimiter ClearSet");
        Assert.All(boxes, b => Assert.False(b.gameObject.activeSelf));

        // A negative count is expected to leave the stack with 27 direct children.
        Run("send BoxLimiter Spawn -1");
        Assert.Equal(27, Find("GrapeStore/Stack").transform.childCount);
    }

    [Fact]
    public void Level_objects_are_switched_on_for_their_level()
    {
        StartMission(ItemType.Plowed);
        // TutorialSign is the level object expected to be active for the Plowed mission.
        Assert.True(Active("TutorialSign"));
    }
}
