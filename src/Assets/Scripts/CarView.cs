/*
 * Pairs a car type with the GameObject that shows that car.
 */
using UnityEngine;

public class CarView : MonoBehaviour
{
    public CarType type;
    public GameObject view;
}
