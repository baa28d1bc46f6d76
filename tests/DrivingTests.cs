/*
 * These xUnit tests cover driving in the free regime: fuel and wear, the out-of-fuel and broken
 * warnings, paid rescue and where it puts the car, switching cars, lights and steering. They set
 * PlayerData values directly and read the effect at once on the engine, the gauges and the popups.
 * The drive command supplies the car's speed.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DrivingTests : GameTest
{
    /// <summary>
    /// The controller is fetched again from the current player car on every access, so after a car
    /// switch it refers to the new car.
    /// </summary>
    static RCCCarControllerV2 Engine { get { return GameManager.instance.playerTransform.GetComponent<RCCCarControllerV2>(); } }

    [Fact]
    public void A_moving_car_uses_fuel_and_wears_out_and_stops_when_empty_or_broken()
    {
        Start(GameRegime.Free);
        // From a full tank, driving 10 uses between 0.001 and 0.01 fuel. Wear takes durability
        // below 100 by an even smaller amount.
        Run("wait 1", "drive 10");
        Assert.InRange(PlayerData.Fuel, 99.99f, 99.999f);
        Assert.InRange(PlayerData.Durability, 99.99f, 99.9999f);

        PlayerData.Fuel = 50f;
        Run("wait 3.1");
        Assert.Contains("Canvas/Popup/Label: You need to refill your vehicle", Show());

        // A fuel value of 1 already counts as empty: the engine stops as soon as the value is set,
        // with no wait, and the gauge reads 1%.
        PlayerData.Fuel = 1f;
        Assert.False(Engine.engineRunning);
        Assert.Contains("Canvas/CommonGUI/Fuel: 1%", Show());
        Run("wait 3");
        PlayerData.Fuel = 1f;
        Run("drive 5");
        // With the tank empty, driving uses no fuel, so the value stays exactly 1.
        Assert.Equal(1f, PlayerData.Fuel);

        // Refilling or repairing restarts the engine at once, and durability 5 stops it the same
        // way empty fuel does.
        PlayerData.Fuel = 100f;
        Assert.True(Engine.engineRunning);
        PlayerData.Durability = 5f;
        Assert.False(Engine.engineRunning);
        PlayerData.Durability = 100f;
        Assert.True(Engine.engineRunning);
    }

    /// <summary>
    /// The double spaces are part of the expected popup text.
    /// </summary>
    [Theory]
    [InlineData(1f, 100f, "YOU OUT OF FUEL  CALL RESCUE")]
    [InlineData(100f, 5f, "YOU BROKE  CALL RESCUE")]
    public void An_empty_tank_or_a_broken_car_says_to_call_rescue(float fuel, float durability, string message)
    {
        Start(GameRegime.Free);
        Run("wait 1");
        PlayerData.Fuel = fuel;
        PlayerData.Durability = durability;
        Assert.Contains("Canvas/Popup/Label: " + message, Show());
    }

    [Fact]
    public void Rescue_costs_200_and_puts_the_car_at_the_reset_point_its_trouble_needs()
    {
        Start(GameRegime.Free);
        PlayerData.Gold = 1000;
        Run("wait 1", "enter Field", "click RescueButton");
        Assert.Contains("[Canvas/RescuePanel/Call] can be tapped", Show());
        Run("click Call");
        // One call costs 200: 1000 becomes 800.
        Assert.Equal(800, PlayerData.Gold);
        Assert.Equal(Find("ResetPoint0").transform.position, GameManager.instance.playerTransform.position);
        Assert.False(Active("RescuePanel"));

        PlayerData.Fuel = 1f;
        Run("click RescueButton", "click Call");
        // With an empty tank, the car is sent to ResetPoint1 and held kinematic for under 0.6
        // seconds before its physics resumes.
        Assert.Equal(Find("ResetPoint1").transform.position, GameManager.instance.playerTransform.position);
        Assert.True(GameManager.instance.playerTransform.GetComponent<Rigidbody>().isKinematic);
        Run("wait 0.6");
        Assert.False(GameManager.instance.playerTransform.GetComponent<Rigidbody>().isKinematic);

        PlayerData.Fuel = 100f;
        PlayerData.Durability = 5f;
        // A broken car entering ResetCar is placed at ResetPoint0.
        Run("enter ResetCar");
        Assert.Equal(Find("ResetPoint0").transform.position, GameManager.instance.playerTransform.position);
    }

    [Fact]
    public void Rescue_cannot_be_called_with_200_gold_or_less()
    {
        Start(GameRegime.Free);
        // 200 is the boundary: a call needs more than 200 gold, so here Call cannot be tapped and
        // the gold stays the same.
        PlayerData.Gold = 200;
        Run("wait 1", "click RescueButton");
        Assert.Contains("[Canvas/RescuePanel/Call] cannot be tapped", Show());
        Assert.Contains("Call cannot be tapped", Run("click Call"));
        Assert.Equal(200, PlayerData.Gold);
    }

    [Fact]
    public void The_next_car_button_switches_car_camera_guis_and_gauges()
    {
        Start(GameRegime.Free);
        // The gauge reads 40% after the switch because the harvester's tankVolume is set to 40
        // before the click.
        PlayerData.instance.GetCarOfType(CarType.Harvester).tankVolume = 40f;
        Run("wait 1", "click NextCar");

        Assert.Equal(CarType.Harvester, GameManager.instance.playerCar.type);
        Assert.Same(Find("Harvester").transform, Object.FindObjectOfType<RCCCarCamera>().playerCar);
        Assert.True(Get<RCCCarControllerV2>("Harvester").enabled);
        Assert.False(Get<RCCCarControllerV2>("HeadTracktor").enabled);
        Assert.True(Active("HarvesterGUI"));
        Assert.Contains("Canvas/CommonGUI/Fuel: 40%", Show());
        // Switching to the harvester makes the harvester itself the current instrument. Switching
        // back to the tractor leaves no instrument.
        Assert.Equal(TraktorInstrumentType.Harvester, GameManager.instance.fieldsController.currentInstrument.type);

        Run("click NextCar");
        Assert.Equal(CarType.Traktor, GameManager.instance.playerCar.type);
        Assert.False(Active("HarvesterGUI"));
        Assert.Null(GameManager.instance.fieldsController.currentInstrument);

        var fuel = PlayerData.Fuel;
        Run("drive 10");
        // On the tractor, driving 10 uses between 0.001 and 0.003 fuel, a narrower range than the
        // first driving test allows.
        Assert.InRange(fuel - PlayerData.Fuel, 0.001f, 0.003f);
    }

    [Fact]
    public void The_light_button_cycles_off_near_far_with_its_icon()
    {
        StartMission(ItemType.Plowed);
        // Each click moves one step through off, near and far and back to off, switching both the
        // head lights and the button's icon.
        Run("click LightButton");
        Assert.True(Active("HeadTracktor/HeadLights/Near"));
        Assert.True(Active("LightNear"));
        Assert.False(Active("LightOff"));
        Run("click LightButton");
        Assert.True(Active("HeadTracktor/HeadLights/Far"));
        Assert.False(Active("HeadTracktor/HeadLights/Near"));
        Assert.True(Active("LightFar"));
        Run("click LightButton");
        Assert.False(Active("HeadTracktor/HeadLights/Far"));
        Assert.True(Active("LightOff"));
    }

    [Fact]
    public void The_steering_choice_sets_the_car_controls()
    {
        StartMission(ItemType.Plowed);
        // Tilt is stored as steeringType 2 and turns the accelerometer on. The wheel choice turns
        // the accelerometer off again.
        Run("click SteeringTilt");
        Assert.Equal(2, PlayerData.steeringType);
        Assert.True(Engine.useAccelerometerForSteer);
        Assert.False(Engine.steeringWheelControl);
        Run("click SteeringWheel");
        Assert.True(Engine.steeringWheelControl);
        Assert.False(Engine.useAccelerometerForSteer);
    }
}
