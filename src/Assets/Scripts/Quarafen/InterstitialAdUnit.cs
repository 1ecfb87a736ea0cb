/*
 * Represents one interstitial ad placement that, once configured, downloads its video and reports
 * itself ready. The constructor registers the unit with AdManager before Initialize runs. LoadData
 * stores the info and moves the unit to AcquiringAsset. AcquireAsset subscribes to
 * VideoLoadManager's progress, completion and error events and starts the download from SourceUrl.
 * The completion or error handler removes all three handlers and sets Ready or Error, and
 * HandleReady hands the unit back to AdManager.
 */
using UnityEngine;
using System;
using Quarafen.Internal;

namespace Quarafen.Internal {
	[Serializable]
	public class InterstitialAdUnit : AdUnit {

		protected string _fileLocation;
		protected string _sourceUrl;
		protected string _ctaUrl;
		protected string _ctaTitle;
		protected string _ctaDescription;

		public InterstitialAdUnit(string placementId) {
			this._placementId = placementId;
			AdManager.RegisterInterstitialAdUnit(this);
			Initialize();
		}

		public string fileLocation {
			get { return _fileLocation; }
		}

		/// <summary>
		/// Resolved once and cached: VAST ads take the URL from their VAST data, others use
		/// resourceUrl. A query made before info is set logs an error and returns null, and the
		/// next query tries again.
		/// </summary>
		public string SourceUrl {
			get {
				if(_sourceUrl == null) {
					if(info == null) {
						QuarafenLogger.LogError("Invalid operation: source URL queried before ad unit info was acquired.");
						_sourceUrl = null;
					}
					else {
						_sourceUrl = info.isVast ? info.vastAdData.sourceUrl : info.resourceUrl;
					}
				}
				return _sourceUrl;
			}
		}

		/// <summary>
		/// The CTA getters cache their value on first read, but a null result is recomputed on
		/// every read.
		/// </summary>
		public string ctaUrl {
			get {
				if(_ctaUrl == null) {
					_ctaUrl = info.isVast ? info.vastAdData.inline.clickThroughUri : info.clickThroughUrl;
				}
				return _ctaUrl;
			}
		}

		public string ctaTitle {
			get {
				if(_ctaTitle == null) {
					_ctaTitle = info.isVast ? info.vastAdData.inline.adTitle : "Learn More";
				}
				return _ctaTitle;
			}
		}

		public string ctaDescription {
			get {
				if(_ctaDescription == null) {
					_ctaDescription = "Tap to visit sponsored content";
				}
				return _ctaDescription;
			}
		}

		public override void LoadData(AdUnitInfo data) {
			// Null or non-interstitial data is rejected, leaving info and the state unchanged.
			if(data == null || data.placementType != PlacementType.Interstitial) {
				QuarafenLogger.LogWarning("Invalid configuration for placement (ID: " + PlacementId + "). Check the placement ID to ensure it matches a Interstitial ID and try again.");
				return;
			}

			info = data;

			SetState(AdUnitState.AcquiringAsset);
		}

		protected override void AcquireAsset() {
			VideoLoadManager.Instance.OnVideoLoadProgress += HandleLoadProgress;
			VideoLoadManager.Instance.OnVideoLoadComplete += HandleLoadComplete;
			VideoLoadManager.Instance.OnVideoLoadError += HandleLoadError;
			VideoLoadManager.Instance.LoadFromUrl(SourceUrl);
		}

		public void HandleLoadProgress(long bytesLoaded, long bytesTotal) {
			QuarafenLogger.LogDeveloper(string.Format("Interstitial download progress: {0}/{1}", bytesLoaded, bytesTotal));
		}

		public void HandleLoadComplete(string fileLocation) {
			QuarafenLogger.LogInfo("Video load complete. File location: " + fileLocation);
			// Unsubscribing here keeps later loads on the shared VideoLoadManager from reaching
			// this unit.
			VideoLoadManager.Instance.OnVideoLoadProgress -= HandleLoadProgress;
			VideoLoadManager.Instance.OnVideoLoadComplete -= HandleLoadComplete;
			VideoLoadManager.Instance.OnVideoLoadError -= HandleLoadError;
			_fileLocation = fileLocation;
			SetState (AdUnitState.Ready);
		}

		public void HandleLoadError() {
			VideoLoadManager.Instance.OnVideoLoadProgress -= HandleLoadProgress;
			VideoLoadManager.Instance.OnVideoLoadComplete -= HandleLoadComplete;
			VideoLoadManager.Instance.OnVideoLoadError -= HandleLoadError;
			SetState (AdUnitState.Error);
		}

		protected override void HandleReady() {
			AdManager.HandleInterstitialAdUnitReady(_placementId, this);
		}
	}
}
