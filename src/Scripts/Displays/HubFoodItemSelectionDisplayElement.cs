/*
 * Builds and maintains one food-item tile in a selection list. Create instantiates the tile prefab
 * under a parent, adds this component at runtime and binds its frame, icon and counter children.
 * The counter shows the profile's stock of the item. It is polled each frame and redrawn only when
 * the count changes, while default items always show 99 and skip polling. The selected setter
 * swaps the normal and selected frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class HubFoodItemSelectionDisplayElement : MonoBehaviour {
    /// <summary>
    /// Null until Init runs; Update and Refresh do nothing while it is null.
    /// </summary>
    private FoodItemProperties m_item;
    private Image              m_frameNormal;
    private Image              m_frameSelected;
    private RawImage           m_icon;
    private Text               m_counterText;
    private int                m_displayedCount;
    private const string       PREFAB_PATH = "Prefabs/UI/FoodItemSelectionElement";

    public static HubFoodItemSelectionDisplayElement Create( FoodItemProperties props, Transform parent ) {
        GameObject obj = Instantiate( Resources.Load( PREFAB_PATH ) as GameObject );

        obj.transform.SetParent( parent );
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;

        // The component is added here rather than taken from the prefab, so Init must run right
        // away to bind the children.
        HubFoodItemSelectionDisplayElement element = obj.AddComponent<HubFoodItemSelectionDisplayElement>();
        element.Init( props );
        return element;
    }

    private void Init (FoodItemProperties props) {
        m_item = props;
        Utils.BindComponent<Image>   ( ref m_frameNormal,   "FrameNormal",  transform );
        Utils.BindComponent<Image>   ( ref m_frameSelected, "FrameSelected",transform );
        Utils.BindComponent<RawImage>( ref m_icon,          "Icon",         transform );
        Utils.BindComponent<Text>    ( ref m_counterText,   "CounterText",  transform );

        m_icon.texture = Resources.Load( m_item.icon) as Texture;
        // Resizes the icon to the loaded texture's pixel size.
        m_icon.SetNativeSize();
        Refresh();
    }

    public void Update() {
        if ( m_item == null || m_item.isDefault ) {
            return;
        }
        // Comparing against the cached count avoids rewriting the text every frame.
        if ( m_displayedCount != Profile.instance.foodItems.GetCount( m_item.id ) ) {
            Refresh();
        }
    }

    public void Refresh() {
        if ( m_item == null ) {
            return;
        }
        if (m_item.isDefault) {
            // Default items show a fixed count and are never read from the profile.
            m_displayedCount = 99;
        } else {
            m_displayedCount = Profile.instance.foodItems.GetCount( m_item.id );
        }
        m_counterText.text = m_displayedCount.ToString();
    }

    public bool selected {
        set {
            m_frameNormal.gameObject.SetActive(!value);
            m_frameSelected.gameObject.SetActive( value);
        }
    }
}
