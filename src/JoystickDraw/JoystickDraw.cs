/*
 * Makes the child Joystick appear where a drag starts. Its images stay hidden until a drag begins;
 * then the joystick moves to the pointer and shows, and releasing hides it again. Drag and release
 * events are passed on to the Joystick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;

public class JoystickDraw : MonoBehaviour, IPointerUpHandler, IBeginDragHandler, IDragHandler
{
	private Joystick _joystick;
	private Transform _joystickTransform;
	private Image _joystickImage;
	private Image _backImage;

	void Start()
	{
		_joystick = GetComponentInChildren<Joystick>();
		_joystickTransform = _joystick.transform;
		_joystickImage = _joystickTransform.GetComponent<Image>();
		_backImage = transform.Find("Back").GetComponent<Image>();
		_joystickImage.enabled = false;
		_backImage.enabled = false;
	}

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
	{
		// Only while the player character is active. Otherwise drags still reach the Joystick, but
		// it stays hidden and unmoved.
		if(GameManager.instance.playerPerson.gameObject.activeSelf)
		{
			_joystickTransform.position = eventData.position;
			_joystick.Start();
			_joystickImage.enabled = true;
			_backImage.enabled = true;
		}
	}

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		_joystick.OnDrag(eventData);
	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
		_joystick.OnPointerUp(eventData);
		_joystickImage.enabled = false;
		_backImage.enabled = false;
	}
}
