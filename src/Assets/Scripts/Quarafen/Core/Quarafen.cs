using Quarafen.Internal;

// The SDK's public types: handlers and the kinds of ads, placements and VAST events.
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
