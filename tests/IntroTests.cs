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
			for (int i = 0; i < 9; i++)
			{
				commands.AddRange(new[] { "look ContinueButton", "wait 1.5", "look" });
				if (i == 0)
				{
					// The next message is still appearing: the button can't be pressed yet.
					commands.AddRange(new[] { "wait 1", "look ContinueButton", "wait 0.5", "status", "look" });
				}
				commands.AddRange(new[] { "wait 3", "status" });
			}

			using (GameRun run = new GameRun())
			{
				string output = run.Play(commands.ToArray());

				int last = -1;
				for (int i = 0; i <= 8; i++)
				{
					int at = output.IndexOf(string.Format("IntroDisplay: INTRO_MESSAGE_{0:00}: ", i));
					Assert.True(at > last, "message " + i + " after the one before");
					last = at;
				}
				string[] statuses = Regex.Split(output, "> status");
				Assert.Contains("looking at: nothing", statuses[1]);
				Assert.Matches("pet state: (HAPPY_ANIMATION|SITTING)", statuses[2]);
				Assert.Matches("pet state: (YAWNING|ROAMING_MOVING|ROAMING_IDLE)", statuses[3]);
				Assert.Matches("pet state: (MOVING_TO_PLAYER|HAPPY_ANIMATION|SITTING)", statuses[9]);
				Assert.Contains("gate intro open", statuses[10]);
				Assert.Contains("Scene 'Hub' couldn't be loaded", output);

				JSONNode profile = JSONNode.Parse(File.ReadAllText(run.profilePath));
				Assert.True(profile["progressGates"]["intro"].AsBool);
			}
		}
	}
}
