/*
 * Reacts to a Container-tagged collider entering its trigger and takes at most one of three
 * actions, in a fixed priority: unload bought sugar, unload grapes, or load wine. It keeps each
 * BoxSpawner's countCurrent in step with the stack shown by calling Set after every change. Each
 * unload is reported to the game manager's task controller.
 */
using UnityEngine;

// the winery: what the container brings is unloaded into boxes; an empty container is loaded with wine made
// from a grape box and a sugar box
public class Winary : MonoBehaviour
{
    const string CONTAINER_TAG = "Container";

    public BoxSpawner grapeBoxSpawner;
    public BoxSpawner sugarBoxSpawner;

    void Start()
    {
        // Each spawner is spawned before it is set, the same order AddBox and TakeBox rely on when
        // they call Set after changing countCurrent.
        grapeBoxSpawner.Spawn();
        grapeBoxSpawner.Set();
        sugarBoxSpawner.Spawn();
        sugarBoxSpawner.Set();
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag(CONTAINER_TAG))
        {
            return;
        }
        CargoContainer container = other.GetComponent<CargoContainer>();
        // The shop is looked up on every entry and may be null; each branch below checks for that
        // before using it.
        ShopCargo shopCargo = FindObjectOfType<ShopCargo>();
        // Sugar takes priority: a container full of grapes that arrives while sugar is bought
        // unloads only the sugar, and the grapes wait for a later entry.
        if (shopCargo != null && shopCargo.SugarBought)
        {
            AddBox(sugarBoxSpawner);
            shopCargo.SugarBought = false;
            GameManager.instance.taskController.IncrementItem(ItemType.SugarDeliveredToWinary);
        }
        else if (container != null && container.ContainerCapacity > 0)
        {
            AddBox(grapeBoxSpawner);
            container.ContainerCapacity = 0;
            GameManager.instance.taskController.IncrementItem(ItemType.GrapeDeliveredToWinary);
        }
        else if (container != null && container.Wine <= 0 && (shopCargo == null || !shopCargo.FertilizerBought) && grapeBoxSpawner.countCurrent > 0 && sugarBoxSpawner.countCurrent > 0)
        {
            TakeBox(grapeBoxSpawner);
            TakeBox(sugarBoxSpawner);
            container.AddWineToTrailer();
        }
    }

    void AddBox(BoxSpawner spawner)
    {
        // At countMax the count stays the same, but Set still runs and the caller still counts the
        // delivery.
        if (spawner.countCurrent < spawner.countMax)
        {
            spawner.countCurrent++;
        }
        spawner.Set();
    }

    void TakeBox(BoxSpawner spawner)
    {
        spawner.countCurrent--;
        spawner.Set();
    }
}
