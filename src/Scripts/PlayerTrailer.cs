/*
 * Holds the saved purchase and load state of one trailer. It records which instrument the trailer
 * belongs to, its price, and whether it is bought or current. It also keeps a capacity and max
 * capacity pair, exposed through plain properties that do no range checks.
 */
using System;

[Serializable]
public class PlayerTrailer //класс для хранения информации о прицепах
{
    public TraktorInstrumentType type;  // к какой машине принадлежит
    public int price; // Цена
    public bool bought; //куплен или нет
    public bool current;
    private int _capacity;
    private int _maxCapacity;


    public PlayerTrailer(TraktorInstrumentType type, int price, bool bought, int capacity = 0, int maxcapacity=0)
    {
        this.type = type;
        this.price = price;
        this.bought = bought;
        _capacity = capacity;
        _maxCapacity = maxcapacity;
        // No constructor argument sets the current flag, so every new trailer starts as not
        // current.
        current = false;
    }

    public int Capacity
    {
        get { return _capacity; }
        set { _capacity = value; }
    }

    public int MaxCapacity
    {
        get { return _maxCapacity; }
        set { _maxCapacity = value; }
    }
}
