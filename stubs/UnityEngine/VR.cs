// Stand-in for the Unity engine (UnityEngine.VR): the headset is a Cardboard viewer; the host turns the head.
namespace UnityEngine.VR
{
	public static class VRSettings
	{
		public static string loadedDeviceName
		{
			get { return "cardboard"; }
		}
	}

	public static class InputTracking
	{
		// The host's head has no drift to recentre.
		public static void Recenter()
		{
		}
	}
}
