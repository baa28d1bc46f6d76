// Stand-in for Realistic Car Controller (RCCCarControllerV2, RCCCarCamera), an outside asset: no driving
// model, only the state the game's scripts read and set; the host sets speed while the car drives.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
    public bool canControl = true;
    public bool engineRunning = true;
    public float speed;
    public bool steeringWheelControl;
    public bool useAccelerometerForSteer;

    public void KillOrStartEngine()
    {
        engineRunning = !engineRunning;
    }
}

public class RCCCarCamera : MonoBehaviour
{
    public Transform playerCar;
}
