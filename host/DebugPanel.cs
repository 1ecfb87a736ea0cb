// The debug panel's prefab: a ring of eight displays around the player, each with only the buttons,
// texts, toggles and locators its script binds.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Register hands Build to Engine under the debug panel's prefab path. Build fills one name
	/// list for buttons and one for texts per display, passes them to Display, and then reuses the
	/// two variables for the next display. The controller component goes on the root last, once all
	/// eight displays and their children exist beneath it.
	/// </summary>
	public static class DebugPanel
	{
		/// <summary>
		/// Distance in metres between neighbouring buttons, in both the display grids and the
		/// time-scale row. Button colliders are 0.06 wide, so neighbours leave a 0.02 gap.
		/// </summary>
		private const float SPACING = 0.08f;

		/// <summary>
		/// Names joined into object names by concatenation, for example "Energy" + "PlusTen" +
		/// "Button" gives "EnergyPlusTenButton". Both the stats and the food displays walk this
		/// list in this order.
		/// </summary>
		private static readonly string[] STATS = { "Energy", "Happiness", "Health", "Hunger", "Weight" };

		public static void Register()
		{
			Engine.RegisterPrefab("Prefabs/Debug/DebugPanelController", Build);
		}

		private static GameObject Build()
		{
			GameObject panel = new GameObject("DebugPanelController");
			List<string> buttons = new List<string>();
			List<string> texts = new List<string>();

			// Stats
			foreach (string stat in STATS)
			{
				// Three texts and six buttons per stat. With five stats that gives 15 texts and 30
				// buttons.
				texts.AddRange(new[] { stat + "ETAText", stat + "DeltaText", stat + "ValueText" });
				foreach (string step in new[] { "Empty", "MinusTen", "MinusOne", "PlusOne", "PlusTen", "Fill" })
				{
					buttons.Add(stat + step + "Button");
				}
			}
			// Each age unit adds one value text and a minus and plus button, so six buttons in
			// all.
			foreach (string unit in new[] { "Week", "Day", "Hour" })
			{
				texts.Add("Age" + unit + "ValueText");
				buttons.AddRange(new[] { "Age" + unit + "MinusOneButton", "Age" + unit + "PlusOneButton" });
			}
			texts.AddRange(new[] { "AgeBirthdayText", "XPValueText" });
			buttons.AddRange(new[] { "XPEmptyButton", "XPFillButton", "EvolutionStage0Button", "EvolutionStage1Button", "EvolutionStage2Button", "EvolveButton" });
			// The stats display gets 30 + 6 + 6 = 42 buttons, which Display lays out in
			// ceil(sqrt(42)) = 7 columns.
			GameObject stats = Display<DebugPanelStatsDisplay>(panel, 0, buttons, texts);

			// Food
			buttons = Items("FoodItemButton", "PrevPageButton", "NextPageButton", "AwardButton", "InventoryMinusTenButton", "InventoryMinusOneButton", "InventoryPlusOneButton", "InventoryPlusTenButton");
			// The food buttons are the eight named ones followed by FoodItemButton0 to
			// FoodItemButton4, 13 in all, so Display uses 4 columns.
			texts = new List<string> { "ItemTitle", "ItemDescription", "InventoryValueText" };
			foreach (string stat in STATS)
			{
				texts.Add(stat + "ValueText");
			}
			// Locator runs after Display has added the display component, and places ItemLocator
			// 0.3 forward of the display's centre.
			Locator(Display<DebugPanelFoodDisplay>(panel, 1, buttons, texts), "ItemLocator");

			// Toys
			buttons = Items("ItemButton", "PrevPageButton", "NextPageButton", "AwardButton", "InventoryAddButton", "InventoryRemoveButton");
			texts = new List<string> { "ItemTitle", "ItemDescription", "PlayValueText", "ThrowValueText" };
			// The toys display has six named buttons plus five item buttons, 11 in all, which
			// gives 4 columns.
			Locator(Display<DebugPanelToysDisplay>(panel, 2, buttons, texts), "ItemLocator");

			// Pet looks
			buttons = new List<string> { "ApplyButton" };
			// Each part adds two paging buttons and five item buttons. With ApplyButton that is 22
			// buttons and 5 columns.
			foreach (string part in new[] { "Skin", "Pattern", "PatternColor" })
			{
				buttons.AddRange(Items(part + "Button", part + "PrevPageButton", part + "NextPageButton"));
			}
			Locator(Display<DebugPanelPetDisplay>(panel, 3, buttons, new List<string>()), "PetLocator");

			// General: the time-scale buttons under TimeScale, the offline-time buttons beside them
			buttons = new List<string> { "OfflineTimeOneHourButton", "OfflineTimeFourHoursButton", "OfflineTimeTwelveHoursButton", "OfflineTimeOneDayButton",
				"OfflineTimeTwoDaysButton", "OfflineTimeOneWeekButton", "OfflineTimeFourWeeksButton" };
			// The seven offline-time buttons take ceil(sqrt(7)) = 3 columns.
			GameObject general = Display<DebugPanelGeneralDisplay>(panel, 4, buttons, new List<string> { "FPSText" });
			GameObject timeScale = Child("TimeScale", general, new Vector3(0, -0.25f, 0));
			// Seven buttons centred on TimeScale: x runs from -0.24 to -0.24 + 6 × 0.08 = 0.24.
			for (int i = 0; i < 7; i++)
			{
				Button("TimeScale" + i + "Button", timeScale, new Vector3(-0.24f + i * SPACING, 0, 0));
			}
			GameObject toggle = Child("PetDebugToggle", general, new Vector3(0, 0.25f, 0));
			toggle.AddComponent<Toggle>();
			toggle.AddComponent<GazeToggle>();
			// These two are bare children at the display's origin, with no components.
			Child("BattleOffline", general, default(Vector3));
			Child("BattleOnline", general, default(Vector3));

			GameObject battle = Display<DebugPanelBattleDisplay>(panel, 5, new List<string>(), new List<string>());
			Child("OfflineContainer", battle, default(Vector3));
			Child("OnlineContainer", battle, default(Vector3));

			Display<DebugPanelInfoDisplay>(panel, 6, new List<string>(), new List<string> { "InfoText" });
			Display<DebugPanelAttachmentsDisplay>(panel, 7, new List<string>(), new List<string>());

			panel.AddComponent<DebugPanelController>();
			return panel;
		}

		/// <summary>
		/// Returns the named buttons in the order given, followed by item0 to item4. For example,
		/// Items("ItemButton", "A") gives A, ItemButton0, …, ItemButton4.
		/// </summary>
		private static List<string> Items(string item, params string[] others)
		{
			List<string> names = new List<string>(others);
			for (int i = 0; i < 5; i++)
			{
				names.Add(item + i);
			}
			return names;
		}

		// A display on the ring of radius 1 m, facing the player, its buttons on a grid and its texts behind them.
		private static GameObject Display<T>(GameObject panel, int index, List<string> buttons, List<string> texts) where T : Component
		{
			// Index 0 gives -157.5° and index 7 gives 157.5°, 45° apart. Straight ahead (0°) falls
			// between index 3 at -22.5° and index 4 at 22.5°.
			float yaw = -157.5f + 45.0f * index;
			// Rotating the unit forward vector by the yaw puts the display on the ring. The same
			// rotation, applied as its local rotation, turns its local +Z outward from the centre.
			GameObject display = Child(typeof(T).Name, panel, Quaternion.Euler(0, yaw, 0) * new Vector3(0, 0, 1));
			display.transform.localRotation = Quaternion.Euler(0, yaw, 0);
			// With no buttons, columns is 0 and the loop below never runs, so the modulo never
			// divides by zero.
			int columns = (int)Math.Ceiling(Math.Sqrt(buttons.Count));
			for (int i = 0; i < buttons.Count; i++)
			{
				// Columns are centred on x = 0 and rows go down from the top. With 42 buttons and
				// 7 columns, button 0 sits at (-0.24, 0.24) and button 41 at column 6, row 5, so
				// (0.24, -0.16).
				Button(buttons[i], display, new Vector3((i % columns - (columns - 1) / 2.0f) * SPACING, ((columns - 1) / 2.0f - i / columns) * SPACING, 0));
			}
			foreach (string text in texts)
			{
				// All texts share one point, so they overlap one another.
				Child(text, display, new Vector3(0, 0, 0.05f)).AddComponent<Text>();
			}
			// The script is added only after every button and text it names has been created under
			// the display.
			display.AddComponent<T>();
			return display;
		}

		private static void Button(string name, GameObject parent, Vector3 position)
		{
			GameObject button = Child(name, parent, position);
			button.AddComponent<Button>();
			button.AddComponent<GazeButton>();
			// The collider is a thin 6 cm square, smaller than SPACING, so adjacent buttons'
			// colliders never overlap.
			button.AddComponent<BoxCollider>().size = new Vector3(0.06f, 0.06f, 0.01f);
			Child("Text", button, default(Vector3)).AddComponent<Text>();
		}

		private static void Locator(GameObject display, string name)
		{
			// The locator sits 0.3 along the display's local Z, which points outward from the
			// ring.
			Child(name, display, new Vector3(0, 0, 0.3f));
		}

		private static GameObject Child(string name, GameObject parent, Vector3 position)
		{
			GameObject go = new GameObject(name);
			// Passing false keeps the local transform, so the localPosition set next is relative
			// to the parent.
			go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = position;
			return go;
		}
	}
}
