/*
 * Shop panel that sells seeds, fertilizer and sugar for gold, and gives 150 gold for a completed
 * incentivized ad. Each time the panel is enabled, it adds buy listeners, enables only the
 * products that suit the current instrument and are affordable, and subscribes to gold changes.
 * Disabling removes these. If any ShopCargo already holds fertilizer or sugar, enabling stops
 * after showing "Full trailer". A purchase deducts a fixed price, refills the matching trailers
 * and increments a TaskController counter.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    [Header("Button refs")]
    public Button seedsButton;
    public Button fertilizerButton;
    public Button sugarButton;

    [Space(10)]
    public Button homeButton;
    public Button earnButton;

    [Header("Text refs")]
    public Text message;
    public Text moneyText;
    public Text fertilizerPriceText;
    public Text seedsPriceText;
    public Text sugarPriceText;

    [Header("Container refs")]
    public GameObject seedsContainer;
    public GameObject fertilizerContainer;
    public GameObject sugarContainer;

    const float FERTILIZER_UNIT_VALUE = 0.3f;
    const float SEEDS_UNIT_VALUE = 0.2f;

    ShopCargo[] shopCargos;

	void Start ()
    {
        homeButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            GameManager.instance.Play();
        });

        // OnEnable runs before Start and may already have subscribed, so removing first leaves
        // exactly one subscription.
        MIBEVO_Show.IncentivizedComplited -= GiveReward;
        MIBEVO_Show.IncentivizedComplited += GiveReward;
	}

    void GiveReward()
    {
        PlayerData.Gold += 150;
        moneyText.text = PlayerData.Gold.ToString();
    }

    void Update()
    {
        // Checked every frame, so the earn button follows ad availability.
        earnButton.interactable = MIBEVO_Show.IncentivizedAvailable;
    }

    public void EarnButton()
    {
        MIBEVO_Show.Instance.ShowIncentivized();
    }

    void OnEnable()
    {
        message.text = "Buy";

        shopCargos = FindObjectsOfType<ShopCargo>();
        foreach (var item in shopCargos)
        {
            // A cargo already loaded with fertilizer or sugar ends enabling here. No buy listeners
            // are added, there is no gold subscription, and the price and money texts keep their
            // old values.
            if(item.FertilizerBought || item.SugarBought)
            {
                FullTrailerMessage();
                return;
            }
        }

        seedsButton.onClick.AddListener(BuySeeds);
        fertilizerButton.onClick.AddListener(BuyFertilizer);
        sugarButton.onClick.AddListener(BuySugar);        

        // Seeds need a Seeder instrument and 150 gold. Fertilizer (100) and sugar (120) need the
        // Bandit750_Container and enough gold. For example, 110 gold on the container enables
        // fertilizer only.
        seedsButton.interactable = GameManager.instance.fieldsController.type == TraktorInstrumentType.Seeder && PlayerData.Gold >= GetPrice(Products.Seeds);
        fertilizerButton.interactable = GameManager.instance.fieldsController.type == TraktorInstrumentType.Bandit750_Container && PlayerData.Gold >= GetPrice(Products.Fertilizer);
        sugarButton.interactable = GameManager.instance.fieldsController.type == TraktorInstrumentType.Bandit750_Container && PlayerData.Gold >= GetPrice(Products.Sugar);

        // Clearing first means repeated enables leave a single EarnButton listener.
        earnButton.onClick.RemoveAllListeners();
        earnButton.onClick.AddListener(this.EarnButton);

        MIBEVO_Show.IncentivizedComplited += GiveReward;

        PlayerData.GoldChanged += ChangeMoneyText;
        // Fills the texts now; later updates come from GoldChanged.
        ChangeMoneyText();
    }

    void OnDisable()
    {
        PlayerData.GoldChanged -= ChangeMoneyText;

        MIBEVO_Show.IncentivizedComplited -= GiveReward;

        seedsButton.onClick.RemoveAllListeners();
        fertilizerButton.onClick.RemoveAllListeners();
        sugarButton.onClick.RemoveAllListeners();
    }

    private void ChangeMoneyText()
    {
        moneyText.text = PlayerData.Gold.ToString();
        seedsPriceText.text = GetPrice(Products.Seeds).ToString();
        fertilizerPriceText.text = GetPrice(Products.Fertilizer).ToString();
        sugarPriceText.text = GetPrice(Products.Sugar).ToString();
    }

    private int GetPrice(Products product)
    {
        switch (product)
        {
            case Products.Seeds:
                {
                    return 150;
                }
            case Products.Fertilizer:
                {
                    return 100;
                }
            case Products.Sugar:
                {
                    return 120;
                }
        }
        // Products not listed cost 0.
        return 0;
    }

    private void BuyFertilizer()
    {
        // The player must own a trailer of type Fertilizer; if there is none, FirstOrDefault
        // yields null.
        var trailer = PlayerData.instance.playerTrailers.FirstOrDefault(i => i.type == TraktorInstrumentType.Fertilizer);
        int price = GetPrice(Products.Fertilizer);
        // Gold is deducted without checking the balance. The interactable flags set in OnEnable
        // are the only check.
        PlayerData.Gold -= price;
        trailer.Capacity = trailer.MaxCapacity;
        if (GameManager.instance.taskController)
        {
            GameManager.instance.taskController.FertilizerBought++;
        }
        FullTrailerMessage();
    }

    private void FullTrailerMessage()
    {
        // Blocks both container products together, matching ShopCargo, which shows either
        // fertilizer or sugar.
        fertilizerButton.interactable = false;
        sugarButton.interactable = false;
        message.text = "Full trailer";
    }

    private void BuySeeds()
    {
        int price = GetPrice(Products.Seeds);
        PlayerData.Gold -= price;
        // Refills every Seeder and ZGB_Seeder trailer, not only the first.
        foreach (var trailer in PlayerData.instance.playerTrailers)
        {
            if(trailer.type == TraktorInstrumentType.Seeder || trailer.type == TraktorInstrumentType.ZGB_Seeder)
            {
                trailer.Capacity = trailer.MaxCapacity;
            }
        }
        if (GameManager.instance.taskController)
        {
            GameManager.instance.taskController.SeedsBought++;
        }
        // Only the seeds button is disabled, and the message stays "Buy".
        seedsButton.interactable = false;
    }

    private void BuySugar()
    {
        int price = GetPrice(Products.Sugar);
        PlayerData.Gold -= price;
        // Sugar refills no trailer here; only the task counter changes.
        if (GameManager.instance.taskController)
        {
            GameManager.instance.taskController.SugarBought++;
        }
        FullTrailerMessage();
    }
}
