/*
 * Lets the user browse skins, patterns and pattern colours from PetVisualManager in pages of five,
 * and previews a pet built from the current choice under a locator object. Clicking an item
 * updates a working selection and rebuilds the preview. Only ApplyButton copies that selection
 * into the profile, saves it, closes the panel and restarts the game flow. The selection fields
 * persist across activations and are filled from the profile only while null. Each list keeps its
 * own page index, and every change re-runs all three button refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugPanelPetDisplay : DebugPanelDisplayBase
{
/// <summary>
/// Button i on page p stands for item p * 5 + i; for example, page 1, button 3 is item 8.
/// </summary>
private const int ITEMS_PER_PAGE = 5;

private UnityEngine.UI.Button m_skinPrevPageButton;
private UnityEngine.UI.Button m_skinNextPageButton;
private UnityEngine.UI.Button[] m_skinButtons;
private int m_skinCurrentPage;

private UnityEngine.UI.Button m_patternPrevPageButton;
private UnityEngine.UI.Button m_patternNextPageButton;
private UnityEngine.UI.Button[] m_patternButtons;
private int m_patternCurrentPage;

private UnityEngine.UI.Button m_patternColorPrevPageButton;
private UnityEngine.UI.Button m_patternColorNextPageButton;
private UnityEngine.UI.Button[] m_patternColorButtons;
private int m_patternColorCurrentPage;

/// <summary>
/// The working selection, written to the profile only by ApplyButton.
/// </summary>
private PetSkinProperties m_currentSkin;
private PetPatternProperties m_currentPattern;
private PetPatternColorProperties m_currentPatternColor;

private Transform m_petLocator;
/// <summary>
/// The preview object, replaced whole on every RefreshVisual.
/// </summary>
private PetVisual m_petVisual;

protected override void OnInit()
{
// Skin buttons
Utils.BindComponent(ref m_skinPrevPageButton, "SkinPrevPageButton", transform);
Utils.BindComponent(ref m_skinNextPageButton, "SkinNextPageButton", transform);
// The array is sized here, and each slot is bound to a child named SkinButton0 to SkinButton4.
m_skinButtons = new Button[ITEMS_PER_PAGE];
for (int i = 0; i < ITEMS_PER_PAGE; i++)
    Utils.BindComponent(ref m_skinButtons[i], "SkinButton" + i, transform);

// Pattern buttons
Utils.BindComponent(ref m_patternPrevPageButton, "PatternPrevPageButton", transform);
Utils.BindComponent(ref m_patternNextPageButton, "PatternNextPageButton", transform);
m_patternButtons = new Button[ITEMS_PER_PAGE];
for (int i = 0; i < ITEMS_PER_PAGE; i++)
    Utils.BindComponent(ref m_patternButtons[i], "PatternButton" + i, transform);

// Pattern color buttons
Utils.BindComponent(ref m_patternColorPrevPageButton, "PatternColorPrevPageButton", transform);
Utils.BindComponent(ref m_patternColorNextPageButton, "PatternColorNextPageButton", transform);
m_patternColorButtons = new Button[ITEMS_PER_PAGE];
for (int i = 0; i < ITEMS_PER_PAGE; i++)
    Utils.BindComponent(ref m_patternColorButtons[i], "PatternColorButton" + i, transform);

Utils.BindTransform(ref m_petLocator, "PetLocator", transform);

base.OnInit();
}

void OnEnable()
{
// Unsubscribing in OnDisable keeps the static event from reaching a disabled display.
Room.OnLoaded += OnRoomLoaded;
}

void OnDisable()
{
Room.OnLoaded -= OnRoomLoaded;
}

protected override void OnActivated()
{
Refresh();
base.OnActivated();
}

protected override void OnButtonClicked(string name)
{
switch(name)
{
case "ApplyButton":
Profile.instance.pet.skin = m_currentSkin.id;
Profile.instance.pet.pattern = m_currentPattern.id;
Profile.instance.pet.patternColor = m_currentPatternColor.id;

Profile.instance.Save();

DebugPanelController.instance.Hide();
Game.StartFlow();
break;

// Page buttons are matched by exact name here, ahead of the default branch, because their names
// also contain Skin or Pattern.
case "SkinNextPageButton":
SetSkinPage(m_skinCurrentPage + 1);
break;

case "SkinPrevPageButton":
SetSkinPage(m_skinCurrentPage - 1);
break;

case "PatternNextPageButton":
SetPatternPage(m_patternCurrentPage + 1);
break;

case "PatternPrevPageButton":
SetPatternPage(m_patternCurrentPage - 1);
break;

case "PatternColorNextPageButton":
SetPatternColorPage(m_patternColorCurrentPage + 1);
break;

case "PatternColorPrevPageButton":
SetPatternColorPage(m_patternColorCurrentPage - 1);
break;

default:
// Skin is tested first and PatternColor before the catch-all, since the plain pattern buttons are
// recognised only by matching neither word.
if(name.Contains("Skin"))
{
for(int i = 0; i < m_skinButtons.Length; i++)
{
if(name == m_skinButtons[i].name)
{
// The clicked slot plus the page offset indexes the full property list, and the id is then looked
// up again through GetSkinProperties.
SetSkin(PetVisualManager.instance.skinProperties[i + m_skinCurrentPage * ITEMS_PER_PAGE].id);
RefreshButttons();
}
}
}
else if(name.Contains("PatternColor"))
{
for(int i = 0; i < m_patternColorButtons.Length; i++)
{
if(name == m_patternColorButtons[i].name)
{
SetPatternColor(PetVisualManager.instance.patternColorProperties[i + m_patternColorCurrentPage * ITEMS_PER_PAGE].id);
RefreshButttons();
}
}
}
else
{
for(int i = 0; i < m_patternButtons.Length; i++)
{
if(name == m_patternButtons[i].name)
{
SetPattern(PetVisualManager.instance.patternProperties[i + m_patternCurrentPage * ITEMS_PER_PAGE].id);
RefreshButttons();
}
}
}
break;
}
}

private void SetSkin(string id)
{
m_currentSkin = PetVisualManager.instance.GetSkinProperties(id);
// An unknown id leaves the selection null and skips the rebuild.
if(m_currentSkin == null)
return;

RefreshVisual();
}

private void SetPattern(string id)
{
m_currentPattern = PetVisualManager.instance.GetPatternProperties(id);
if(m_currentSkin == null)
return;

RefreshVisual();
}

private void SetPatternColor(string id)
{
m_currentPatternColor = PetVisualManager.instance.GetPatternColorProperties(id);
if(m_currentSkin == null)
return;

RefreshVisual();
}

private void SetSkinPage(int index)
{
// There is no bounds check here; the refresh methods disable Prev on the first page and Next on
// the last.
m_skinCurrentPage = index;
RefreshButttons();
}

private void SetPatternPage(int index)
{
m_patternCurrentPage = index;
RefreshButttons();
}

private void SetPatternColorPage(int index)
{
m_patternColorCurrentPage = index;
RefreshButttons();
}

private void Refresh()
{
// Only empty selections are taken from the profile, so choices not yet applied survive
// reactivation.
if(m_currentSkin == null)
m_currentSkin = PetVisualManager.instance.GetSkinProperties(Profile.instance.pet.skin);
if(m_currentPattern == null)
m_currentPattern = PetVisualManager.instance.GetPatternProperties(Profile.instance.pet.pattern);
if(m_currentPatternColor == null)
m_currentPatternColor = PetVisualManager.instance.GetPatternColorProperties(Profile.instance.pet.patternColor);

RefreshVisual();
RefreshButttons();
}

private void RefreshVisual()
{
// The previous preview is destroyed before a new one is created, so previews do not pile up under
// the locator.
if(m_petVisual != null)
{
Destroy(m_petVisual.gameObject);
m_petVisual = null;
}

var go = new GameObject();
go.transform.SetParent(m_petLocator);
go.transform.localPosition = Vector3.zero;
go.transform.localRotation = Quaternion.identity;
go.transform.localScale = Vector3.one;

m_petVisual = go.AddComponent<PetVisual>();
// The evolution level always comes from the profile; only skin, pattern and colour come from the
// working selection.
m_petVisual.Load(Profile.instance.pet.evolutionLevel, m_currentSkin, m_currentPattern, m_currentPatternColor);

Utils.SetLayer(go.transform, "DebugPet");
}

private void RefreshButttons()
{
RefreshSkinButtons();
RefreshPatternButtons();
RefreshPatternColorButtons();
}

private void RefreshSkinButtons()
{
// This is ceiling division: 12 skins give 2 full pages plus 1 partial, so 3 pages; with no skins
// there are zero pages and Next stays disabled.
int numPages = (PetVisualManager.instance.skinProperties.Length / ITEMS_PER_PAGE) + ((PetVisualManager.instance.skinProperties.Length % ITEMS_PER_PAGE > 0) ? 1 : 0);
m_skinPrevPageButton.interactable = m_skinCurrentPage > 0;
m_skinNextPageButton.interactable = m_skinCurrentPage < (numPages - 1);

int page = m_skinCurrentPage * ITEMS_PER_PAGE;
for(int i = 0; i < ITEMS_PER_PAGE; i++)
{
// Slots past the end of the list, as on a partial last page, are hidden instead of labelled.
if(page + i >= PetVisualManager.instance.skinProperties.Length)
{
m_skinButtons[i].gameObject.SetActive(false);
continue;
}

var skinProp = PetVisualManager.instance.skinProperties[page + i];
m_skinButtons[i].gameObject.SetActive(true);
m_skinButtons[i].GetComponentInChildren<Text>().text = skinProp.id;
// The entry that is the current selection is disabled, so it cannot be picked again.
m_skinButtons[i].interactable = (m_currentSkin != skinProp);
}
}

private void RefreshPatternButtons()
{
// This uses the same paging and slot rules as the skin list, applied to patterns.
int numPages = (PetVisualManager.instance.patternProperties.Length / ITEMS_PER_PAGE) + ((PetVisualManager.instance.patternProperties.Length % ITEMS_PER_PAGE > 0) ? 1 : 0);
m_patternPrevPageButton.interactable = m_patternCurrentPage > 0;
m_patternNextPageButton.interactable = m_patternCurrentPage < (numPages - 1);

int page = m_patternCurrentPage * ITEMS_PER_PAGE;
for(int i = 0; i < ITEMS_PER_PAGE; i++)
{
if(page + i >= PetVisualManager.instance.patternProperties.Length)
{
m_patternButtons[i].gameObject.SetActive(false);
continue;
}

var pattProp = PetVisualManager.instance.patternProperties[page + i];
m_patternButtons[i].gameObject.SetActive(true);
m_patternButtons[i].GetComponentInChildren<Text>().text = pattProp.id;
m_patternButtons[i].interactable = (m_currentPattern != pattProp);
}
}

private void RefreshPatternColorButtons()
{
// This uses the same paging and slot rules again, for pattern colours.
int numPages = (PetVisualManager.instance.patternColorProperties.Length / ITEMS_PER_PAGE) + ((PetVisualManager.instance.patternColorProperties.Length % ITEMS_PER_PAGE > 0) ? 1 : 0);
m_patternColorPrevPageButton.interactable = m_patternColorCurrentPage > 0;
m_patternColorNextPageButton.interactable = m_patternColorCurrentPage < (numPages - 1);

int page = m_patternColorCurrentPage * ITEMS_PER_PAGE;
for(int i = 0; i < ITEMS_PER_PAGE; i++)
{
if(page + i >= PetVisualManager.instance.patternColorProperties.Length)
{
m_patternColorButtons[i].gameObject.SetActive(false);
continue;
}

var pattProp = PetVisualManager.instance.patternColorProperties[page + i];
m_patternColorButtons[i].gameObject.SetActive(true);
m_patternColorButtons[i].GetComponentInChildren<Text>().text = pattProp.id;
m_patternColorButtons[i].interactable = (m_currentPatternColor != pattProp);
}
}

private void OnRoomLoaded(Room room)
{
// Rebuilding waits until the base class has initialised the display and is skipped while it is not
// interactable.
if(!m_initialized || !m_interactable)
return;

Refresh();
}
}
