/*
 * Draws a two-point line between two transforms and updates it every frame. The line is hidden
 * while its ends are more than 5 units apart.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Rope : MonoBehaviour
{

    public Transform startPosition;
    public Transform endPosition;

    [HideInInspector]
    public LineRenderer lr;
    private Vector3[] positions;
    /// <summary>
    /// Line width of Rope
    /// </summary>
    public float width = 0.05f;

    void Start()
    {

        positions = new Vector3[] { startPosition.position, endPosition.position };
        lr = GetComponent<LineRenderer>();
        lr.SetPositions(positions);
        // Both ends of the line get the same width.
        lr.SetWidth(width, width);
    }

    // Update is called once per frame
    void Update()
    {

        // The endpoints are refreshed even while the line is hidden, so it is already in the right
        // place when it is shown again.
        positions = new Vector3[] { startPosition.position, endPosition.position };
        lr.SetPositions(positions);
        if (Vector3.Distance(startPosition.position, endPosition.position) > 5f)
        {
            lr.enabled = false;
        }

        else
        {
            lr.enabled = true;
        }
    }


}
