using System;

namespace Quarafen.Internal {
	// The bodies exchanged with the ad server, as JsonUtility reads and writes them.
	public static class QuarafenJson {
		[Serializable]
		public class RemoteEvent {
			public string eventType;
			public string placementId;
			public string adType;
			public string adId;
			public string requestId;
			public bool vast;
			public float timeMeasured;
		}

		// The answer to /validate.
		[Serializable]
		public class Validation {
			public float gazeMinSize;
			public float gazeMinDotProduct;
		}

		// The answer to /ad.
		[Serializable]
		public class AdUnitData {
			public string placementType;
			public string placementId;
			public string adType;
			public string adId;
			public string requestId;
			public string resourceUrl;
			public string clickThroughUrl;
			public float duration;
			public bool vast;
		}
	}
}
