/*
 * Turns trigger contacts with objects tagged "Player" into PlayerEntered and PlayerExit events. On
 * Start it hands itself to any PlayerTriggerPart on the listed colliders, so those parts can raise
 * the same events through PlayerEnteredTrigger and PlayerExitedTrigger. ActivateTrigger switches
 * all listed colliders on or off together.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PlayerTrigger : MonoBehaviour
{
    const string playerTag = "Player";
    public Collider[] triggers;
    public event Action PlayerEntered;
    public event Action PlayerExit;

    private void Start()
    {
        foreach(Collider tr in triggers)
        {
            // Colliders with no PlayerTriggerPart are skipped and only act through their own
            // collider.
            PlayerTriggerPart playerTriggerPart = tr.gameObject.GetComponent<PlayerTriggerPart>();
            if (playerTriggerPart!=null)
                playerTriggerPart.playerTrigger = this;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only the tag is compared, so any collider tagged Player fires the event, once per entry.
        if (other.tag == playerTag)
        {
            PlayerEnteredTrigger();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == playerTag)
        {
            if (PlayerExit != null)
                PlayerExit();
        }
    }

    public void PlayerEnteredTrigger()
    {
        if (PlayerEntered != null)
            PlayerEntered();
    }

    public void PlayerExitedTrigger()
    {
        if (PlayerExit != null)
            PlayerExit();
    }

    public void ActivateTrigger(bool activate)
    {
        foreach(Collider trigger in triggers)
        {
            trigger.enabled = activate;
        }
    }

	
}
