using System;
using System.IO;
using UnityEngine;

namespace Quarafen.Internal {
	// The cache of downloaded ads, a file each under the persistent data folder, named by the md5 of its URL.
	public static class FileManager {
		private static string s_folder;

		// Captured on the main thread, before any download.
		public static void Initialize() {
			s_folder = Path.Combine(Application.persistentDataPath, "Quarafen", "Ads");
		}

		public static string GetFileLocation(string md5) {
			string path = Path.Combine(s_folder, md5);
			return File.Exists(path) ? path : null;
		}

		public static string WriteAdToFile(string md5, byte[] data, Action error) {
			try {
				Directory.CreateDirectory(s_folder);
				string path = Path.Combine(s_folder, md5);
				File.WriteAllBytes(path, data);
				return path;
			}
			catch(Exception e) {
				QuarafenLogger.LogError("Unable to write ad to disk: " + e.Message);
				error();
				return null;
			}
		}

		public static void DeleteAdFromDisk(string md5) {
			string path = Path.Combine(s_folder, md5);
			if(File.Exists(path)) {
				File.Delete(path);
			}
		}
	}
}
