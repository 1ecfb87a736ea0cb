// Stand-in for the Quarafen ad server: the command line. Listens on 127.0.0.1, port 8642 unless
// `--port N` (0 picks a free port), prints the address it listens on, and runs until Ctrl+C or kill.
using System;
using System.Threading;

namespace AdServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = Server.DefaultPort;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port) && port >= 0 && port <= 65535)
				{
					i++;
				}
				else
				{
					Console.Error.WriteLine("usage: AdServer [--port N]");
					return 2;
				}
			}

			Server server = new Server(port);
			server.Start();
			Console.WriteLine("AdServer: listening on " + server.BaseUrl);
			Console.Out.Flush();

			ManualResetEventSlim done = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				done.Set();
			};
			done.Wait();
			server.Stop();
			return 0;
		}
	}
}
