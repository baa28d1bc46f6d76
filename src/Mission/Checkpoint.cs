using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	[SerializeField]
	private Transform newTarget;

	private bool reached;

	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player" && !reached)
		{
			reached = true;
			GameManager.instance.taskController.SetNewTarget(newTarget);
			if (newTarget == null)
			{
				GameManager.instance.taskController.arrow.gameObject.SetActive(false);
				return;
			}
			newTarget.gameObject.SetActive(true);
			gameObject.SetActive(false);
		}
	}
}
