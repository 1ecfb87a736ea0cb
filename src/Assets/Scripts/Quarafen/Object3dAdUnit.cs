/*
 * An ad unit for 3D object placements. The constructor takes the placement id from the accessor
 * and starts the data request. LoadData accepts only Object3d info, then downloads a prefab by
 * adId and resourceUrl. The download callback stores the prefab and enters Ready, which hands the
 * unit to the accessor, or enters Error if the prefab is null.
 */
using System;
using UnityEngine;

namespace Quarafen.Internal {
	[Serializable]
	public class Object3dAdUnit : AdUnit {
		protected GameObject _prefab;

		public PlacementAccessor PlacementInScene { get; set; }
		public GameObject Prefab { get { return _prefab; } }

		public Object3dAdUnit(PlacementAccessor placementAccessor) {
			PlacementInScene = placementAccessor;
			_placementId = placementAccessor.placement.placementId;
			Initialize();
		}

		public override void LoadData(AdUnitInfo data) {
			// Rejected data leaves the unit in AcquiringData with no info and no asset request.
			if(data == null || data.placementType != PlacementType.Object3d) {
				QuarafenLogger.LogWarning("Invalid configuration for placement (ID: " + PlacementId + "). Check the placement ID to ensure it matches a 3DObject ID and try again.");
				return;
			}

			info = data;
			SetState(AdUnitState.AcquiringAsset);
		}

		protected override void AcquireAsset() {
			RemoteConnectionManager.Instance.SubmitPrefabDownload(info.adId, info.resourceUrl, LoadPrefab);
		}

		private void LoadPrefab(GameObject prefab) {
			if(prefab != null) {
				QuarafenLogger.LogInfo("Asset bundle loaded for placement: " + PlacementId);
				_prefab = prefab;

				SetState(AdUnitState.Ready);
			}
			else {
				QuarafenLogger.LogError("Acquired asset came back null");

				SetState(AdUnitState.Error);
			}
		}

		protected override void HandleReady() {
			PlacementInScene.HandleAdUnitReady(this);
		}
	}
}
