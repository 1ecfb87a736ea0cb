/*
 * Drives an ad unit through the states of fetching its description and then its asset. Initialize
 * enters AcquiringData, which submits this unit to RemoteConnectionManager for its data. A
 * subclass's LoadData then enters AcquiringAsset, which runs AcquireAsset. Entering Ready runs
 * HandleReady. AdUnitInfo holds the fetched description and maps its ad type string to an AdType
 * value.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quarafen.Internal {
	public abstract class AdUnit {

		public enum AdUnitState {
			Uninitialized,
			AcquiringData,
			AcquiringAsset,
			Ready,
			Error
		}

		protected string _placementId;

		public AdUnitInfo info;
		public AdUnitState currentState;

		public string PlacementId { get { return _placementId; } }

		protected void Initialize() {
			SetState(AdUnitState.AcquiringData);
		}

		/// <summary>
		/// Each entry action runs only when the state actually changes, so the data request, asset
		/// fetch or ready handler is not repeated if the current state is set again. Uninitialized
		/// and Error have no entry action.
		/// </summary>
		protected void SetState(AdUnitState targetState) {
			if(targetState == currentState) {
				// no change
				return;
			}
			currentState = targetState;

			switch(targetState) {
			case AdUnitState.AcquiringData:
				RemoteConnectionManager.Instance.SubmitAdUnitDataRequest(this);
				break;
			case AdUnitState.AcquiringAsset:
				AcquireAsset();
				break;
			case AdUnitState.Ready:
				HandleReady();
				break;
			}
		}

		protected abstract void HandleReady();
		public abstract void LoadData(AdUnitInfo info);
		protected abstract void AcquireAsset();
	}


	public class AdUnitInfo {
		public PlacementType placementType;
		public string adTypeString;
		public string placementId;
		public string adId;
		public string requestId;
		public string resourceUrl;
		public string clickThroughUrl;
		public TimeSpan duration;
		public bool isVast;

		public VastAdDataCollection vastAdData;

		public AdUnitInfo(PlacementType type, string placementId, string adTypeString, string adId, string requestId, string dataSourceUrl, string clickThroughUrl, TimeSpan duration = new TimeSpan(), bool isVast = false) {
			this.placementType = type;
			this.placementId = placementId;
			this.adTypeString = adTypeString;
			this.adId = adId;
			this.requestId = requestId;
			this.resourceUrl = dataSourceUrl;
			this.clickThroughUrl = clickThroughUrl;
			this.duration = duration;
			this.isVast = isVast;

			// vastAdData stays null unless isVast is true.
			if(isVast)
				vastAdData = new VastAdDataCollection();
		}

		public AdType adType {
			get {
				// Any other string, including null, logs an error and yields AdType.None.
				switch(adTypeString) {
				case "video3d":
					return AdType.Video360;
				case "video2d":
					return AdType.VideoFlat;
				case "image3d":
					return AdType.Object3d;
				default:
					QuarafenLogger.LogError("Unexpected ad type string: " + adTypeString);
					return AdType.None;
				}
			}
		}
	}
}
