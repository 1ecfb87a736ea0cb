// Stand-in for the Google VR SDK: the Daydream controller. Plain: no controller is connected here
// (the headset is a Cardboard viewer), so its button is never down and there is no pointer.
using UnityEngine;

public static class GvrController
{
	public static bool ClickButton
	{
		get { return false; }
	}

	public static bool ClickButtonDown
	{
		get { return false; }
	}

	public static bool ClickButtonUp
	{
		get { return false; }
	}
}

public abstract class GvrBasePointer : MonoBehaviour
{
	public Transform PointerTransform
	{
		get { return transform; }
	}
}

public static class GvrPointerManager
{
	public static GvrBasePointer Pointer
	{
		get { return null; }
	}
}
