using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// floating text taken from MonoPull, given back when it has been shown
public class InGamePopup : MonoBehaviour
{
	public float showTime = 1.5f;

	public void Show(Vector3 position, Color color, string message, float delay)
	{
		transform.position = position;
		Text text = GetComponentInChildren<Text>();
		text.color = color;
		text.text = message;
		StartCoroutine(ReturnToPull(delay + showTime));
	}

	IEnumerator ReturnToPull(float time)
	{
		yield return new WaitForSeconds(time);
		MonoPull.Instance.Return(gameObject);
	}
}
