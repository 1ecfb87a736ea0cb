using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using SimpleJSON;
using Xunit;

namespace Tests
{
	// The hub as a player lives in it: each test starts the game with the intro done and plays one job.
	public static class HubProfiles
	{
		// A pet past the intro, its profile saved hoursAgo; gates names more progress gates open.
		public static string Pet(float energy, float happiness, float health, float hunger, float weight, double hoursAgo = 0, string extra = "", params string[] gates)
		{
			return string.Format(CultureInfo.InvariantCulture,
				"{{\"version\":\"1\",\"progressGates\":{{\"intro\":\"true\"{7}}},\"meta\":{{\"sessions\":\"1\",\"modifiedTimestamp\":\"{0:o}\"}},"
				+ "\"pet\":{{\"evolutionLevel\":\"0\",\"xp\":\"0\",\"skin\":\"sand\",\"pattern\":\"spots\",\"patternColor\":\"red\","
				+ "\"energy\":\"{1}\",\"happiness\":\"{2}\",\"health\":\"{3}\",\"hunger\":\"{4}\",\"weight\":\"{5}\"}}{6}}}",
				DateTime.UtcNow.AddHours(-hoursAgo), energy, happiness, health, hunger, weight, extra,
				string.Concat(Array.ConvertAll(gates, gate => ",\"" + gate + "\":\"true\"")));
		}

		public static GameRun Start(string profile)
		{
			GameRun run = new GameRun();
			File.WriteAllText(run.profilePath, profile);
			return run;
		}

		// What the game printed after the given command, up to the next one.
		public static string After(string output, string command, int occurrence = 1)
		{
			int at = -1;
			for (int i = 0; i < occurrence; i++)
			{
				at = output.IndexOf("> " + command + "\n", at + 1, StringComparison.Ordinal);
				Assert.True(at >= 0, "the command '" + command + "' ran");
			}
			int end = output.IndexOf("\n> ", at + 1, StringComparison.Ordinal);
			return output.Substring(at, (end < 0 ? output.Length : end + 1) - at);
		}
	}

