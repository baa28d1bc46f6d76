/*
 * Puts the car held by tow under the tow's transform and makes its Rigidbody kinematic so it moves
 * with the tow; Decouple unparents it and gives it back to physics. Couple with no car held does
 * nothing, and Decouple with nothing coupled only sets the state.
 */
using UnityEngine;

public enum EvacuationState
{
	Coupled,
	Decoupled
}

public class CarEvacuation : MonoBehaviour {

	public Tow tow;

	private GameObject evacuatedCar;

	public EvacuationState State { get; private set; }

	private void Awake () {
		State = EvacuationState.Decoupled;
	}

	// takes the car that the tow holds
	public void Couple () {
		if (tow.carToEvacuate == null) {
			return;
		}
		evacuatedCar = tow.carToEvacuate;
		evacuatedCar.transform.SetParent(tow.transform);
		Rigidbody rb = evacuatedCar.GetComponent<Rigidbody>();
		if (rb) {
			rb.isKinematic = true;
		}
		State = EvacuationState.Coupled;
	}

	// lets the car go
	public void Decouple () {
		if (evacuatedCar != null) {
			evacuatedCar.transform.SetParent(null);
			Rigidbody rb = evacuatedCar.GetComponent<Rigidbody>();
			if (rb) {
				rb.isKinematic = false;
			}
			evacuatedCar = null;
		}
		State = EvacuationState.Decoupled;
	}
}
