/*
 * Knocks over a Tree-tagged object that enters this trigger. Its siblings are moved under it and
 * it gets a 2000-mass Rigidbody. The winch close button is then clicked and a break sound plays; 5
 * seconds later the Rigidbody and collider are removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Collider))]
public class ObjectBreaker : MonoBehaviour
{
	const string COLLIDERTAG = "Tree";


	public Button winchButtonClose;

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == COLLIDERTAG)
		{
			Rigidbody rb = other.gameObject.GetComponent<Rigidbody>();
			// A tree that already has a Rigidbody is skipped, so it isn't broken twice.
			if(rb != null)
				return;

			other.gameObject.GetComponent<Collider>().enabled = true;

			int sibling = other.gameObject.transform.GetSiblingIndex();
			// Going from last to first keeps the stored sibling index valid while children are
			// moved.
			for (int i = other.gameObject.transform.parent.GetChildCount() - 1; i >= 0; i--)
			{
				if (sibling == i)
					continue;
				
				Transform child = other.gameObject.transform.parent.GetChild(i);
				child.SetParent(other.gameObject.transform);
			}

			rb = other.gameObject.AddComponent<Rigidbody>();
			rb.mass = 2000;

			winchButtonClose.onClick.Invoke();
			GameManager.instance.treeBreak.Play();

			StartCoroutine(DestroyLater(rb,other.gameObject.GetComponent<Collider>()));

		}
	}

	IEnumerator DestroyLater(Rigidbody rb, Collider col)
	{
		yield return new WaitForSeconds(5);
		Destroy(rb);
		Destroy(col);
	}

	private void OnTriggerExit(Collider other)
	{
		
	}
}
