using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

namespace Quarafen.Internal {
	public class InterstitialLauncher : MonoBehaviour {
		public GameObject reticle;
		public GameObject cta2dButton;
		public GameObject cta360Button;
		public GameObject player360;
		public GameObject player2d;
		
		AdManager.PlayOperationInfo playOperationInfo;

		void Start() {
			InitializeVideo();
		}

		void InitializeVideo() {
			if(AdManager.Instance == null) {
				QuarafenLogger.LogWarning("No video specified to play. Please make sure that the scene 'QuarafenPlayer' wasn't loaded directly or as the initial scene.");
				return;
			}

			playOperationInfo = AdManager.Instance.currentPlayOperationInfo;
			AdManager.Instance.currentPlayOperationInfo = null;

			var cameraTransform = Camera.main.transform;
			var forward = new Vector3(cameraTransform.forward.x, 0, cameraTransform.forward.z);

			var ctaUrl = playOperationInfo.adUnit.ctaUrl;

			if(!string.IsNullOrEmpty(ctaUrl)) {
				CtaButton cta;
				if(playOperationInfo.adUnit.info.adType == AdType.VideoFlat) {
					cta = cta2dButton.GetComponent<CtaButton>();
					cta2dButton.SetActive(true);
				}
				else if(playOperationInfo.adUnit.info.adType == AdType.Video360) {
					cta = cta360Button.GetComponentInChildren<CtaButton>(true);
					cta360Button.SetActive(true);
				}
				else {
					QuarafenLogger.LogError("Unhandled ad type: " + playOperationInfo.adUnit.info.adType);
					SceneManager.LoadScene(playOperationInfo.returningScene);
					return;
				}
				cta.AdUnit = playOperationInfo.adUnit;

				reticle.SetActive(true);
				GetComponent<GazeSelector>().enabled = true;
			}

			GameObject playerRoot;
			GameObject player;
			if(playOperationInfo.adUnit.info.adType == AdType.Video360) {
				playerRoot = player = Instantiate(player360);
			}
			else {
				playerRoot = Instantiate(player2d);
				player = playerRoot.transform.GetChild(0).gameObject;
			}
			playerRoot.transform.rotation = Quaternion.LookRotation(forward);

			IMoviePlayer moviePlayer;
			#if UNITY_WSA
			moviePlayer = player.AddComponent<MoviePlayerWindows>();
			#else
			moviePlayer = player.AddComponent<MoviePlayerAndroid>();
			#endif
			try {
				moviePlayer.InitializeMovie(playOperationInfo.adUnit.fileLocation, (float)playOperationInfo.adUnit.info.duration.TotalSeconds);
			}
			catch(System.Exception e) {
				QuarafenLogger.LogError(string.Format("Error initializing MoviePlayer : {0}", e.Message));
				if(playOperationInfo.adUnit.info.isVast) {
					RemoteConnectionManager.SubmitVastEvent(new VastErrorEvent(playOperationInfo.adUnit.info.vastAdData));
				}
				SceneManager.LoadScene(playOperationInfo.returningScene);
				return;
			}

			MoviePlayer.OnVideoCompleted += HandleVideoCompleted;
			MoviePlayer.OnFirstQuarterCompleted += HandleFirstQuarterCompleted;
			MoviePlayer.OnSecondQuarterCompleted += HandleSecondQuarterCompleted;
			MoviePlayer.OnThirdQuarterCompleted += HandleThirdQuarterCompleted;

			RemoteConnectionManager.SubmitRemoteEvent(new ImpressionEvent(playOperationInfo.adUnit.info));
			RemoteConnectionManager.SubmitRemoteEvent(new EnterGazeEvent(playOperationInfo.adUnit.info));
			if(playOperationInfo.adUnit.info.vastAdData != null) {
				RemoteConnectionManager.SubmitVastEvent(new VastImpressionEvent(playOperationInfo.adUnit.info.vastAdData));
				RemoteConnectionManager.SubmitVastEvent(new VastCreativeViewEvent(playOperationInfo.adUnit.info.vastAdData));
				RemoteConnectionManager.SubmitVastEvent(new VastStartEvent(playOperationInfo.adUnit.info.vastAdData));
			}
		}

		private void HandleFirstQuarterCompleted() {
			MoviePlayer.OnFirstQuarterCompleted -= HandleFirstQuarterCompleted;
			RemoteConnectionManager.SubmitRemoteEvent(new FirstQuartileViewedEvent(playOperationInfo.adUnit.info));
			if(playOperationInfo.adUnit.info.vastAdData != null) {
				RemoteConnectionManager.SubmitVastEvent(new VastFirstQuartileEvent(playOperationInfo.adUnit.info.vastAdData));
			}
		}
		private void HandleSecondQuarterCompleted() {
			MoviePlayer.OnSecondQuarterCompleted -= HandleSecondQuarterCompleted;
			RemoteConnectionManager.SubmitRemoteEvent(new SecondQuartileViewedEvent(playOperationInfo.adUnit.info));
			if(playOperationInfo.adUnit.info.vastAdData != null) {
				RemoteConnectionManager.SubmitVastEvent(new VastSecondQuartileEvent(playOperationInfo.adUnit.info.vastAdData));
			}
		}
		private void HandleThirdQuarterCompleted() {
			MoviePlayer.OnThirdQuarterCompleted -= HandleThirdQuarterCompleted;
			RemoteConnectionManager.SubmitRemoteEvent(new ThirdQuartileViewedEvent(playOperationInfo.adUnit.info));
			if(playOperationInfo.adUnit.info.vastAdData != null) {
				RemoteConnectionManager.SubmitVastEvent(new VastThirdQuartileEvent(playOperationInfo.adUnit.info.vastAdData));
			}
		}
		private void HandleVideoCompleted() {
			MoviePlayer.OnVideoCompleted -= HandleVideoCompleted;

			RemoteConnectionManager.SubmitRemoteEvent(new FourthQuartileViewedEvent(playOperationInfo.adUnit.info));
			if(playOperationInfo.adUnit.info.vastAdData != null) {
				RemoteConnectionManager.SubmitVastEvent(new VastFourthQuartileEvent(playOperationInfo.adUnit.info.vastAdData));
			}

			// remove ad unit from active list
			AdManager.UnregisterInterstitialAdUnit(playOperationInfo.adUnit);

			// if file location isn't being used in another ad unit currently, delete the file
			var existingInterstitialAdUnit = AdManager.Instance.activeInterstitialAdUnits.FirstOrDefault(aui => aui.fileLocation == playOperationInfo.adUnit.fileLocation);
			if(existingInterstitialAdUnit == null) {
				FileManager.DeleteAdFromDisk(QuarafenUtils.GetMd5Hash(playOperationInfo.adUnit.SourceUrl));
				QuarafenLogger.LogDebug("Deleted file at location: " + playOperationInfo.adUnit.fileLocation);
			}
			else {
				QuarafenLogger.LogDebug("Preserved file at location: " + playOperationInfo.adUnit.fileLocation);
			}

			SceneManager.LoadScene(playOperationInfo.returningScene);
		}
	}
}
