/*
 * Sets GameManager.instance.inDirt while a collider tagged "Player" is inside this trigger, and
 * clears it when that collider leaves.
 */
using UnityEngine;

public class SnowTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Player")
            return;

        GameManager.instance.inDirt = true;
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag != "Player")
            return;

        // Sets the flag again on every physics step, so it comes back on if something else cleared
        // it while the player is still inside.
        GameManager.instance.inDirt = true;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag != "Player")
            return;

        GameManager.instance.inDirt = false;
    }
}
