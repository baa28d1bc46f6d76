/*
 * Gives the listed logs physics only while the CarEvacuation on this object is coupled. After more
 * than 3 seconds of coupling, a Rigidbody is added to each log once; decoupling resets the timer
 * and removes them.
 */
using UnityEngine;

public class LogKostil : MonoBehaviour {

	private CarEvacuation carEvacuation; 
	public GameObject[] logGameobjects;
	private bool logsWithRigidbody;
	private float timerForRBEnabling;

	private void Start () {
		logsWithRigidbody = false;
		carEvacuation = GetComponent<CarEvacuation> ();
		timerForRBEnabling = 0;
	}

	private void FixedUpdate () {
		// In any other state the timer neither runs nor resets, so a later coupling continues from
		// the old count.
		if (carEvacuation && carEvacuation.State == EvacuationState.Coupled) {
			timerForRBEnabling += Time.fixedDeltaTime;

			if (!logsWithRigidbody && timerForRBEnabling > 3f) {
				logsWithRigidbody = true;

				foreach (var log in logGameobjects) {
					Rigidbody rb = log.AddComponent<Rigidbody> ();

					rb.mass = 300f;
					rb.drag = 1.76f;
					rb.angularDrag = 0.05f;
					rb.useGravity = true;
					rb.isKinematic = false;
					rb.interpolation = RigidbodyInterpolation.Interpolate;
					rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
				}
			}
		} else if (carEvacuation && carEvacuation.State == EvacuationState.Decoupled) {
			timerForRBEnabling = 0;

			if (logsWithRigidbody) {
				foreach (var log in logGameobjects) {
				Destroy (log.GetComponent<Rigidbody> ());
				}
				logsWithRigidbody = false;
			}
		}
	}
}
