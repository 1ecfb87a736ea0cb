/*
 * Plays the intro through in one game run by pressing the continue button for each message, then
 * splits the log into the stretch after each of the nine intro messages and checks the pet's moves
 * in each, the hub loading and the saved intro gate.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using SimpleJSON;
using Xunit;

namespace Tests
{
	public class IntroTests
	{
		[Fact]
		public void IntroPlaysThroughToTheHub()
		{
			List<string> commands = new List<string> { "wait 10" };
			// Each round looks at the button, holds 1.5 s, looks away and waits 3 s for the next
			// message; round 0 adds a second press because the first comes too early.
			for (int i = 0; i < 9; i++)
			{
				commands.AddRange(new[] { "look ContinueButton", "wait 1.5", "look" });
				if (i == 0)
				{
					// The next message is still appearing: the button can't be pressed yet.
					commands.AddRange(new[] { "wait 1", "look ContinueButton", "wait 0.5", "status", "look" });
				}
				commands.Add("wait 3");
			}
			commands.Add("status");

			using (GameRun run = new GameRun())
			{
				string output = run.Play(commands.ToArray());

				// What follows each message, up to the next one.
				int[] at = new int[10];
				for (int i = 0; i < 9; i++)
				{
					at[i] = output.IndexOf(string.Format("IntroDisplay: INTRO_MESSAGE_{0:00}: ", i));
					// Message 0 only has to be found; each later one must lie past the one before,
					// so none is missing and every slice below has a positive length.
					Assert.True(i == 0 ? at[0] >= 0 : at[i] > at[i - 1], "message " + i + " comes after the one before");
				}
				at[9] = output.Length;
				string[] after = new string[9];
				for (int i = 0; i < 9; i++)
				{
					after[i] = output.Substring(at[i], at[i + 1] - at[i]);
				}

				Assert.Contains("looking at: nothing", after[1]);
				Assert.Matches("heads for \\(0.0, 0.0, 2.5\\)(.|\n)*animation Happy2(.|\n)*animation Sitting", after[1]);
				Assert.Contains("animation Yawning", after[2]);
				Assert.True(Regex.Matches(string.Concat(after[2], after[3], after[4], after[5], after[6], after[7]), "IntroPet: heads for").Count >= 2, "the pet roams from point to point");
				Assert.Matches("heads for \\(0.0, 0.0, 2.5\\)(.|\n)*animation Sitting(.|\n)*Room 'Hub' loaded \\(reset\\)", after[8]);
				Assert.Contains("gate intro open", after[8]);

				JSONNode profile = JSONNode.Parse(File.ReadAllText(run.profilePath));
				Assert.True(profile["progressGates"]["intro"].AsBool);
			}
		}
	}
}
