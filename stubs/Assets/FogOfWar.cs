// Stand-in for the map's fog-of-war renderer (FogOfWar), an outside asset: nothing is drawn.
using UnityEngine;

public class FogOfWar : MonoBehaviour
{
    public void Init()
    {
    }
}
