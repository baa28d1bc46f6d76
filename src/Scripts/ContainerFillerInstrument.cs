/*
 * Loads a trailer container from the harvest while it stays in this trigger, playing particles
 * during loading. Each pass of the 0.3-second throttle moves one unit. It removes one wheat
 * through the fields controller, raises the container's load by one and counts a load on the task
 * controller. Loading runs only while the player's car has capacity, the container holds no wine
 * and the shop cargo has neither fertilizer nor sugar bought.
 */
using UnityEngine;
using System.Collections;

public class ContainerFillerInstrument : MonoBehaviour
{
	public const string CONTAINER_TAG = "Container";

	public ParticleSystem particles;

	/// <summary>
	/// Throttle flag, set when a unit moves and cleared 0.3 s later, so about 10 units load in 3 s
	/// of contact.
	/// </summary>
	private bool locker = false;

	private CargoContainer container;

	private ShopCargo shopCargo;

    void Start()
    {
        shopCargo = FindObjectOfType<ShopCargo>();
    }

    void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag(CONTAINER_TAG))
        {
			// Cached so OnTriggerStay does not look the component up every physics step; cleared
			// on exit.
			container = other.gameObject.GetComponent<CargoContainer>();
        }
	}

	void OnTriggerStay(Collider other)
	{
        if (other.CompareTag(CONTAINER_TAG) &&
            GameManager.instance.currentPlayerCarInfo.Capacity > 0 &&
            container && container.Wine <= 0 &&
            shopCargo && !shopCargo.FertilizerBought && !shopCargo.SugarBought)
        {
            if (!particles.isPlaying)
            {
                particles.Play();
            }

            if (!locker)
            {
                locker = true;
                // Checked before the increment so a full container costs no wheat and adds no task
                // count. The increment still runs and triggers the container's full-trailer popup.
                bool hasRoom = container.ContainerCapacity < container.MaxCapacity;
                if (hasRoom)
                {
                    GameManager.instance.fieldsController.Harvested(Agriculture.Wheat, -1);
                }
                ++container.ContainerCapacity;

                StartCoroutine(UnlockCoroutine());
                if (hasRoom && GameManager.instance.taskController)
                {
                    GameManager.instance.taskController.LoadedInContainer++;
                }
            }
        }
        else
        {
            // Any failed condition, including other colliders staying inside, stops the particles.
            particles.Stop();
        }


	}

	IEnumerator UnlockCoroutine()
	{
		yield return new WaitForSeconds(.3f);
		locker = false;
	}

	void OnTriggerExit(Collider other)
	{
		if(other.CompareTag(CONTAINER_TAG))
		{
			particles.Stop();
			container = null;

		}
	}
}
