using UnityEngine;

public class LogKostil : MonoBehaviour {

	private CarEvacuation ce; 
	public GameObject[] logGameobjects;
	private bool logsWithRigidbody;
	private float timerForRBEnabling;

	private void Start () {
		logsWithRigidbody = false;
		ce = GetComponent<CarEvacuation> ();
		timerForRBEnabling = 0;
	}

	private void FixedUpdate () {
		if (ce && ce.State == EvacuationState.Coupled) {
			timerForRBEnabling += Time.fixedDeltaTime;

			if (!logsWithRigidbody && timerForRBEnabling > 3f) {
				logsWithRigidbody = true;

				foreach (var i in logGameobjects) {
					Rigidbody rb = i.AddComponent<Rigidbody> ();

					rb.mass = 300f;
					rb.drag = 1.76f;
					rb.angularDrag = 0.05f;
					rb.useGravity = true;
					rb.isKinematic = false;
					rb.interpolation = RigidbodyInterpolation.Interpolate;
					rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
				}
			}
		} else if (ce && ce.State == EvacuationState.Decoupled) {
			timerForRBEnabling = 0;

			if (logsWithRigidbody) {
				foreach (var i in logGameobjects) {
				Destroy (i.GetComponent<Rigidbody> ());
				}
				logsWithRigidbody = false;
			}
		}
	}
}
