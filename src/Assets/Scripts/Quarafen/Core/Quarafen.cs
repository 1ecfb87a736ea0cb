using Quarafen.Internal;

// The SDK's public types: handlers, the kinds of ads, placements and VAST events, and the layout choices.
namespace Quarafen {
	public delegate void GenericHandler();
	public delegate void AdUnitReadyHandler(AdUnit adUnit);
	public delegate void VideoLoadProgressHandler(long bytesLoaded, long bytesTotal);
	public delegate void VideoLoadCompleteHandler(string fileLocation);

	public enum AdType {
		None,
		Video360,
		VideoFlat,
		Object3d
	}

	public enum PlacementType {
		None,
		Interstitial,
		Object3d
	}

	// Where a 3D ad model sits in its placement's box.
	public enum Object3dAlignment {
		Center,
		Bottom
	}

	// Where the SDK's debug console is shown in front of the camera.
	public enum DebugUIAnchor {
		UpperCenter,
		MiddleCenter,
		BottomCenter
	}

	public enum VastEventType {
		Impression,
		ClickTracking,
		Error,
		CreativeView,
		Start,
		Midpoint,
		FirstQuartile,
		SecondQuartile,
		ThirdQuartile,
		FourthQuartile,
		Complete
	}
}

namespace Quarafen.Internal {
	public interface IVastEvent {
		System.Collections.Generic.List<string> trackingUrls { get; }
	}

	public interface INotification {
		void SendNotification(string title, string message, string url);
	}

	public interface IMoviePlayer {
		void InitializeMovie(string fileLocation, float duration);
	}
}
