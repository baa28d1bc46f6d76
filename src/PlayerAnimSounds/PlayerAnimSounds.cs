/*
 * Stops the current clip and plays "hydraulic", then stops it after 1 or 10 seconds.
 * StopAllCoroutines cancels any earlier pending stop, so only the latest call's timer ends the
 * sound.
 */
using UnityEngine;
using System.Collections;

public class PlayerAnimSounds : MonoBehaviour {

	public void PlayTowSound() {
		AudioManager.instance.StopSoundClip ();
		AudioManager.instance.PlaySoundClip ("hydraulic", true);
		StopAllCoroutines();
		StartCoroutine(StopHydraulicCr(1));
	}

	public void PlayLongTowSound() {
		AudioManager.instance.StopSoundClip ();
		AudioManager.instance.PlaySoundClip ("hydraulic", true);
		StopAllCoroutines();
		StartCoroutine(StopHydraulicCr(10));
	}

	private IEnumerator StopHydraulicCr(float time) {
		yield return new WaitForSeconds(time);
		StopTowSound();
	}

	public void StopTowSound() {
		AudioManager.instance.StopSoundClip ();
	}
}
