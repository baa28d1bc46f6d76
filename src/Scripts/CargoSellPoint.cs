/*
 * Lets a container tagged "Container" sell its wine: entering with at least one bottle enables the
 * sell button for that container, entering empty shows two popups, and leaving disables the
 * button.
 */
using UnityEngine;

public class CargoSellPoint : MonoBehaviour
{
    public const string TAG = "Container";

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(TAG))
        {
            var container = other.gameObject.GetComponent<CargoContainer>();
            if (container && container.Wine > 0)
            {
                GameManager.instance.SetSellButton(true, container);
            }
            else
            {
                GameManager.instance.popupInfo.Show("YOU DON'T HAVE ANYTHING TO SELL");
                GameManager.instance.popupInfo2.Show("SELL");
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(TAG))
        {
            GameManager.instance.SetSellButton(false, null);
        }
    }
}
