/*
 * Makes one trigger volume act as a map location, chosen by carStat, that reacts when the player
 * or a tagged instrument drives in and out. In Mission mode, Start launches a coroutine that turns
 * on the child "Highlight" object when the current task's required action matches this location.
 * On player entry it switches the ambient clip and shows a popup or an interaction button. Refill
 * and repair buttons carry callbacks that charge gold, restore the stat and bump task counters.
 * Exit hides those buttons or the shop and restores the "farm" ambience. Hauled containers
 * entering the Home location hand their cargo to the home store.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class CarInteraction : MonoBehaviour
{
	/// <summary>
	/// Gold charged per refill and per repair, and the minimum gold the purchase buttons require
	/// before they become interactable.
	/// </summary>
	public const int refillValue = 70;
	public const int repairValue = 120;
	const string playerTag = "Player";
	const string instrumentTag = "Instrument";

	/// <summary>
	/// Selects which location this trigger represents; each handler switches on it.
	/// </summary>
	public CarEvents carStat;

	void Start()
	{
		StartCoroutine(Highlight());
		
	}

	IEnumerator Highlight()
	{
		// Waits one frame so the task controller's current task is read after other objects have
		// run their Start.
		yield return null;
		if(PlayerData.GameRegime == GameRegime.Mission)
        {
			var highlight = transform.Find("Highlight").gameObject;
			var actionReq = GameManager.instance.taskController.currentTask.actionRequired;
			// Locations with no matching task, and Forest, which has no case here, never get a
			// highlight from this method.
			switch (carStat)
			{
				case CarEvents.Refilling:
					if (actionReq == ItemType.Refuel)
					{
						highlight.SetActive(true);
					} else
                    {
						highlight.SetActive(false);
					}
					break;
				case CarEvents.Repairing:
					if (actionReq == ItemType.Repaired)
					{
						highlight.SetActive(true);
					}
					else
					{
						highlight.SetActive(false);
					}
					break;
				case CarEvents.Garage:
					highlight.SetActive(false);
					break;
				case CarEvents.Shop:
					if (actionReq == ItemType.SeedsBought || actionReq == ItemType.FertilizerBought)
					{
						highlight.SetActive(true);
					}
					else
					{
						highlight.SetActive(false);
					}
					break;
				case CarEvents.Home:
					if(actionReq == ItemType.DeliveredToHomeStore)
                    {
						highlight.SetActive(true);
					}
					else
					{
						highlight.SetActive(false);
					}
					break;
				case CarEvents.Train:
					highlight.SetActive(false);
					break;
				case CarEvents.Bakery:
					highlight.SetActive(false);
					break;
				case CarEvents.Grainary:
					highlight.SetActive(false);
					break;
				case CarEvents.CantBuyField:
					highlight.SetActive(false);
					break;
			}
        }
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == playerTag)
		{
			// Industrial locations swap in the "industrial_zones" ambience, which OnTriggerExit
			// replaces with "farm".
			if (carStat == CarEvents.Train || carStat == CarEvents.Bakery ||
				carStat == CarEvents.Repairing || carStat == CarEvents.Grainary)
			{
				
				AudioManager.instance.PlayBackgroundClip("industrial_zones", true);
			}

			// Refilling and Repairing call ShowNow only when a purchase completes, so entering
			// them shows nothing; Forest and Shop never call it from here.
			if(carStat != CarEvents.Forest && carStat != CarEvents.Refilling &&
				carStat != CarEvents.Repairing && carStat != CarEvents.Shop)
            {
				GMHZ_Show.Instance.ShowNow();
			}

			PlayerData.instance.IncrementRateUsCounterInFreeRideMode(1);
			
			switch (carStat)
			{

				case CarEvents.Refilling:

					// The refill is offered only when fuel is below 80% of its maximum; otherwise
					// only a popup appears.
					if (PlayerData.Fuel / PlayerData.MaxFuel < 0.8f)
					{
						// The last argument makes the button interactable only when the player has
						// at least 70 gold; the callback fills the tank, charges 70 and counts a
						// refuel if a task controller exists.
						GameManager.instance.SetFuelInteractionButton(true, "Refill", () =>
							{
								//pay and refill
								PlayerData.Fuel = PlayerData.MaxFuel;
								PlayerData.Gold -= refillValue;
								
								GMHZ_Show.Instance.ShowNow();

								if(GameManager.instance.taskController)
                                {
									GameManager.instance.taskController.Refueled++;
								}
							}, PlayerData.Gold >= refillValue);
						
					}
					else
					{
						GameManager.instance.popupInfo.Show("You don't need to refill");
					}
					break;

				case CarEvents.Repairing:

					// Same 80% threshold and flow as refilling, with a 120-gold cost and the
					// Repaired counter.
					if (PlayerData.Durability / PlayerData.MaxDurability < 0.8f)
					{
						GameManager.instance.SetRepairInteractionButton(true, "Repair", () =>
							{
								PlayerData.Durability = PlayerData.MaxDurability;
								PlayerData.Gold -= repairValue;
								
								GMHZ_Show.Instance.ShowNow();

								if (GameManager.instance.taskController)
								{
									GameManager.instance.taskController.Repaired++;
								}


							}, PlayerData.Gold >= repairValue);

						


					}
					else
					{
						GameManager.instance.popupInfo.Show("You don't need to repair");
					}
					break;

				case CarEvents.Garage:
					GameManager.instance.popupInfo.Show("You can’t buy any vehicles right now");
					break;

				case CarEvents.Shop:
					// The shop opens only when the fields controller's current instrument is the
					// seeder or the Bandit750 container.
					if (GameManager.instance.fieldsController.type == TraktorInstrumentType.Seeder ||
                        GameManager.instance.fieldsController.type == TraktorInstrumentType.Bandit750_Container)
                    {
						GameManager.instance.SetShop(true);
					}
					else
                    {
						GameManager.instance.popupInfo.Show("You don’t have any trailer.");
					}					
					break;

				case CarEvents.Train:
					GameManager.instance.popupInfo.Show("You can’t use this object right now.");
					break;

				case CarEvents.Bakery:
					GameManager.instance.popupInfo.Show("You can’t make any bread right now");
					break;

				case CarEvents.Grainary:
					GameManager.instance.popupInfo.Show("You can’t store any grain right now");
					break;

				case CarEvents.CantBuyField:
					GameManager.instance.popupInfo.Show("You can’t buy this field right now");
					break;

				case CarEvents.Forest:
					AudioManager.instance.PlayBackgroundClip("forest", true);
					break;

				case CarEvents.Home:
					GameManager.instance.popupInfo.Show("This is your barn.You store all your stuff here");
					break;

				default:
					break;
			}

		}
		else if (other.CompareTag(instrumentTag))
		{
			switch (carStat)
			{
				case CarEvents.Home:
					// Unloads only into the barn: the instrument's type name must contain
					// "Container" and its ShopCargo must have fertilizer bought.
					if (other.GetComponent<TraktorInstrument>().type.ToString().Contains("Container") &&
						other.GetComponent<ShopCargo>().FertilizerBought)
                    {
						GameManager.instance.SetHomeStore(other.GetComponent<ShopCargo>());
					}
					break;
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == playerTag)
		{
            // Every player exit resets the ambience, whichever location this is.
            AudioManager.instance.PlayBackgroundClip("farm", true);

            switch (carStat)
			{
				case CarEvents.Refilling:
					// Hides the button and drops its callback so a refill cannot be bought after
					// leaving.
					GameManager.instance.SetFuelInteractionButton(false, string.Empty, null,true);
					break;
				case CarEvents.Repairing:
					GameManager.instance.SetRepairInteractionButton(false, string.Empty, null, true);
					break;
				case CarEvents.Garage:
					
					break;

				case CarEvents.Shop:
					GameManager.instance.SetShop(false);
					break;

				default:
					break;
			}
		}
		else if (other.CompareTag(instrumentTag))
		{

		}
	}
}
