using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quarafen.Internal {
	// The SDK's root, kept across scenes: it validates with the ad server, keeps the placements and
	// their ad units, loads video units one at a time and hands a ready unit to the placement of its id.
	// 3D placements may not overlap; each id has a queue of its units, loading or ready.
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
		private static List<Transform> s_object3dPlacements = new List<Transform>();
		private static Dictionary<string, List<Object3dAdUnit>> s_object3dAdUnits = new Dictionary<string, List<Object3dAdUnit>>();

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

		// Refuses a 3D placement whose box overlaps the box of another live one.
		public static bool TryRegisterObject3dPlacement(Transform placement) {
			s_object3dPlacements.RemoveAll(other => other == null);
			foreach(Transform other in s_object3dPlacements) {
				if(other != placement && Overlap(other, placement)) {
					return false;
				}
			}
			if(!s_object3dPlacements.Contains(placement)) {
				s_object3dPlacements.Add(placement);
			}
			return true;
		}

		// Hands the placement a ready unit of its id, else starts loading one, unless one is loading already:
		// that one goes to this placement when it is ready.
		public static void RequestNextObject3dAdUnit(PlacementAccessor accessor) {
			List<Object3dAdUnit> units;
			if(!s_object3dAdUnits.TryGetValue(accessor.placementId, out units)) {
				units = s_object3dAdUnits[accessor.placementId] = new List<Object3dAdUnit>();
			}
			units.RemoveAll(unit => unit.currentState == AdUnit.AdUnitState.Error);

			Object3dAdUnit ready = units.Find(unit => unit.currentState == AdUnit.AdUnitState.Ready);
			Object3dAdUnit loading = units.Find(unit => unit.currentState != AdUnit.AdUnitState.Ready);
			if(ready != null) {
				accessor.HandleAdUnitReady(ready);
			}
			else if(loading != null) {
				loading.PlacementInScene = accessor;
			}
			else {
				units.Add(new Object3dAdUnit(accessor));
			}
		}

		public static void DequeueObject3dAdUnit(string placementId, Object3dAdUnit adUnit) {
			List<Object3dAdUnit> units;
			if(s_object3dAdUnits.TryGetValue(placementId, out units)) {
				units.Remove(adUnit);
			}
		}

		private static bool Overlap(Transform a, Transform b) {
			Vector3 distance = a.position - b.position;
			Vector3 reach = (a.localScale + b.localScale) * 0.5f;
			return Mathf.Abs(distance.x) < reach.x && Mathf.Abs(distance.y) < reach.y && Mathf.Abs(distance.z) < reach.z;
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
