/*
 * Ends the game when an object tagged Player enters this trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOver : MonoBehaviour {


	private void OnTriggerEnter(Collider other) {		
		if (other.gameObject.tag =="Player") {
			GameManager.instance.GameOver ();
		}
	}

}
