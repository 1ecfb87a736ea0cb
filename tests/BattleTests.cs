/*
 * Covers the battle machine from the hub. BattleProfiles.Due writes a pet profile whose battle was
 * dated an hour ago against a chosen enemy power, so a battle is due as soon as the game starts.
 * Each game test plays scripted commands and checks the log, the status sections and the saved
 * profile. With the battle-machine gate closed, the first press shows instructions and opens it;
 * with the gate open, a press goes to the arena, which a power-0 enemy loses and a 100000 one
 * wins. RewardPickTests checks weighted drawing directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using SimpleJSON;
using Xunit;

namespace Tests
{
	// The battle machine, the arena and the prize, played from the hub.
	public static class BattleProfiles
	{
		// A pet whose battle is due against an enemy of that power, with the given gates open.
		public static string Due(float enemyPower, params string[] gates)
		{
			// The invariant culture keeps the "o" round-trip date and the power free of locale
			// separators; doubled braces print literal braces. For example, Due(0) writes
			// enemyPower "0".
			return HubProfiles.Pet(1.0f, 0.5f, 1.0f, 1.0f, 0.5f, extra: string.Format(CultureInfo.InvariantCulture,
				",\"battle\":{{\"date\":\"{0:o}\",\"victory\":\"false\",\"enemyPower\":\"{1}\",\"enemySkin\":\"\",\"enemyPattern\":\"\",\"enemyPatternColor\":\"\"}}",
				DateTime.UtcNow.AddHours(-1), enemyPower), gates: gates);
		}
	}

	public class BattleMachineTests
	{
		[Fact]
		public void FirstPressOnlyOpensTheBattleMachine()
		{
			using (GameRun run = HubProfiles.Start(BattleProfiles.Due(0)))
			{
				string output = run.Play("wait 8", "look BattleTeleporter", "wait 2", "look", "wait 1", "status",
					"look BattleButton", "wait 1.5", "look", "wait 1", "status");

				// The first status comes after the teleport, before any press, and shows the
				// instructions screen.
				Assert.Contains("battle screen: instructions", HubProfiles.After(output, "status"));
				string pressed = HubProfiles.After(output, "status", 2);
				Assert.Contains("battle: ready", pressed);
				// The pet's power is two digits from 10 to 19, against the enemy's 0.
				Assert.Matches("battle screen: Ready for battle! , powers 1[0-9] / 0", pressed);
				Assert.DoesNotContain("Loading scene 'BattleArena'", output);
				Assert.True(JSONNode.Parse(File.ReadAllText(run.profilePath))["progressGates"]["battle-machine"].AsBool);
			}
		}
	}

	public class BattleVictoryTests
	{
		[Fact]
		public void WonBattleIsSavedAndBringsAPrizeToCollect()
		{
			using (GameRun run = HubProfiles.Start(BattleProfiles.Due(0, "battle-machine")))
			{
				// Three statuses: one in the arena, one after returning to the hub, one after
				// collecting the prize at LOC_Prize.
				string output = run.Play("wait 8", "look BattleTeleporter", "wait 2", "look BattleButton", "wait 1.5", "look", "wait 5.5", "status",
					"wait 6.5", "status", "look LOC_Prize", "wait 1.5", "look", "wait 7", "status");

				// The first battle shows only the instructions: the progress stays put.
				Assert.Contains("arena progress: 0.00", HubProfiles.After(output, "status"));
				// {3} requires three separate player advances, ending at 1/3 to 3/3, before the
				// victory and the return to the hub.
				Assert.Matches("Room 'BattleArena' loaded(.|\n)*(BattleController: PLAYER advances to [123]/3\n(.|\n)*){3}BattleController: victory(.|\n)*"
					+ "Room 'Hub' loaded \\(victory\\)(.|\n)*PrizeMachine: animation Open", output);

				string back = HubProfiles.After(output, "status", 2);
				Assert.Contains("avatar at (-1.5, 0.0, -3.0)", back);
				Match prize = Regex.Match(back, "prize machine: READY, Prize \\((food item|toy), ([a-z-]+)\\)");
				Assert.True(prize.Success, back);
				Assert.Contains("prize machine: CLOSED", HubProfiles.After(output, "status", 3));

				JSONNode profile = JSONNode.Parse(File.ReadAllText(run.profilePath));
				JSONNode battle = profile["battle"];
				Assert.True(battle["victory"].AsBool);
				// The saved date is now the next battle, about four hours ahead; the range allows
				// for the seconds the run took.
				double hoursToNext = (DateTime.Parse(battle["date"].Value, CultureInfo.InvariantCulture).ToUniversalTime() - DateTime.UtcNow).TotalHours;
				Assert.InRange(hoursToNext, 3.9, 4.0);
				// A fresh enemy is saved for the next battle, with power between 1 and 100.
				Assert.InRange(battle["enemyPower"].AsFloat, 1.0f, 100.0f);
				Assert.Equal("", battle["enemySkin"].Value);
				Assert.True(profile["progressGates"]["battle-arena"].AsBool);
				// The prize is checked by its kind: a toy is saved with status "new", a food item
				// as a count of 1.
				if (prize.Groups[1].Value == "toy")
				{
					Assert.Equal("new", profile["toys"][prize.Groups[2].Value]["status"].Value);
				}
				else
				{
					Assert.Equal(1, profile["foodItems"][prize.Groups[2].Value].AsInt);
				}
				// The ball left on the rack is still there after the trip to the arena.
				Assert.Equal(0, profile["toys"]["ball"]["rackSlot"].AsInt);
			}
		}
	}

	public class BattleDefeatTests
	{
		[Fact]
		public void LostBattleReturnsToTheLitMachineWhichWaitsOutItsCooldown()
		{
			// Both gates are open, so the first press goes straight to the arena, where the
			// 100000-power enemy wins.
			using (GameRun run = HubProfiles.Start(BattleProfiles.Due(100000, "battle-machine", "battle-arena")))
			{
				string output = run.Play("wait 8", "look BattleTeleporter", "wait 2", "look BattleButton", "wait 1.5", "look", "wait 5.5", "status",
					"wait 6.5", "status", "look HubTeleporter", "wait 2", "look BattleTeleporter", "wait 2", "look BattleButton", "wait 1.5", "look", "wait 1", "status");

				// The progress bar goes negative, down to at most -1.00.
				Assert.Matches("arena progress: -(0\\.[1-9][0-9]|1\\.00)", HubProfiles.After(output, "status"));
				Assert.Matches("(BattleController: ENEMY advances to [123]/3\n(.|\n)*){3}BattleController: defeat(.|\n)*Room 'Hub' loaded \\(defeat\\)", output);

				string back = HubProfiles.After(output, "status", 2);
				// The countdown shows 3:59 and some seconds, taken just after the loss.
				Assert.Contains("avatar at (5.0, 0.0, 0.0)", back);
				Assert.Matches("battle screen: Lost. Next battle in 3:59:[0-9]{2}", back);
				Assert.Contains("prize machine: CLOSED", back);

				// Pressing during the cooldown starts nothing.
				Assert.Equal(1, Regex.Matches(output, "Loading scene 'BattleArena'").Count);
				Assert.Matches("battle: next in 3:59:[0-9]{2}, last lost", HubProfiles.After(output, "status", 3));
				Assert.False(JSONNode.Parse(File.ReadAllText(run.profilePath))["battle"]["victory"].AsBool);
			}
		}
	}

	// A reward's entries are drawn in proportion to their weights.
	[Collection("Game statics")]
	public class RewardPickTests
	{
		[Fact]
		public void EntriesAreDrawnInProportionToTheirWeights()
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml("<Reward id=\"r\"><Entry weight=\"3\"><Element type=\"food\" id=\"fish\" count=\"1\"/></Entry>"
				+ "<Entry weight=\"1\"><Element type=\"toy\" id=\"bone\" count=\"1\"/></Entry>"
				+ "<Entry weight=\"0\"><Element type=\"food\" id=\"cake\" count=\"1\"/></Entry></Reward>");
			PotentialReward reward = new PotentialReward(xml.DocumentElement);

			int fish = 0;
			// With weights 3, 1 and 0, fish should come up in about 3000 of 4000 draws; the range
			// allows ±200, and the zero-weight cake must never be drawn.
			for (int i = 0; i < 4000; i++)
			{
				RewardElement element = reward.Generate().elements[0];
				Assert.NotEqual("cake", element.id);
				if (element.id == "fish")
				{
					fish++;
				}
			}
			Assert.InRange(fish, 2800, 3200);
		}
	}
}
