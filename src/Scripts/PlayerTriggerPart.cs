using UnityEngine;

// a collider of a PlayerTrigger on another object: the player entering or leaving it goes to the playerTrigger
public class PlayerTriggerPart : MonoBehaviour
{
    const string playerTag = "Player";

    [HideInInspector] public PlayerTrigger playerTrigger;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == playerTag)
        {
            playerTrigger.PlayerEnteredTrigger();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == playerTag)
        {
            playerTrigger.PlayerExitedTrigger();
        }
    }
}
