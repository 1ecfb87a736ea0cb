/*
 * Boots the whole game and checks where a player lands: a new player goes to the intro, a pet with
 * 100 xp evolves before the hub, and one with 99 goes straight to the hub. Profiles builds the
 * saved JSON these tests write to the run's profile path before playing.
 */
using System.IO;
using System.Text.RegularExpressions;
using SimpleJSON;
using Xunit;

namespace Tests
{
	public class BootTests
	{
		[Fact]
		public void NewPlayerBootsToTheIntroAndTheProfileIsReadBackNextTime()
		{
			using (GameRun run = new GameRun())
			{
				string first = run.Play("wait 6", "status");
				Assert.Matches(new Regex("Resources: XML/Config.xml\n(.|\n)*Profile: none at .*a new pet starts(.|\n)*Initializing RoomManager(.|\n)*Fader: fading out(.|\n)*Loading scene 'Intro'(.|\n)*Room 'Intro' loaded"), first);
				Assert.Contains("room: Intro", first);
				Assert.Contains("sessions 1, gate intro closed", first);

				// A second Play in the same run finds the profile the first one saved and counts
				// another session.
				string second = run.Play("wait 6", "status");
				Assert.Contains("Profile: loaded from", second);
				Assert.Contains("sessions 2", second);
			}
		}
	}

	public class EvolutionFlowTests
	{
		[Fact]
		public void PetWithTheNextLevelsXPEvolvesThenGoesToTheHubAndIsSaved()
		{
			using (GameRun run = new GameRun())
			{
				// With the intro open, 100 xp reaches the next level, while 99 in the hub test
				// does not.
				File.WriteAllText(run.profilePath, Profiles.Pet(xp: 100, introOpen: true));
				string output = run.Play("wait 20", "status");
				Assert.Matches("Room 'Evolution' loaded(.|\n)*EvolutionRoom: animation Happy(.|\n)*Fader: fading out over 0.15s\nFader: fading in over 0.75s\n"
					+ "EvolutionRoom: animation Victory(.|\n)*Room 'Hub' loaded \\(reset\\)", output);
				// Evolving spends the xp, so the pet is at level 1 with 0 left, as the saved file
				// confirms.
				Assert.Contains("pet: level 1, xp 0", output);

				JSONNode pet = JSONNode.Parse(File.ReadAllText(run.profilePath))["pet"];
				Assert.Equal(1, pet["evolutionLevel"].AsInt);
				Assert.Equal(0, pet["xp"].AsInt);
			}
		}
	}

	public class HubFlowTests
	{
		[Fact]
		public void PetPastTheIntroWithoutEnoughXPGoesToTheHub()
		{
			using (GameRun run = new GameRun())
			{
				File.WriteAllText(run.profilePath, Profiles.Pet(xp: 99, introOpen: true));
				string output = run.Play("wait 6", "status");
				Assert.Contains("Room 'Hub' loaded (reset)", output);
				Assert.DoesNotContain("Evolution", output);
				Assert.Contains("room: Hub", output);
			}
		}
	}

	public static class Profiles
	{
		public static string Pet(int xp, bool introOpen)
		{
			// Every value, numbers and flags alike, is a quoted string; the string ends with the
			// closing brace that the profile tests cut off to append members.
			return "{\"version\":\"1\",\"progressGates\":{\"intro\":\"" + (introOpen ? "true" : "false") + "\"},"
				+ "\"pet\":{\"evolutionLevel\":\"0\",\"xp\":\"" + xp + "\",\"skin\":\"sand\",\"pattern\":\"spots\",\"patternColor\":\"red\","
				+ "\"energy\":\"1\",\"happiness\":\"1\",\"health\":\"1\",\"hunger\":\"1\",\"weight\":\"0.5\"}}";
		}
	}
}
