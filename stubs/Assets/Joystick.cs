// Stand-in for the standard assets' on-screen joystick (UnityStandardAssets.CrossPlatformInput.Joystick):
// it moves its knob with the drag, within its range, and recentres it when the pointer is up.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class Joystick : MonoBehaviour, IPointerUpHandler, IDragHandler
    {
        const int MovementRange = 100;
        Vector3 startPosition;

        public void Start()
        {
            startPosition = transform.position;
        }

        public void OnDrag(PointerEventData data)
        {
            var delta = (Vector3)data.position - startPosition;
            if (delta.magnitude > MovementRange) delta = delta.normalized * MovementRange;
            transform.position = startPosition + delta;
        }

        public void OnPointerUp(PointerEventData data)
        {
            transform.position = startPosition;
        }
    }
}
