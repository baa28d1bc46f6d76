/*
 * Marks a tool with its instrument type and records its joint anchor for reattachment. One frame
 * after being enabled, an instrument without a ConfigurableJoint that sits under the player's
 * transform makes itself the fields controller's current instrument.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TraktorInstrument : MonoBehaviour
{
    public TraktorInstrumentType type;

    [HideInInspector]
    public Vector3 jointConnectedAnchorSettings;

    // Use this for initialization
    void Start()
    {
        var joint = GetComponent<ConfigurableJoint>();
        if (joint)
        {
            // Recorded once, so FieldsController can reapply it when plugging.
            jointConnectedAnchorSettings = joint.connectedAnchor;
        }
    }

    void OnEnable()
    {
        StartCoroutine(ChangeInstrument());
    }

    /// <summary>
    /// Freezes a moving body for one second, then unfreezes it only if the current instrument has
    /// this type.
    /// </summary>
    void BlockInstrument()
    {
        if (!GetComponent<Rigidbody>().isKinematic)
        {
            StartCoroutine(BlockInstrumentCr());
        }
    }

    IEnumerator BlockInstrumentCr()
    {
        GetComponent<Rigidbody>().isKinematic = true;
        yield return new WaitForSeconds(1f);
        if (GameManager.instance.fieldsController.currentInstrument.type == type)
        {
            GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    IEnumerator ChangeInstrument()
    {
        // One frame delay before the check.
        yield return null;
        if (!GetComponent<ConfigurableJoint>() && transform.IsChildOf(GameManager.instance.playerTransform))
        {
            GameManager.instance.fieldsController.ChangeInstrument(type);
        }
    }
}
