/*
 * Starts the open coroutine when a Player enters and the close coroutine when it leaves, first
 * stopping the opposite one by name. Both coroutines wait one frame and end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OpenCloseBarrier : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			StopCoroutine("CloseBarrier");
			StartCoroutine("OpenBarrier");
		}
	}

	private IEnumerator OpenBarrier()
	{
		yield return null;
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			StopCoroutine("OpenBarrier");
			StartCoroutine("CloseBarrier");
		}
	}

	private IEnumerator CloseBarrier()
	{
		yield return null;
	}
}
