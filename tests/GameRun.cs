using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	// Runs the game as a player does: the host in its own process, in a fresh folder, fed commands.
	public sealed class GameRun : IDisposable
	{
		public GameRun()
		{
			// A unique folder per run keeps saved profiles apart between tests.
			folder = Path.Combine(Path.GetTempPath(), "garbevel-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "profile"));
		}

		public string folder { get; private set; }

		// Extra command-line options for the host, e.g. "--ad-server <url>".
		public string arguments { get; set; }

		public string profilePath
		{
			get { return Path.Combine(folder, "profile", "profile.json"); }
		}

		public string Play(params string[] commands)
		{
			string host = Path.Combine(AppContext.BaseDirectory, "host.dll");
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + host + "\" " + arguments)
			{
				WorkingDirectory = folder,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				UseShellExecute = false
			};
			using (Process process = Process.Start(info))
			{
				// Appending quit ends the session after the last command, and closing input
				// afterwards lets the host see end of input.
				process.StandardInput.Write(string.Join("\n", commands.Concat(new[] { "quit" })) + "\n");
				process.StandardInput.Close();
				// Reading all output before waiting keeps the host from blocking on a full output
				// pipe.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.DoesNotContain("Exception", output);
				return output;
			}
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}
	}
}
