/*
 * Sets the game manager's inDirt flag while a collider tagged Player is inside this trigger, and
 * clears it when the player leaves.
 */
using UnityEngine;

public class DirtTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            GameManager.instance.inDirt = true;
        }
    }

    /// <summary>
    /// Re-asserting the flag every physics step restores it if another dirt trigger's exit cleared
    /// it while the player still overlaps this one.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            GameManager.instance.inDirt = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            GameManager.instance.inDirt = false;
        }
    }
}
