/*
 * Plays the hub's machines through GameRun and checks each screen by cutting the echoed output at
 * one command with HubProfiles.After, then reads the profile saved on quit. The last two classes
 * drive components in-process instead. They load the Config and Profile singletons and call
 * non-public methods such as CheckStatus, Start, OnGazeEnter and OnInit by reflection. They share
 * the "Game statics" collection, so xUnit never runs them alongside each other over that shared
 * state.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The hub's machines and their screens, and the idle reminder, played from the host.
	public class FoodScreenTests
	{
		/// <summary>
		/// Pet arguments are energy, happiness, health, hunger, weight, and extra puts one fish in
		/// stock. Each Next moves the choice, and the star in the counters marks it: Kibble, then
		/// Fish, then Steak. Select on Steak, Prev back to Fish, then Select serves the fish.
		/// </summary>
		[Fact]
		public void FoodScreenShowsInstructionsThenTheFoodsTheirStockAndTheChoice()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f, extra: ",\"foodItems\":{\"fish\":\"1\"}")))
			{
				// A button press shows up in the output during the "wait 1.5" after its look, so
				// the occurrence numbers count presses: the 5th is Select on Steak and the 7th is
				// Select on Fish.
				string output = run.Play("wait 6", "look FoodTeleporter", "wait 1.5", "look", "wait 1", "status",
					"look NextButton", "wait 1.5", "look", "wait 0.5", "status",
					"look NextButton", "wait 1.5", "look", "wait 0.5", "status",
					"look NextButton", "wait 1.5", "look", "wait 0.5", "look SelectButton", "wait 1.5", "look",
					"look PrevButton", "wait 1.5", "look", "wait 0.5", "look SelectButton", "wait 1.5", "look", "wait 0.5", "status");

				Assert.Contains("food screen: instructions", HubProfiles.After(output, "status"));
				Assert.Contains("food screen: Kibble, counters 99* 1 0 0 0 0", HubProfiles.After(output, "status", 2));
				Assert.Contains("food screen: Fish, counters 99 1* 0 0 0 0", HubProfiles.After(output, "status", 3));
				// Steak: none in stock, so Select does nothing.
				Assert.DoesNotContain("FoodBowl: filled", HubProfiles.After(output, "wait 1.5", 5));
				Assert.Contains("FoodBowl: filled with 'fish'", HubProfiles.After(output, "wait 1.5", 7));
				// The fourth status comes after serving: the single fish is gone from both the
				// machine and the screen's counters, and Select is disabled.
				string served = HubProfiles.After(output, "status", 4);
				Assert.Contains("food machine: fish, stock 0, select disabled", served);
				Assert.Contains("food screen: Fish, counters 99 0* 0 0 0 0", served);
			}
		}
	}

	public class StatsScreenTests
	{
		[Fact]
		public void StatsTubesFollowThePetAndTheInstructionsGoAwayOnceSeen()
		{
			// Maps to energy 0.3, happiness 0.5, health 0.7, hunger 0.8, weight 0.6. The tubes
			// print 0.30 0.50 0.80 0.70 0.60, so their order is energy, happiness, hunger, health,
			// weight.
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.3f, 0.5f, 0.7f, 0.8f, 0.6f)))
			{
				string output = run.Play("wait 6", "look StatsTeleporter", "wait 1.5", "look", "wait 1", "status",
					"look HubTeleporter", "wait 1.5", "look", "wait 1", "status");
				Assert.Contains("stats tubes: 0.30 0.50 0.80 0.70 0.60, screen lit", HubProfiles.After(output, "status"));
				Assert.Contains("screen dark", HubProfiles.After(output, "status", 2));
				// Having seen the instructions opens the stats-machine gate, which is written to
				// the profile when the run quits.
				Assert.True(JSONNode.Parse(File.ReadAllText(run.profilePath))["progressGates"]["stats-machine"].AsBool);

				// A second Play in the same folder starts from the profile the first one saved.
				// With the gate now open, arriving again leaves the screen dark.
				string next = run.Play("wait 6", "look StatsTeleporter", "wait 1.5", "look", "wait 1", "status");
				Assert.Contains("avatar at (-4.0, 0.0, -1.0)", next);
				Assert.Contains("screen dark", HubProfiles.After(next, "status"));
			}
		}
	}

	public class TipsScreenTests
	{
		[Fact]
		public void EachPressOfTheTipsButtonShowsAnotherTip()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				string output = run.Play("wait 6", "look GameTipsTeleporter", "wait 1.5", "look", "wait 1", "status",
					"look TipButton", "wait 1.5", "look", "wait 0.5", "status",
					"look TipButton", "wait 1.5", "look", "wait 0.5", "status");

				// Only the screen of this machine's teleporter lights.
				string arrived = HubProfiles.After(output, "status");
				Assert.Contains("tips screen: instructions", arrived);
				Assert.DoesNotContain("food screen", arrived);
				Assert.Contains("screen dark", arrived);

				// The regex takes the whole tip line. Match.Value is empty when nothing matches,
				// hence the checks against "" before the two tips are compared.
				Regex tip = new Regex("tips screen: (Feed your pet|Throw a toy|A tired pet|Look at your pet)[^\n]*");
				string first = tip.Match(HubProfiles.After(output, "status", 2)).Value;
				string second = tip.Match(HubProfiles.After(output, "status", 3)).Value;
				Assert.NotEqual("", first);
				Assert.NotEqual("", second);
				Assert.NotEqual(first, second);
				Assert.True(JSONNode.Parse(File.ReadAllText(run.profilePath))["progressGates"]["game-tips-machine"].AsBool);
			}
		}
	}

	public class IdleReminderTests
	{
		private static string BattleLater()
		{
			// Puts the battle five hours ahead, so it is not ready and cannot take the reminder's
			// first place. Braces are doubled because string.Format would read them as
			// placeholders, and "o" writes a round-trip timestamp.
			return string.Format(CultureInfo.InvariantCulture, ",\"battle\":{{\"date\":\"{0:o}\"}}", DateTime.UtcNow.AddHours(5));
		}

		[Fact]
		public void TiredReminderComesOnlyAfterThePlayerStandsIdle()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.1f, 0.5f, 0.9f, 0.9f, 0.5f, extra: BattleLater())))
			{
				// Presses are spaced by waits of 1.5 and 12 seconds. The first status comes 8
				// seconds after the last press and must show no reminder; the second comes 12.5
				// seconds later and must show the tired one.
				string output = run.Play("wait 6", "look GameTipsTeleporter", "wait 1.5",
					"look TipButton", "wait 1.5", "look", "wait 12", "look TipButton", "wait 1.5", "look", "wait 12",
					"look TipButton", "wait 1.5", "look", "wait 8", "status", "wait 12.5", "status");

				Assert.DoesNotContain("idle message", HubProfiles.After(output, "status"));
				Assert.Contains("idle message: Your pet looks tired. Send it to its bed.", HubProfiles.After(output, "status", 2));
			}
		}

		[Fact]
		public void HungryReminderFollowedByFillingTheBowlGivesFeedback()
		{
			// Hunger is 0.2 and the food-selection-machine gate is already open, so the first
			// Select serves food instead of only opening the gate as in HubFeedingTests.
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.2f, 0.5f,
				extra: BattleLater(), gates: "food-selection-machine")))
			{
				string output = run.Play("wait 6", "look FoodTeleporter", "wait 1.5", "look", "wait 21", "status",
					"look SelectButton", "wait 1.5", "look", "wait 0.5", "status");

				Assert.Contains("idle message: Your pet looks hungry.", HubProfiles.After(output, "status"));
				// Any one of three feedback lines counts once the bowl is filled after the hungry
				// reminder.
				Assert.Matches("idle message: (Well done!|Your pet thanks you!|That's better!)", HubProfiles.After(output, "status", 2));
			}
		}
	}

	// The idle reminder's choice: a ready battle first, then the lowest of the pet's needs under its threshold.
	[Collection("Game statics")]
	public class IdleReminderChoiceTests
	{
		/// <summary>
		/// InlineData order here is battleInHours, energy, happiness, hunger, health, not the order
		/// of HubProfiles.Pet. -1 puts the battle an hour in the past, which wins over a tired, sad
		/// pet. With energy and happiness both 0.1 TIRED wins, and with energy 0.2 the lower
		/// happiness gives SAD. Health 0.1 gives UNHEALTHY with hunger 0.5 but NONE with hunger
		/// 0.95.
		/// </summary>
		[Theory]
		[InlineData(-1, 0.1f, 0.1f, 0.9f, 0.9f, "BATTLE_READY")]
		[InlineData(5, 0.1f, 0.1f, 0.9f, 0.9f, "TIRED")]
		[InlineData(5, 0.2f, 0.1f, 0.9f, 0.9f, "SAD")]
		[InlineData(5, 0.9f, 0.9f, 0.2f, 0.9f, "HUNGRY")]
		[InlineData(5, 0.9f, 0.9f, 0.5f, 0.1f, "UNHEALTHY")]
		[InlineData(5, 0.9f, 0.9f, 0.95f, 0.1f, "NONE")]
		[InlineData(5, 0.9f, 0.9f, 0.9f, 0.9f, "NONE")]
		public void ReminderPicksTheFirstStatusThatApplies(int battleInHours, float energy, float happiness, float hunger, float health, string status)
		{
			Config.instance.Load("XML/Config.xml");
			Profile profile = Profile.instance;
			profile.battle.date = DateTime.UtcNow.AddHours(battleInHours);
			profile.pet.energy = energy;
			profile.pet.happiness = happiness;
			profile.pet.hunger = hunger;
			profile.pet.health = health;
			profile.pet.weight = 0.5f;

			IdleMessage reminder = new GameObject("IdleMessage").AddComponent<IdleMessage>();
			// CheckStatus is non-public, so it is invoked by reflection, and its result is
			// compared by name through ToString.
			object chosen = typeof(IdleMessage).GetMethod("CheckStatus", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(reminder, null);
			Assert.Equal(status, chosen.ToString());
		}
	}

	// The machines' buttons, and the food machine in a scene without a bowl, set up as the room does.
	[Collection("Game statics")]
	public class MachineButtonTests
	{
		/// <summary>
		/// Builds a button under the machine with the given normal material and emissive animation
		/// on, then calls its non-public Start by reflection.
		/// </summary>
		private static PhysicalButton Button(string name, Transform parent, Material normal)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			go.AddComponent<MeshRenderer>();
			PhysicalButton button = go.AddComponent<PhysicalButton>();
			Engine.SetField(button, "m_normalMaterial", normal);
			Engine.SetField(button, "m_animateEmissive", true);
			typeof(PhysicalButton).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, null);
			return button;
		}

		[Fact]
		public void AHighlightedButtonLightsOnlyItselfAndFoodCanNotBeSelectedWithoutABowl()
		{
			// All three buttons share one material, so finding Select not red shows that
			// highlighting Next does not reach the others through that material.
			Material shared = new Material();
			GameObject machine = new GameObject("FoodSelectionMachine");
			PhysicalButton select = Button("SelectButton", machine.transform, shared);
			PhysicalButton next = Button("NextButton", machine.transform, shared);
			Button("PrevButton", machine.transform, shared);
			typeof(PhysicalButton).GetMethod("OnGazeEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(next, null);
			Assert.Equal(Color.red, next.GetComponent<Renderer>().material.GetColor("_EmissionColor"));
			Assert.NotEqual(Color.red, select.GetComponent<Renderer>().material.GetColor("_EmissionColor"));

			// A new GUID folder as persistentDataPath gives Profile.Load a place with no earlier
			// profile; the food machine's gate is then opened by hand.
			Config.instance.Load("XML/Config.xml");
			Engine.persistentDataPath = Path.Combine(Path.GetTempPath(), "garbevel-" + Guid.NewGuid().ToString("N"));
			Profile.instance.Load();
			Profile.instance.progressGates.SetOpen(FoodSelectionMachine.PROGRESS_GATE_ID, true);
			new GameObject("FoodItemManager").AddComponent<FoodItemManager>().Init();
			// The scene has no bowl, so after OnInit and one Update the Select button is disabled.
			FoodSelectionMachine food = machine.AddComponent<FoodSelectionMachine>();
			typeof(FoodSelectionMachine).GetMethod("OnInit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(food, null);
			food.Update();
			Assert.False(select.isEnabled);
			UnityEngine.Object.DestroyImmediate(machine);
		}
	}
}
