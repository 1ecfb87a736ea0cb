/*
 * Debug panel for browsing food items and editing the player's stock of them. Item buttons show
 * the food list five per page; clicking one selects that item, and RefreshItem fills in its
 * localized title, description, stat effects, preview model and inventory count. Other buttons
 * change the page, award one unit through the prize machine, or add or consume 1 or 10 units in
 * the profile and save it. The current item and page are the only state, and RefreshButttons
 * follows each change to them so button labels and enabled states stay in step.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class DebugPanelFoodDisplay : DebugPanelDisplayBase
{
    //FIELDS    
    private Button m_prevPageButton;
    private Button m_nextPageButton;
    private Button[] m_itemButtons;

    private Text m_itemTitle;
    private Text m_itemDescription;

    private Text m_energyValueText;
    private Text m_happinessValueText;
    private Text m_healthValueText;
    private Text m_hungerValueText;
    private Text m_weightValueText;
    private Text m_inventoryValueText;

    private Transform m_itemLocator;
    private GameObject m_itemModel;

    private FoodItemProperties m_currentItem;
    private int m_currentPage;

    /// <summary>
    /// Text colors SetField uses for positive, negative and zero stat values.
    /// </summary>
    private static readonly Color32 COLOR_POSITIVE = new Color32(67, 139, 61, 255);
    private static readonly Color32 COLOR_NEGATIVE = new Color32(139, 67, 61, 255);
    private static readonly Color32 COLOR_NEUTRAL = new Color32(34, 44, 55, 255);

    private const int ITEMS_PER_PAGE = 5;

    //METHODS
    protected override void OnInit()
    {
        Utils.BindComponent<Button>(ref m_prevPageButton, "PrevPageButton", transform);
        Utils.BindComponent<Button>(ref m_nextPageButton, "NextPageButton", transform);

        // Buttons are found by child names FoodItemButton0 to FoodItemButton4; button i shows list
        // entry page × 5 + i.
        m_itemButtons = new Button[ITEMS_PER_PAGE];
        for(int i = 0; i < ITEMS_PER_PAGE; ++i)
        {
            Utils.BindComponent<Button>(ref m_itemButtons[i], "FoodItemButton" + i, transform);
        }

        Utils.BindComponent<Text>(ref m_itemTitle, "ItemTitle", transform);
        Utils.BindComponent<Text>(ref m_itemDescription, "ItemDescription", transform);

        Utils.BindComponent<Text>(ref m_energyValueText, "EnergyValueText", transform);
        Utils.BindComponent<Text>(ref m_happinessValueText, "HappinessValueText", transform);
        Utils.BindComponent<Text>(ref m_healthValueText, "HealthValueText", transform);
        Utils.BindComponent<Text>(ref m_hungerValueText, "HungerValueText", transform);
        Utils.BindComponent<Text>(ref m_weightValueText, "WeightValueText", transform);
        Utils.BindComponent<Text>(ref m_inventoryValueText, "InventoryValueText", transform);

        Utils.BindTransform(ref m_itemLocator, "ItemLocator", transform);

        base.OnInit();
    }

    protected override void OnActivated()
    {
        // The first activation defaults to the first food item, so the food list must not be empty
        // here.
        if (m_currentItem == null)
        {
            m_currentItem = FoodItemManager.instance.foodItems[0];
        }

        RefreshItem();
        RefreshButttons();

        base.OnActivated();
    }

    protected override void OnButtonClicked(string name)
    {
        // Named buttons return from inside the switch; any other name falls through to the
        // item-button loop below.
        switch (name)
        {
            case "NextPageButton":
                {
                    SetPage(m_currentPage + 1);
                }
                return;

            case "PrevPageButton":
                {
                    SetPage(m_currentPage - 1);
                }
                return;

            case "AwardButton":
                {
                    // Awards exactly one unit of the selected item, and only when a prize machine
                    // instance exists.
                    if (m_currentItem != null && PrizeMachine.instance != null)
                    {
                        ConcreteReward cr = new ConcreteReward(new RewardElement[]
                                                               {
                                                                   new RewardElement(RewardElement.Type.FOOD_ITEM, m_currentItem.id, 1),
                                                               });
                        PrizeMachine.instance.Generate(cr);                        
                    }
                }
                return;

            case "InventoryMinusTenButton":
                {
                    // Inventory edits skip default items, which display an infinite count; after
                    // each change the profile is saved and the count is reread from it.
                    if (m_currentItem != null && m_currentItem.isDefault == false)
                    {
                        Profile.instance.foodItems.Consume(m_currentItem.id, 10);
                        Profile.instance.Save();

                        m_inventoryValueText.text = Profile.instance.foodItems.GetCount(m_currentItem.id).ToString();
                    }
                }
                return;

            case "InventoryMinusOneButton":
                {
                    if (m_currentItem != null && m_currentItem.isDefault == false)
                    {
                        Profile.instance.foodItems.Consume(m_currentItem.id, 1);
                        Profile.instance.Save();

                        m_inventoryValueText.text = Profile.instance.foodItems.GetCount(m_currentItem.id).ToString();
                    }
                }
                return;

            case "InventoryPlusOneButton":
                {
                    if (m_currentItem != null && m_currentItem.isDefault == false)
                    {
                        Profile.instance.foodItems.Add(m_currentItem.id, 1);
                        Profile.instance.Save();

                        m_inventoryValueText.text = Profile.instance.foodItems.GetCount(m_currentItem.id).ToString();
                    }
                }
                return;

            case "InventoryPlusTenButton":
                {
                    if (m_currentItem != null && m_currentItem.isDefault == false)
                    {
                        Profile.instance.foodItems.Add(m_currentItem.id, 10);
                        Profile.instance.Save();

                        m_inventoryValueText.text = Profile.instance.foodItems.GetCount(m_currentItem.id).ToString();
                    }
                }
                return;
        }

        // Matches the clicked name against the item buttons' GameObject names and maps button i to
        // a list index on the current page; for page 1 and button 2 that is 2 + 1 × 5 = 7.
        for (int i = 0; i < m_itemButtons.Length; ++i)
        {
            if (name == m_itemButtons[i].name)
            {
                SetItem(FoodItemManager.instance.foodItems[i + (m_currentPage * ITEMS_PER_PAGE)].id);
                RefreshButttons();
            }
        }        
    }

    private void SetItem(string id)
    {
        // An unknown id leaves m_currentItem null and skips the refresh, so the previous title,
        // stats and model stay on screen.
        m_currentItem = FoodItemManager.instance.GetProperties(id);
        if(m_currentItem == null)
        {
            return;
        }


        RefreshItem();
    }

    private void SetPage(int index)
    {
        // There is no bounds check here; paging stays in range only because RefreshButttons
        // disables the prev and next buttons at the ends.
        m_currentPage = index;
        RefreshButttons();
    }

    private void RefreshItem()
    {
        m_itemTitle.text = StringManager.instance.GetString(m_currentItem.name);
        m_itemDescription.text = StringManager.instance.GetString(m_currentItem.description);

        SetField(m_energyValueText, m_currentItem.energy);
        SetField(m_happinessValueText, m_currentItem.happiness);
        SetField(m_healthValueText, m_currentItem.health);
        SetField(m_hungerValueText, m_currentItem.hunger);
        SetField(m_weightValueText, m_currentItem.weight);

        // The previous preview is destroyed before a new one is loaded, so only one model sits
        // under the locator.
        if(m_itemModel != null)
        {
            Destroy(m_itemModel);
            m_itemModel = null;
        }
        m_itemModel = Instantiate(Resources.Load(m_currentItem.model) as GameObject);
        // The preview copy loses its FoodItem component, sits at the locator's origin with unit
        // scale and is moved to the DebugFood layer.
        Destroy(m_itemModel.GetComponent<FoodItem>());
        m_itemModel.transform.SetParent(m_itemLocator);
        m_itemModel.transform.localPosition = Vector3.zero;
        m_itemModel.transform.localRotation = Quaternion.identity;
        m_itemModel.transform.localScale = Vector3.one;

        Utils.SetLayer(m_itemModel.transform, "DebugFood");

        m_inventoryValueText.text = m_currentItem.isDefault ? "∞" : Profile.instance.foodItems.GetCount(m_currentItem.id).ToString();
    }

    private void RefreshButttons()
    {
        // Ceiling division: 12 items give 12 / 5 = 2 full pages plus 1 for the remainder, so 3
        // pages. The last page shows items 10 and 11 and hides buttons 2 to 4.
        int pages = (FoodItemManager.instance.foodItems.Length / ITEMS_PER_PAGE) + (FoodItemManager.instance.foodItems.Length % ITEMS_PER_PAGE > 0 ? 1 : 0);

        m_prevPageButton.interactable = m_currentPage > 0;
        m_nextPageButton.interactable = m_currentPage < pages - 1;

        int index = m_currentPage * ITEMS_PER_PAGE;
        for (int i = 0; i < ITEMS_PER_PAGE; ++i)
        {
            if (index + i >= FoodItemManager.instance.foodItems.Length)
            {
                m_itemButtons[i].gameObject.SetActive(false);
            }
            else
            {
                FoodItemProperties item = FoodItemManager.instance.foodItems[index + i];

                m_itemButtons[i].gameObject.SetActive(true);
                m_itemButtons[i].GetComponentInChildren<Text>().text = item.id;
                // The selected item's button is disabled to mark it as current, with the item
                // compared by reference.
                m_itemButtons[i].interactable = m_currentItem != item;
            }
        }

    }

    /// <summary>
    /// Stat values are fractions shown as signed percentages: 0.25 shows "+25.0%" in
    /// COLOR_POSITIVE, -0.1 shows "-10.0%" in COLOR_NEGATIVE, and values approximately zero show
    /// "0.0%" in COLOR_NEUTRAL.
    /// </summary>
    private void SetField(Text text, float val)
    {
        if (Mathf.Approximately(val, 0f))
        {
            text.color = COLOR_NEUTRAL;
            text.text = "0.0%";
        }
        else if (val > 0f)
        {
            text.color = COLOR_POSITIVE;
            text.text = string.Format("+{0:0.0}%", val * 100f);
        }
        else
        {
            text.color = COLOR_NEGATIVE;
            text.text = string.Format("{0:0.0}%", val * 100f);
        }
    }
}
