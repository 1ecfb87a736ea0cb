using UnityEngine;

namespace Quarafen.Internal {
	// The SDK's log: each line prefixed, warnings and errors at their Unity level. Safe from the
	// download threads. Developer lines are left out.
	public static class QuarafenLogger {
		private const string PREFIX = "[Quarafen] ";

		public static void LogDeveloper(string message) {
		}

		public static void LogDebug(string message) {
			Debug.Log(PREFIX + message);
		}

		public static void LogInfo(string message) {
			Debug.Log(PREFIX + message);
		}

		public static void LogWarning(string message) {
			Debug.LogWarning(PREFIX + message);
		}

		public static void LogError(string message) {
			Debug.LogError(PREFIX + message);
		}
	}
}
