/*
 * Exercises the hub's debug panel through scripted gaze and press commands. OPEN waits for the hub
 * and presses twice 0.1 s apart, Presses then adds a gaze on each named button, and Then appends
 * further commands. Each game test starts a hub run and checks the status sections, the scene
 * loads in the log and the saved profile JSON. AnalyticsTests instead wires an AnalyticsManager
 * with its two logger children inside the process and captures console output.
 */
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The debug panel, opened with a double press in the hub and used as a tester does.
	public static class DebugPanelRun
	{
		public static readonly string[] OPEN = { "wait 8", "look", "press", "wait 0.1", "press", "wait 1" };

		// Opens the panel, then selects each button in turn.
		public static string[] Presses(params string[] buttons)
		{
			List<string> commands = new List<string>(OPEN);
			foreach (string button in buttons)
			{
				// Each button is looked at for 1.5 s to select it, then the gaze is cleared and
				// 0.3 s pass before the next one.
				commands.AddRange(new[] { "look " + button, "wait 1.5", "look", "wait 0.3" });
			}
			return commands.ToArray();
		}

		public static string[] Then(string[] commands, params string[] more)
		{
			List<string> all = new List<string>(commands);
			all.AddRange(more);
			return all.ToArray();
		}
	}

	public class DebugPanelOpenTests
	{
		[Fact]
		public void DoublePressOpensAndClosesThePanelWhichALongPressCarries()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				// Five statuses follow: open, held for 1.5 s, released, after a quick double
				// press, and after two presses 0.7 s apart.
				string output = run.Play(DebugPanelRun.Then(DebugPanelRun.OPEN, "status", "hold", "wait 1.5", "status", "release", "wait 0.2", "status",
					"press", "wait 0.1", "press", "wait 1", "status", "press", "wait 0.7", "press", "wait 1", "status"));

				string open = HubProfiles.After(output, "status");
				Assert.Contains("debug panel: SHOWING", open);
				Assert.Contains("debug info: Binary version: 1.0.15; Unity version: stand-in; Quarafen version: 1.3.0; Device: ", open);
				Assert.Contains("debug panel: SHOWING, carried", HubProfiles.After(output, "status", 2));
				Assert.Contains("debug panel: SHOWING, time scale", HubProfiles.After(output, "status", 3));
				Assert.Contains("debug panel: HIDDEN", HubProfiles.After(output, "status", 4));
				// Presses further apart than the double-press window do nothing.
				Assert.Contains("debug panel: HIDDEN", HubProfiles.After(output, "status", 5));
			}
		}
	}

	public class DebugStatsTests
	{
		[Fact]
		public void StatsButtonsSetTheStatAndTheStageAndEvolveTheNextLevel()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				// The empty button sets energy to 0.00, and the minus-ten button lowers hunger by
				// 0.10.
				string output = run.Play(DebugPanelRun.Then(DebugPanelRun.Presses("EnergyEmptyButton", "HungerMinusTenButton"), "status"));
				Assert.Contains("energy 0.00, happiness 0.50, health 0.90, hunger 0.80", HubProfiles.After(output, "status"));

				output = run.Play(DebugPanelRun.Then(DebugPanelRun.Presses("EvolutionStage1Button"), "wait 6", "status"));
				// A stage change reloads the hub in reset mode, with no other line between the
				// two.
				Assert.Matches("Loading scene 'Hub'\nRoom 'Hub' loaded \\(reset\\)", output);
				Assert.Contains("pet: level 1, xp 0", HubProfiles.After(output, "status"));

				output = run.Play(DebugPanelRun.Then(DebugPanelRun.Presses("EvolveButton"), "wait 20", "status"));
				// Evolving passes through the Evolution room before the hub is reloaded.
				Assert.Matches("Room 'Evolution' loaded(.|\n)*Room 'Hub' loaded \\(reset\\)", output);
				Assert.Contains("pet: level 2, xp 0", HubProfiles.After(output, "status"));
			}
		}
	}

	public class DebugFoodTests
	{
		[Fact]
		public void FoodStockIsChangedAndSavedAndAFoodIsAwardedThroughThePrizeMachine()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				// Button 1 selects fish; plus ten, then minus one, saves 9. The award button then
				// puts a fish in the prize machine.
				string output = run.Play(DebugPanelRun.Then(DebugPanelRun.Presses("DebugPanelFoodDisplay/FoodItemButton1", "DebugPanelFoodDisplay/InventoryPlusTenButton",
					"DebugPanelFoodDisplay/InventoryMinusOneButton", "DebugPanelFoodDisplay/AwardButton"), "wait 3", "status"));

				Assert.Contains("PrizeMachine: animation Open", output);
				Assert.Contains("prize machine: READY, Prize (food item, fish)", HubProfiles.After(output, "status"));
				Assert.Equal(9, JSONNode.Parse(File.ReadAllText(run.profilePath))["foodItems"]["fish"].AsInt);
			}
		}
	}

	public class DebugToysTests
	{
		[Fact]
		public void AddedToyAppearsInTheHubAndIsSaved()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				string output = run.Play(DebugPanelRun.Then(DebugPanelRun.Presses("DebugPanelToysDisplay/ItemButton1", "DebugPanelToysDisplay/InventoryAddButton"),
					"look Bone", "wait 1.1", "status"));

				Assert.Contains("holding Bone", HubProfiles.After(output, "status"));
				Assert.Equal("seen", JSONNode.Parse(File.ReadAllText(run.profilePath))["toys"]["bone"]["status"].Value);
			}
		}
	}

	public class DebugPetLooksTests
	{
		[Fact]
		public void AppliedLooksAreSavedAndThePetComesBackWithThem()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				string output = run.Play(DebugPanelRun.Then(DebugPanelRun.Presses("SkinButton1", "PatternButton1", "PatternColorButton1", "ApplyButton"), "wait 6", "status"));

				Assert.Matches("Loading scene 'Hub'\nRoom 'Hub' loaded \\(reset\\)", output);
				Assert.Contains("looks moss/stripes/blue", HubProfiles.After(output, "status"));
			}
		}
	}

	public class DebugGeneralTests
	{
		[Fact]
		public void TimeScaleButtonsSetTheGamesSpeedAndOfflineTimeCatchesUpADay()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.5f, 0.5f, 0.5f, 0.9f, 0.5f)))
			{
				// The 4 button sets a time scale of 10 and the 2 button sets 1. The one-day
				// offline button then ages the pet's stats, checked at the third status.
				string output = run.Play(DebugPanelRun.Then(DebugPanelRun.Presses("DebugPanelGeneralDisplay/TimeScale/TimeScale4Button"), "status",
					"look DebugPanelGeneralDisplay/TimeScale/TimeScale2Button", "wait 1.5", "look", "status",
					"look OfflineTimeOneDayButton", "wait 1.5", "look", "wait 6", "status"));

				Assert.Contains("time scale 10", HubProfiles.After(output, "status"));
				Assert.Contains("time scale 1", HubProfiles.After(output, "status", 2));
				Assert.Contains("energy 1.00, happiness 0.60, health 0.80, hunger 0.25, weight 0.30", HubProfiles.After(output, "status", 3));
			}
		}
	}

	// The panel rests on a double-press window and on pages that stay within the list.
	public class DebugPanelRuleTests
	{
		[Fact]
		public void PagesStopAtTheEndsOfTheList()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				// Six foods, five a page: page 2 holds only the last one and a further Next stays there; Prev past the first page stays on it.
				string output = run.Play(DebugPanelRun.Then(DebugPanelRun.Presses("DebugPanelFoodDisplay/NextPageButton", "DebugPanelFoodDisplay/NextPageButton",
					"DebugPanelFoodDisplay/FoodItemButton0", "DebugPanelFoodDisplay/InventoryPlusOneButton",
					"DebugPanelFoodDisplay/PrevPageButton", "DebugPanelFoodDisplay/PrevPageButton", "DebugPanelFoodDisplay/FoodItemButton1",
					"DebugPanelFoodDisplay/InventoryPlusTenButton")));

				// energy-bar is the only food on the last page; fish is button 1 on the first
				// page.
				JSONNode stock = JSONNode.Parse(File.ReadAllText(run.profilePath))["foodItems"];
				Assert.Equal(1, stock["energy-bar"].AsInt);
				Assert.Equal(10, stock["fish"].AsInt);
			}
		}
	}

	[Collection("Game statics")]
	public class AnalyticsTests
	{
		[Fact]
		public void ReportedEventReachesTheUnityLogger()
		{
			// Both logger children are placed under the manager's object before the manager is
			// added, and Awake and Init are called directly, as no scene runs them.
			GameObject game = new GameObject("AnalyticsManager");
			new GameObject("ConsoleAnalyticsLogger").transform.SetParent(game.transform);
			game.transform.Find("ConsoleAnalyticsLogger").gameObject.AddComponent<ConsoleAnalyticsLogger>();
			GameObject unity = new GameObject("UnityAnalyticsLogger");
			unity.transform.SetParent(game.transform);
			unity.AddComponent<UnityAnalyticsLogger>();
			AnalyticsManager manager = game.AddComponent<AnalyticsManager>();
			manager.Awake();
			manager.Init();

			StringWriter log = new StringWriter();
			TextWriter console = System.Console.Out;
			System.Console.SetOut(log);
			try
			{
				// The console is captured only around this call, so the logger's line must be
				// written during it.
				AnalyticsManager.instance.ReportEvent("pet-fed", "food", "fish");
			}
			finally
			{
				System.Console.SetOut(console);
			}
			Assert.Contains("Analytics: pet-fed food=fish", log.ToString());
		}
	}
}
