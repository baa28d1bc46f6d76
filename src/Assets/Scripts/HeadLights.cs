/*
 * Cycles the headlights through off, near and far on each ChangeLight call, keeping at most one
 * light group active, and returns the new state.
 */
using UnityEngine;

public enum LightStates
{
    OFF,
    NEAR,
    FAR
}

public class HeadLights : MonoBehaviour
{
    public GameObject nearLights;
    public GameObject farLights;

    LightStates state = LightStates.OFF;

    // switches OFF -> NEAR -> FAR -> OFF
    public LightStates ChangeLight()
    {
        state = state == LightStates.FAR ? LightStates.OFF : state + 1;
        nearLights.SetActive(state == LightStates.NEAR);
        farLights.SetActive(state == LightStates.FAR);
        return state;
    }
}
