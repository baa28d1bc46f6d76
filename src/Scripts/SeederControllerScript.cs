using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the seeder's load as up to wineSproutsGO.Length sprouts.
/// </summary>
public class SeederController : MonoBehaviour
{
    public GameObject[] wineSproutsGO; // массив указывающий количество ростков на сеялке

    private TraktorInstrument seedInstrument; // указывает на сеялку

    private Collider seedTrigger;
    PlayerTrailer seedingTrailer; // указывает на сеялку

    void Start()
    {
        // Needs a Seeder entry in the save data; FirstOrDefault returns null otherwise.
        seedingTrailer = PlayerData.instance.playerTrailers.FirstOrDefault(i => i.type == TraktorInstrumentType.Seeder); // находим сеялку в дате
        seedInstrument = GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Seeder); 
        // The last trigger collider found wins. Without one, seedTrigger stays null and the next
        // line throws.
        foreach (Collider col in seedInstrument.transform.GetComponents<Collider>()) // ищем триггер
        {
            if (col.isTrigger)
            {
                seedTrigger = col;
            }
        }
        seedTrigger.enabled = true;
        GameManager.instance.fieldsController.FieldChangedByVehicle += FieldsController_FieldChangedByVehicle;// если меняются паспорта полей - смотрим дальше
        ShopCargo[] shopcargos = FindObjectsOfType<ShopCargo>();
        foreach(ShopCargo shop in shopcargos)
        {
            shop.SeedsChanged += RecountTrailerWineSprouts; // подписались на любое изменение содержимого в магазине зерна
        }
        RecountTrailerWineSprouts(); //Подсчитали количество на старте
    }

    void FieldsController_FieldChangedByVehicle(TraktorInstrumentType type)
    {
        if (type == TraktorInstrumentType.Seeder)
        {
            RecountTrailerWineSprouts(); //если зерна в сеялке закончилось/прибавилось анализируем это.
        }
    }

    private void RecountTrailerWineSprouts()
    {
        // Integer division: 1000 / 5 = 200 seeds per sprout. If MaxCapacity is below the sprout
        // count, this gives 0 and the division below throws. An empty array throws here.
        int capacityUnit = seedingTrailer.MaxCapacity / wineSproutsGO.Length; //мы имеем до 5 ростков, полностью заполненная сеялка содержит 1000 пакетов. 1 росток на сеялке обозначает 1000/5 

        // The first sprout shows for any nonzero load, even below one unit.
        if (seedingTrailer.Capacity > 0) // если есть одно зерно, верхний росток должен показываться
        {
            wineSproutsGO[0].SetActive(true);  // показовает первый росток, когда пак зерна есть
        }
        else
        {
            wineSproutsGO[0].SetActive(false);
        }
        
        for (int i = 1; i < wineSproutsGO.Length; i++)
        {
            // Sprout i shows while i < Capacity / unit. With 450 / 200 = 2, sprouts 0 and 1 show;
            // a full 1000 / 200 = 5 shows all five.
            if (i < seedingTrailer.Capacity / capacityUnit) // ростки, которые идут после первого. Пока кол-во пакетов/кол-во ростков больше, чем номер росткп - оставляем
            {
                wineSproutsGO[i].SetActive(true); // показываем росток
            }
            else
            {

                wineSproutsGO[i].SetActive(false); //прячем лишние ростки, когда сеялка не полна
            }
        }
    }
}
