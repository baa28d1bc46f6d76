/*
 * Shows purchased cargo on a container trailer. The fertilizer and sugar properties toggle their
 * objects, and the ItemIncremented handler keeps the two mutually exclusive. The seeds property
 * only raises SeedsChanged. Shop reads FertilizerBought and SugarBought to decide whether the
 * trailer is already full.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
public class ShopCargo : MonoBehaviour
{
    [SerializeField] GameObject seedObject;
    [SerializeField] GameObject fertilizeObject;
    [SerializeField] GameObject sugarObject;
    [SerializeField] GameObject[] wineBottlesObjects;

    public event Action SeedsChanged;

    public bool SeedsBought
    {
        get
        {
            return seedsBought;
        }
        set
        {
            seedsBought = value;
            // Raised on every set, even when the value has not changed.
            if (SeedsChanged != null)
            {
                SeedsChanged();
            }
        }
    }

    public bool FertilizerBought
    {
        get
        {
            return fertilizerBought;
        }
        set
        {
            fertilizerBought = value;
            fertilizeObject.SetActive(value);
        }
    }

    public bool SugarBought
    {
        get
        {
            return sugarBought;
        }
        set
        {
            sugarBought = value;
            sugarObject.SetActive(value);
        }
    }

    private bool seedsBought;

    private bool fertilizerBought;

    private bool sugarBought;

	void Start()
	{
        // Requires GameManager.instance.taskController to exist when Start runs.
        GameManager.instance.taskController.ItemIncremented += EnableCargoWhenPlayerBoughtSomething;
	}

    private void EnableCargoWhenPlayerBoughtSomething(ItemType type)
    {
        // Reacts only while the current instrument is the Bandit750_Container; purchases made with
        // other instruments are not shown.
        if (type == ItemType.FertilizerBought
            && GameManager.instance.fieldsController.type == TraktorInstrumentType.Bandit750_Container)
        {
            // Clearing the other flag keeps only one cargo visible. For example, buying sugar
            // after fertilizer shows only the sugar.
            FertilizerBought = true;
            SugarBought = false;
        }

        if (type == ItemType.SugarBought &&
            GameManager.instance.fieldsController.type == TraktorInstrumentType.Bandit750_Container)
        {
            SugarBought = true;
            FertilizerBought = false;
        }
    }
}
