using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quarafen.Internal {
	// The SDK's root, kept across scenes: it validates with the ad server, keeps the placements and
	// their ad units, loads units one at a time and hands a ready unit to the placement of its id.
	public class AdManager : Singleton<AdManager> {
		public enum AdManagerState {
			Uninitialized,
			Validating,
			Validated,
			FatalError
		}

		public class PlayOperationInfo {
			public InterstitialAdUnit adUnit;
			public string returningScene;
		}

		private const string PLAYER_SCENE = "QuarafenPlayer";

		private static bool s_platformInitialized = false;
		private static List<InterstitialAdUnit> s_activeInterstitialAdUnits = new List<InterstitialAdUnit>();
		private static Dictionary<string, List<InterstitialAdUnit>> s_readyInterstitialAdUnits = new Dictionary<string, List<InterstitialAdUnit>>();
		private static Dictionary<string, PlacementAccessor> s_interstitialPlacements = new Dictionary<string, PlacementAccessor>();
		private static List<string> s_pendingInterstitialIds = new List<string>();

		// The ad server's address: a setting of the scene.
		[SerializeField]
		private string m_serverUrl;

		public AdManagerState currentState { get; private set; }

		public event GenericHandler StateChanged;

		public PlayOperationInfo currentPlayOperationInfo { get; set; }

		public List<InterstitialAdUnit> activeInterstitialAdUnits {
			get { return s_activeInterstitialAdUnits; }
		}

		public static int QuarafenLayer {
			get { return LayerMask.NameToLayer("Quarafen"); }
		}

		void Awake() {
			if(_instance != null && _instance != this) {
				Destroy(gameObject);
				return;
			}
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}

		void Update() {
			// Units that failed to load are dropped; then the next waiting placement gets its turn.
			s_activeInterstitialAdUnits.RemoveAll(unit => unit.currentState == AdUnit.AdUnitState.Error);
			if(s_pendingInterstitialIds.Count > 0 && !IsAcquiring(null)) {
				string id = s_pendingInterstitialIds[0];
				s_pendingInterstitialIds.RemoveAt(0);
				new InterstitialAdUnit(id);
			}
		}

		public void Initialize() {
			if(!s_platformInitialized) {
				PlatformServices.Initialize();
				s_platformInitialized = true;
			}
			FileManager.Initialize();

			SetState(AdManagerState.Validating);
			RemoteConnectionManager.Instance.Validate(m_serverUrl, valid => {
				if(!valid) {
					QuarafenLogger.LogWarning("Unable to validate with the Quarafen server at " + m_serverUrl + ": no ads will be shown.");
				}
				SetState(valid ? AdManagerState.Validated : AdManagerState.FatalError);
			});
		}

		public bool TryLoadPlayerScene(string placementId, InterstitialAdUnit adUnit, string returnScene) {
			if(adUnit == null || adUnit.currentState != AdUnit.AdUnitState.Ready) {
				QuarafenLogger.LogWarning("No video is ready to play for placement (ID: " + placementId + ").");
				return false;
			}
			currentPlayOperationInfo = new PlayOperationInfo { adUnit = adUnit, returningScene = returnScene };
			SceneManager.LoadScene(PLAYER_SCENE);
			return true;
		}

		public static void RegisterInterstitialPlacement(PlacementAccessor accessor) {
			s_interstitialPlacements[accessor.placementId] = accessor;

			InterstitialAdUnit ready = s_activeInterstitialAdUnits.Find(unit => unit.PlacementId == accessor.placementId && unit.currentState == AdUnit.AdUnitState.Ready);
			if(ready != null) {
				accessor.HandleAdUnitReady(ready);
			}
			else {
				TryEnqueueInterstitialAdUnit(accessor.placementId);
			}
		}

		public static void DequeueInterstitialAdUnit(string placementId) {
			List<InterstitialAdUnit> ready;
			if(s_readyInterstitialAdUnits.TryGetValue(placementId, out ready) && ready.Count > 0) {
				ready.RemoveAt(0);
			}
		}

		// Starts loading an ad for the placement, unless one is on its way; loads run one at a time.
		public static bool TryEnqueueInterstitialAdUnit(string placementId) {
			if(IsAcquiring(placementId) || s_pendingInterstitialIds.Contains(placementId)) {
				return false;
			}
			if(IsAcquiring(null)) {
				s_pendingInterstitialIds.Add(placementId);
			}
			else {
				new InterstitialAdUnit(placementId);
			}
			return true;
		}

		public static void RegisterInterstitialAdUnit(InterstitialAdUnit adUnit) {
			s_activeInterstitialAdUnits.Add(adUnit);
		}

		public static void UnregisterInterstitialAdUnit(InterstitialAdUnit adUnit) {
			s_activeInterstitialAdUnits.Remove(adUnit);
			List<InterstitialAdUnit> ready;
			if(s_readyInterstitialAdUnits.TryGetValue(adUnit.PlacementId, out ready)) {
				ready.Remove(adUnit);
			}
		}

		public static void HandleInterstitialAdUnitReady(string placementId, InterstitialAdUnit adUnit) {
			if(!s_readyInterstitialAdUnits.ContainsKey(placementId)) {
				s_readyInterstitialAdUnits[placementId] = new List<InterstitialAdUnit>();
			}
			s_readyInterstitialAdUnits[placementId].Add(adUnit);

			PlacementAccessor accessor;
			if(s_interstitialPlacements.TryGetValue(placementId, out accessor)) {
				accessor.HandleAdUnitReady(adUnit);
			}
		}

		// Whether a unit of that placement (of any, for null) is still loading.
		private static bool IsAcquiring(string placementId) {
			return s_activeInterstitialAdUnits.Exists(unit => (placementId == null || unit.PlacementId == placementId)
				&& (unit.currentState == AdUnit.AdUnitState.AcquiringData || unit.currentState == AdUnit.AdUnitState.AcquiringAsset));
		}

		private void SetState(AdManagerState state) {
			currentState = state;
			if(StateChanged != null) {
				StateChanged();
			}
		}
	}
}
