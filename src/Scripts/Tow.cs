/*
 * Holds the latest CarToEvacuate-tagged object inside this trigger, clearing it when any such
 * object leaves.
 */
using UnityEngine;

public class Tow : MonoBehaviour
{
    public GameObject carToEvacuate;

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "CarToEvacuate")
		{
            carToEvacuate = other.gameObject;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "CarToEvacuate")
        {
            carToEvacuate = null;
		}
	}
}
