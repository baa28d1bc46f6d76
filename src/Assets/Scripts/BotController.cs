using UnityEngine;

/// <summary>
/// Init has an empty body, so calling it changes nothing.
/// </summary>
public class BotController : MonoBehaviour
{
    // GameManager starts the bots here; no script of the game tells what they do, so nothing is started
    public void Init()
    {
    }
}
