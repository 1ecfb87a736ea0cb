using UnityEngine;

namespace Quarafen.Internal {
	// The SDK's log: each line prefixed, warnings and errors at their Unity level, and shown on the
	// debug console when there is one. Safe from the download threads. Developer lines are left out.
	public static class QuarafenLogger {
		private const string PREFIX = "[Quarafen] ";

		private static readonly object s_lock = new object();

		public static void LogDeveloper(string message) {
		}

		public static void LogDebug(string message) {
			Debug.Log(PREFIX + message);
			ShowOnConsole(message);
		}

		public static void LogInfo(string message) {
			Debug.Log(PREFIX + message);
			ShowOnConsole(message);
		}

		public static void LogWarning(string message) {
			Debug.LogWarning(PREFIX + message);
			ShowOnConsole(message);
		}

		public static void LogError(string message) {
			Debug.LogError(PREFIX + message);
			ShowOnConsole(message);
		}

		// With no console the lines are not kept, or its queue would grow for ever.
		private static void ShowOnConsole(string message) {
			lock(s_lock) {
				if(DebugUi.exists) {
					DebugUi.AddMessageToQueue(message);
				}
			}
		}
	}
}
