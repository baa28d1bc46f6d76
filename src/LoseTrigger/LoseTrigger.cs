/*
 * Ends the game when a collider tagged Player enters this trigger.
 */
using UnityEngine;

public class LoseTrigger : MonoBehaviour {

	private void OnTriggerEnter(Collider other) {		
		if (other.tag =="Player") {
			GameManager.instance.GameOver ();
		}
	}
}