	public class HubArrivalTests
	{
		[Fact]
		public void ArrivingAfterTenHoursAwayCatchesUpWakesAndRoamsAndQuitSaves()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.5f, 0.5f, 0.5f, 0.9f, 0.5f, hoursAgo: 10)))
			{
				string output = run.Play("wait 6", "status", "wait 4", "status");

				Assert.Matches("Room 'Hub' loaded \\(reset\\)\nHubPet: state sleeping\nHubPet: animation Sleep", output);
				string first = HubProfiles.After(output, "status");
				Assert.Contains("room: Hub", first);
				Assert.Contains("energy 1.00, happiness 0.60, health 0.70, hunger 0.50, weight 0.40", first);
				Assert.Contains("pet state: sleeping (INTRO) at (-3.0, 0.0, 5.0)", first);
				Assert.Contains("avatar at (0.0, 0.0, 0.0)", first);
				Assert.Matches("animation WakeUp\nHubPet: state roaming\nHubPet: heads for", HubProfiles.After(output, "wait 4"));
				Assert.Contains("pet state: roaming", HubProfiles.After(output, "status", 2));

				JSONNode profile = JSONNode.Parse(File.ReadAllText(run.profilePath));
				Assert.Equal("", profile["hub"]["teleporterID"].Value);
				Assert.Equal(0, profile["toys"]["ball"]["rackSlot"].AsInt);
				Assert.Equal(0.6f, profile["pet"]["happiness"].AsFloat, 2);
				Assert.True((DateTime.UtcNow - DateTime.Parse(profile["meta"]["modifiedTimestamp"].Value, CultureInfo.InvariantCulture).ToUniversalTime()).TotalMinutes < 1, "quitting marks the profile modified now");
			}
		}

		[Fact]
		public void OfflineCatchUpStopsAtItsCapsAndFloorsAndLeavesStatsBeyondThem()
		{
			// A thousand hours away: health rises only to its cap, weight falls only to its floor; happiness
			// above its cap and hunger below its floor are left as they were.
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.2f, 0.9f, 0.5f, 0.1f, 0.9f, hoursAgo: 1000)))
			{
				string output = run.Play("wait 5", "status");
				Assert.Contains("energy 1.00, happiness 0.90, health 0.80, hunger 0.10, weight 0.30", output);
			}
		}
	}

	public class HubPetCallTests
	{
		[Fact]
		public void CalledPetComesAndFollowsAndPettingRaisesHappiness()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				string output = run.Play("wait 8", "look HubPet", "wait 1.2", "look", "wait 6", "status",
					"look HubPet", "wait 4", "status", "look", "wait 3", "status");

				Assert.Matches("state moving(.|\n)*state following(.|\n)*animation Sitting", HubProfiles.After(output, "wait 1.2") + HubProfiles.After(output, "wait 6"));
				Assert.Contains("pet state: following", HubProfiles.After(output, "status"));

				string petting = HubProfiles.After(output, "wait 4");
				Assert.Matches("state petting\nHubPet: animation Petted2?\n", petting);
				string stats = HubProfiles.After(output, "status", 2);
				Assert.Matches("happiness 0\\.6[5-9]", stats);

				Assert.Matches("animation Happy[24](.|\n)*state following", HubProfiles.After(output, "wait 3"));
			}
		}
	}

	public class HubToyTests
	{
		[Fact]
		public void GrabbedToyIsThrownFetchedPlayedWithAndPutBackOnTheRack()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				string output = run.Play("wait 8", "look Ball", "wait 1.1", "look", "wait 4", "status",
					"press", "wait 14", "status", "wait 25", "look ToyRackTarget", "wait 1.5", "look");

				string holding = HubProfiles.After(output, "status");
				Assert.Contains("holding Ball", holding);
				Assert.Contains("pet state: following", holding);

				string fetch = HubProfiles.After(output, "press") + HubProfiles.After(output, "wait 14");
				Assert.Matches("state moving(.|\n)*state fetching\nHubPet: animation Grabbing(.|\n)*animation Dropping\nHubPet: animation Happy3?\n(.|\n)*state following", fetch);
				string after = HubProfiles.After(output, "status", 2);
				Assert.Contains("energy 0.88, happiness 0.60, health 0.90, hunger 0.90, weight 0.49", after);
				Assert.DoesNotContain("holding", after);

				// Bored of following, the roaming pet finds the loose ball and plays with it on its own.
				Assert.Matches("state roaming(.|\n)*state playing\nHubPet: animation Grabbing", HubProfiles.After(output, "wait 25"));

				JSONNode ball = JSONNode.Parse(File.ReadAllText(run.profilePath))["toys"]["ball"];
				Assert.Equal(0, ball["rackSlot"].AsInt);
				Assert.Equal(0.5f, ball["position"]["y"].AsFloat, 2);
				Assert.Equal("seen", ball["status"].Value);
			}
		}
	}

	public class HubBedTests
	{
		[Fact]
		public void PetSentToBedSleepsThereRegainingEnergyAndWakesWhenSelected()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				string output = run.Play("wait 8", "look Bed", "wait 1.2", "look", "wait 8", "status", "look HubPet", "wait 1.2", "look");

				Assert.Matches("state moving(.|\n)*state sleeping\nHubPet: animation Enter_Bed\nHubPet: animation Sleep", HubProfiles.After(output, "wait 1.2") + HubProfiles.After(output, "wait 8", 2));
				Assert.Contains("pet state: sleeping (SLEEPING) at (-3.0, 0.0, 5.0)", HubProfiles.After(output, "status"));
				Assert.Contains("animation WakeUp", HubProfiles.After(output, "wait 1.2", 2));

				Assert.True(JSONNode.Parse(File.ReadAllText(run.profilePath))["pet"]["energy"].AsFloat > 0.9f, "energy rises while it sleeps");
			}
		}
	}

	public class HubTeleportTests
	{
		[Fact]
		public void TeleportMovesTheAvatarAndTheFollowingPetAndIsRemembered()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				string output = run.Play("wait 8", "look HubPet", "wait 1.2", "look", "wait 5",
					"look FoodTeleporter", "wait 1.5", "look", "wait 5", "status", "look FoodTeleporter", "wait 1.5", "status");

				Assert.Matches("Fader: fading out over 0.15s\nFader: fading in over 0.35s", HubProfiles.After(output, "wait 1.5"));
				string there = HubProfiles.After(output, "status");
				Assert.Contains("avatar at (3.0, 0.0, 2.0)", there);
				Match pet = Regex.Match(there, "pet state: following at \\((-?[0-9.]+), 0.0, (-?[0-9.]+)\\)");
				Assert.True(pet.Success, there);
				Assert.True(Math.Abs(float.Parse(pet.Groups[1].Value, CultureInfo.InvariantCulture) - 3.0f) < 2.0f, "the pet came along");

				// The teleporter the player stands on is hidden: looking at it again does nothing.
				Assert.DoesNotContain("Fader", HubProfiles.After(output, "wait 1.5", 2));
				Assert.DoesNotContain("looking at: FoodTeleporter", HubProfiles.After(output, "status", 2));

				Assert.Equal("FoodTeleporter", JSONNode.Parse(File.ReadAllText(run.profilePath))["hub"]["teleporterID"].Value);
			}
		}
	}

	public class HubNeedsTests
	{
		[Theory]
		[InlineData("hunger", "hungry (WAITING) at (2.5, 0.0, 4.5)", "HubPetFeedbackUI: HUNGER", "HubPetFeedbackUI: HUNGER")]
		[InlineData("energy", "tired (WAITING) at (-3.0, 0.0, 5.0)", "HubPet: state sleeping", null)]
		[InlineData("happiness", "sad (WAITING)", "HubPetFeedbackUI: HAPPINESS", "HubPet: state petting")]
		[InlineData("health", "unhealthy (WAITING) at (2.5, 0.0, 4.5)", "HubPetFeedbackUI: HEALTH", "HubPetFeedbackUI: HEALTH")]
		public void PetInNeedGoesForItsFixAndRefusesOtherRequests(string stat, string state, string onBed, string onPet)
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(stat == "energy" ? 0.1f : 0.9f, stat == "happiness" ? 0.1f : 0.5f,
				stat == "health" ? 0.1f : 0.9f, stat == "hunger" ? 0.1f : 0.9f, 0.5f)))
			{
				string output = run.Play("wait 14", "status", "look Bed", "wait 1.2", "look", "look HubPet", "wait 1.2", "status");

				Assert.Contains("pet state: " + state, HubProfiles.After(output, "status"));
				Assert.Contains(onBed, HubProfiles.After(output, "wait 1.2"));
				if (onPet != null)
				{
					Assert.Contains(onPet, HubProfiles.After(output, "wait 1.2", 2));
				}
			}
		}
	}

	public class HubFeedingTests
	{
		[Fact]
		public void ChosenFoodIsServedEatenAndTakenFromTheStock()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.1f, 0.5f, extra: ",\"foodItems\":{\"fish\":\"1\"}")))
			{
				string output = run.Play("wait 8", "look FoodTeleporter", "wait 1.5",
					"look NextButton", "wait 1.5", "look", "wait 1", "status",
					"look NextButton", "wait 1.5", "look", "wait 1", "status",
					"look SelectButton", "wait 1.5", "look", "wait 10", "status",
					"look SelectButton", "wait 1.5", "look", "status");

				// The first press only opens the machine's gate.
				Assert.Contains("food machine: kibble, stock 0", HubProfiles.After(output, "status"));
				Assert.Contains("food machine: fish, stock 1", HubProfiles.After(output, "status", 2));

				string meal = HubProfiles.After(output, "wait 1.5", 4) + HubProfiles.After(output, "wait 10");
				Assert.Matches("FoodBowl: filled with 'fish'\nHubPet: state eating\nHubPet: animation Eat(.|\n)*animation Happy2?\nFoodItem: 'fish' eaten(.|\n)*state following", meal);
				string fed = HubProfiles.After(output, "status", 3);
				Assert.Contains("hunger 0.35", fed);
				Assert.Contains("bowl: empty", fed);
				Assert.Contains("food machine: fish, stock 0", fed);

				// None left: Select does nothing.
				Assert.DoesNotContain("FoodBowl: filled", HubProfiles.After(output, "wait 1.5", 5));

				JSONNode profile = JSONNode.Parse(File.ReadAllText(run.profilePath));
				Assert.Equal(0, profile["foodItems"]["fish"].AsInt);
				Assert.True(profile["progressGates"]["food-selection-machine"].AsBool);
			}
		}
	}
}
