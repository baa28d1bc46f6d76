/*
 * Turns this object toward a target in every LateUpdate. With smooth on, it slerps toward the look
 * rotation at a rate of deltaTime times damping. Otherwise it snaps so its back (-forward) faces
 * the target. It also eases alpha toward 0 inside minDistance and toward 1 beyond it.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Look At CS")]
public class SmoothLookAt : MonoBehaviour
{
    public Transform target;
    public float damping = 6.0f;
    public bool smooth = true;
    public float minDistance = 10.0f;
    public string property = string.Empty;

    Color color;
    private float alpha = 1.0f;
    private Transform _myTransform;

    void Awake()
    {
        _myTransform = transform;
    }

    void LateUpdate()
    {
        if (target)
        {
            if (smooth)
            {
                // Look at and dampen the rotation
                var rotation = Quaternion.LookRotation(target.position - _myTransform.position);
                // Example: with damping 6 at 60 fps, the factor is 0.1, so each frame closes about
                // a tenth of the remaining angle.
                _myTransform.rotation = Quaternion.Slerp(_myTransform.rotation, rotation, Time.deltaTime * damping);
            }
            else
            {
                // Just lookat
                _myTransform.rotation = Quaternion.FromToRotation(-Vector3.forward, (target.position - _myTransform.position).normalized);

                float distance = Vector3.Distance(target.position, _myTransform.position);
                if (distance < minDistance)
                {
                    // The factor is deltaTime*2, so at 60 fps alpha moves about 3% of the
                    // remaining gap each frame.
                    alpha = Mathf.Lerp(alpha, 0.0f, Time.deltaTime * 2);
                }
                else
                {
                    alpha = Mathf.Lerp(alpha, 1.0f, Time.deltaTime * 2);
                }
            }
        }
    }
}
