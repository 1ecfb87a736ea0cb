/*
 * Debug panel that pages through every toy definition in ToyManager, five per page. It shows the
 * chosen toy's name, description, happiness values and a 3D preview. From it the user can add the
 * toy to or remove it from the profile's inventory, or hand it to the prize machine. OnInit binds
 * named child widgets, and OnActivated picks the first toy if none is selected, then refreshes.
 * OnButtonClicked routes clicks by the clicked object's name. RefreshItem rebuilds the detail view
 * and preview, and RefreshButttons relabels the page's item buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugPanelToysDisplay : DebugPanelDisplayBase
{
    //-------------------------------------------------------------------------
    // Constants
    private static readonly Color32 COLOR_POSITIVE = new Color32(67, 139, 61, 255);
    private static readonly Color32 COLOR_NEGATIVE = new Color32(139, 67, 61, 255);
    private static readonly Color32 COLOR_NEUTRAL  = new Color32(34, 44, 55, 255);

    // UI
    //-------------------------------------------------------------------------
    private Button                   m_prevPageButton;
    private Button                   m_nextPageButton;
    private Button[]                 m_itemButtons;
    private Text                     m_itemTitle;
    private Text                     m_itemDescription;
    private Text                     m_playValueText;
    private Text                     m_throwValueText;
    private Button                   m_inventoryAddButton;
    private Button                   m_inventoryRemoveButton;
    private Transform                m_itemLocator;
    /// <summary>
    /// The preview instance under m_itemLocator; it is destroyed and recreated on every
    /// RefreshItem.
    /// </summary>
    private GameObject               m_itemModel;


    // Data
    //-------------------------------------------------------------------------
    private ToyProperties             m_currentItem;
    /// <summary>
    /// Zero-based page index; page p shows the properties at indices p*5 through p*5+4.
    /// </summary>
    private int                       m_currentPage;
    private const int                 ITEMS_PER_PAGE = 5;

    //--------------------------------------------------------------------------
    // Public Methods
    protected override 
    void OnInit() {
        Utils.BindComponent<Button>( ref m_prevPageButton, "PrevPageButton", transform );
        Utils.BindComponent<Button>( ref m_nextPageButton, "NextPageButton", transform );
        // Buttons are found by the names ItemButton0 to ItemButton4; slot i shows item i + page*5.
        m_itemButtons = new Button[ ITEMS_PER_PAGE ];
        for (int i = 0; i < ITEMS_PER_PAGE; ++i ) {
            Utils.BindComponent<Button>( ref m_itemButtons[ i ], "ItemButton" + i, transform );
        }

        Utils.BindComponent<Text>( ref m_itemTitle,        "ItemTitle",        transform );
        Utils.BindComponent<Text>( ref m_itemDescription,  "ItemDescription",  transform );
        Utils.BindComponent<Text>( ref m_playValueText,    "PlayValueText",    transform );
        Utils.BindComponent<Text>( ref m_throwValueText,   "ThrowValueText",   transform );
        Utils.BindComponent<Button>( ref m_inventoryAddButton, "InventoryAddButton",transform );
        Utils.BindComponent<Button>( ref m_inventoryRemoveButton, "InventoryRemoveButton",transform );
        Utils.BindTransform( ref m_itemLocator, "ItemLocator", transform );
        // Base initialization runs only after every widget above is bound.
        base.OnInit();
    }

    //--------------------------------------------------------------------------
    protected override 
    void OnActivated() {
        if ( m_currentItem == null ) {
            // Falls back to the first toy so RefreshItem has something to show on the first
            // activation.
            m_currentItem = ToyManager.instance.properties[ 0 ];
        }

        RefreshItem();
        RefreshButttons();
        base.OnActivated();
    }

    //--------------------------------------------------------------------------
    protected override 
    void OnButtonClicked( string name ) {
        switch ( name ) {
        case "NextPageButton":
            SetPage( m_currentPage + 1 );
            break;
        case "PrevPageButton":
            SetPage( m_currentPage - 1 );
            break;
        case "AwardButton":
            // AwardButton is not bound in OnInit; it reaches here through the name-based listener
            // Display attaches to every child button. The toy is wrapped as a single reward
            // element with count 1, and nothing happens when no prize machine instance exists.
            if ( m_currentItem != null && PrizeMachine.instance != null ) {
                ConcreteReward reward = new ConcreteReward( new RewardElement[] { new RewardElement(RewardElement.Type.TOY, m_currentItem.id, 1 ) } );
                PrizeMachine.instance.Generate( reward );
            }
            break;
        case "InventoryAddButton":
            if ( m_currentItem != null ) {
                // Adds the toy with status NEW at a fixed position and identity rotation, then
                // calls ToyManager.Create; RefreshItem then swaps which inventory button is
                // visible.
                Profile.instance.toys.Add( m_currentItem.id, ProfileToys.Status.NEW, new Vector3( -1.75f, 0, 2.5f), Quaternion.identity );
                ToyManager.instance.Create();
                RefreshItem();
            }
            break;
        case "InventoryRemoveButton":
            if ( m_currentItem != null ) {
                Profile.instance.toys.Remove( m_currentItem.id );
                ToyManager.instance.Create();
                RefreshItem();
            }
            break;
        default:
            // Any other name is matched against the item buttons; e.g. ItemButton2 on page 1
            // selects properties[2 + 1*5], index 7.
            for (int i = 0; i < m_itemButtons.Length; ++i) {
                if ( name == m_itemButtons[ i ].name ) {
                    SetItem( ToyManager.instance.properties[ i + m_currentPage * ITEMS_PER_PAGE ].id );
                    // Rerun so the newly selected toy's button becomes disabled and the previous
                    // one is enabled again.
                    RefreshButttons();
                }
            }
            break;
        }
    }

    //--------------------------------------------------------------------------
    private 
    void SetItem( string id) {
        m_currentItem = ToyManager.instance.GetProperties( id );
        // If the lookup fails, m_currentItem stays null and the detail view keeps its old
        // contents.
        if ( m_currentItem == null ) {
            return;
        }
        RefreshItem();
    }

    //--------------------------------------------------------------------------
    private 
    void SetPage( int index ) {
        // The value is stored as given; RefreshButttons disables Prev on page 0 and Next on the
        // last page, which bounds the values those buttons send here.
        m_currentPage = index;
        RefreshButttons();
    }

    //--------------------------------------------------------------------------
    private 
    void RefreshItem() {
        m_itemTitle.text       = StringManager.instance.GetString( m_currentItem.name );
        m_itemDescription.text = StringManager.instance.GetString( m_currentItem.description );
        SetField( m_throwValueText, m_currentItem.throwHappiness );
        SetField( m_playValueText, m_currentItem.playHappiness );

        // The old preview is destroyed first, so only one model sits under the locator.
        if ( m_itemModel != null ) {
            Object.Destroy( m_itemModel );
            m_itemModel = null;
        }

        m_itemModel = Object.Instantiate(Resources.Load(m_currentItem.model) as GameObject);
        // Toy and Rigidbody are stripped so the preview is a static model; Object.Destroy takes
        // effect at the end of the frame.
        Object.Destroy( m_itemModel.GetComponent<Toy>() );
        Object.Destroy( m_itemModel.GetComponent<Rigidbody>());
        // SetParent keeps the world transform by default, so the local position, rotation and
        // scale are reset afterwards to sit exactly on the locator.
        m_itemModel.transform.SetParent( m_itemLocator );
        m_itemModel.transform.localPosition = Vector3.zero;
        m_itemModel.transform.localRotation = Quaternion.identity;
        m_itemModel.transform.localScale    = Vector3.one;
        Utils.SetLayer( m_itemModel.transform, "DebugToy");

        // Exactly one of the two inventory buttons is shown, depending on whether the profile
        // already holds this toy.
        m_inventoryAddButton.gameObject.SetActive    (!Profile.instance.toys.Contains(m_currentItem.id) );
        m_inventoryRemoveButton.gameObject.SetActive (Profile.instance.toys.Contains( m_currentItem.id ) );
    }


    //--------------------------------------------------------------------------
    private 
    void RefreshButttons() {
        // Check if buttons need wrap
        int totalPages = (ToyManager.instance.properties.Length / ITEMS_PER_PAGE) + ( ToyManager.instance.properties.Length % ITEMS_PER_PAGE > 0 ? 1 : 0);
        // The page count is the ceiling of count/5: 12 toys give 2 + 1 = 3 pages, so Next is
        // enabled only on pages 0 and 1. With no toys there are 0 pages and both buttons are
        // disabled.
        m_prevPageButton.interactable = m_currentPage > 0;
        m_nextPageButton.interactable = m_currentPage < totalPages - 1;

        // Setup items positions
        int buttonIndex = m_currentPage * ITEMS_PER_PAGE;
        // Slots past the end of the list are hidden; e.g. 12 toys on page 2 fill slots 0 and 1
        // only.
        for (int i = 0; i < ITEMS_PER_PAGE; ++i) {
            // If overflow, hide button and continue
            if ( buttonIndex + i >= ToyManager.instance.properties.Length ) {
                m_itemButtons[ i ].gameObject.SetActive(false);
                continue;
            }

            ToyProperties properties = ToyManager.instance.properties[ buttonIndex + i ];
            m_itemButtons[ i ].gameObject.SetActive(true);
            // Buttons are labelled with the toy id rather than its localized name.
            m_itemButtons[ i ].GetComponentInChildren<Text>().text = properties.id;
            // Reference comparison: the selected toy's button is disabled to mark it as current.
            m_itemButtons[ i ].interactable = m_currentItem != properties;
        }
    }

    //--------------------------------------------------------------------------
    private 
    void SetField(Text text, float val) {
        // Values approximately zero show neutral "0.0%"; 0.125 shows green "+12.5%", and -0.05
        // shows red "-5.0%", the minus sign coming from the format itself.
        if ( Mathf.Approximately( val, 0 )) {
            text.color = COLOR_NEUTRAL;
            text.text = "0.0%";  
        } else if ( val > 0 ) {
            text.color = COLOR_POSITIVE;
            text.text = string.Format( "+{0:0.0}%", val * 100.0f );
        } else {
            text.color = COLOR_NEGATIVE;
            text.text = string.Format( "{0:0.0}%", val * 100.0f);
        }

    }
}
