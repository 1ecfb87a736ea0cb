using UnityEngine;
using UnityEngine.Rendering;
using Quarafen.Internal;

namespace Quarafen.Interface
{
	/// <summary>
	/// An ad placement for 3d objects.
	/// </summary>
	public class Object3dPlacement : Placement
	{
		/// <summary>
		/// The color of the object's gizmo within the Unity Editor.
		/// </summary>
		public Color color = Color.cyan;

		/// <summary>
		/// The preview of the ad.
		/// </summary>
		public Mesh gizmoMesh;

		/// <summary>
		/// The alignment of the 3d ad unit within the placement (relative).
		/// </summary>
		public Object3dAlignment modelAlignment;

		/// <summary>
		/// Whether or not the ad unit should start hidden when created.
		/// </summary>
		public bool startHidden;

		private bool _isHidden;

		/// <summary>
		/// Whether or not the contents of the placement are hidden.
		/// </summary>
		public bool IsHidden
		{
			get
			{
				return _isHidden;
			}
			set
			{
				// Needs contentContainer, which HandleAdManagerValidated creates.
				contentContainer.gameObject.SetActive(!value);
				_isHidden = value;
			}
		}

		/// <summary>
		/// A container that holds the local content of the placement.
		/// </summary>
		[SerializeField]
		private Transform contentContainer;

		private PlacementAccessor accessor;
		private Object3dAdUnit loadedAdUnit;

		private GameObject activeAdUnitModel;

		private Object3dPlacementTracker tracker;

		/// <summary>
		/// Initializes the placement.
		/// </summary>
		protected override void Initialize()
		{
			// A container and tracker left from an earlier setup are destroyed so validation
			// builds a fresh pair.
			if (contentContainer != null)
			{
				Destroy(contentContainer.gameObject);
				Destroy(tracker);
			}

			base.Initialize();
		}

		/// <summary>
		/// Initializes the placement.
		/// </summary>
		protected override void HandleAdManagerValidated()
		{
			// A rejected placement is disabled before any container, tracker or accessor is set
			// up.
			if(!AdManager.TryRegisterObject3dPlacement(transform))
			{
				gameObject.SetActive(false);
				QuarafenLogger.LogWarning("An Object3dPlacement has been positioned too close to another placement and has been disabled");
				return;
			}

			contentContainer = new GameObject().transform;
			contentContainer.gameObject.layer = AdManager.QuarafenLayer;

			contentContainer.SetParent(transform);
			contentContainer.localPosition = Vector3.zero;
			contentContainer.localScale = Vector3.one;

			contentContainer.name = "Contents";

			// Writes the field directly because the container's active state is set on the next
			// line.
			_isHidden = startHidden;
			contentContainer.gameObject.SetActive(!_isHidden);

			tracker = gameObject.AddComponent<Object3dPlacementTracker>();
			tracker.Initialize(placementId, contentContainer);

			accessor = ToAccessor();

			AdManager.RequestNextObject3dAdUnit(accessor);
		}

		/// <summary>
		/// Revolves the advertisement.
		/// </summary>
		public void RevolveAd()
		{
			// Clearing loadedAdUnit first lets the next ready unit be activated in
			// HandleAdUnitReady. PrefetchNextAd leaves it set, so the fetched unit only waits in
			// the queue.
			TryDeactivateCurrentAdUnit();

			AdManager.RequestNextObject3dAdUnit(accessor);
		}

		/// <summary>
		/// Prefetches the next ad unit in the queue, but does not revolve yet.
		/// </summary>
		public void PrefetchNextAd()
		{
			AdManager.RequestNextObject3dAdUnit(accessor);
		}

		/// <summary>
		/// Handles the ad unit ready.
		/// Here the placement is informed that an ad unit has been put into the queue
		/// and is ready if there is no loaded ad unit. 
		/// </summary>
		/// <param name="adUnit">The ad unit that is ready.</param>
		protected override void HandleAdUnitReady(AdUnit adUnit)
		{
			// Only one unit is shown at a time; later ready units stay queued until RevolveAd
			// clears this one.
			if (loadedAdUnit == null)
			{
				loadedAdUnit = (Object3dAdUnit)adUnit;
                AdManager.DequeueObject3dAdUnit(placementId, loadedAdUnit);
                ActivateAdUnit(loadedAdUnit);
			}

			OnAssetReady();
		}

		/// <summary>
		/// Activates the ad unit.
		/// </summary>
		/// <param name="adUnit">Ad unit.</param>
		private void ActivateAdUnit(Object3dAdUnit adUnit)
		{
			activeAdUnitModel = Object.Instantiate(adUnit.Prefab);
			activeAdUnitModel.layer = AdManager.QuarafenLayer;

			var rendererGameObjs = activeAdUnitModel.GetComponentsInChildren<Renderer>();

			// A default Bounds is a zero box at the origin; hasBounds seeds the union with the
			// first mesh so the origin is not wrongly included.
			var bounds = new Bounds();
			var hasBounds = false;
			foreach (Renderer renderer in rendererGameObjs)
			{
				var gameObj = renderer.gameObject;

				var meshFilter = gameObj.GetComponent<MeshFilter>();
				var sharedMesh = renderer is SkinnedMeshRenderer ? ((SkinnedMeshRenderer)renderer).sharedMesh : meshFilter != null ? meshFilter.sharedMesh : null;

				if (sharedMesh == null)
				{
					QuarafenLogger.LogError(string.Format("[{0}] has null sharedMesh for gameObject [{1}]", adUnit.Prefab.name, gameObj.name));
					continue;
				}

				foreach (var material in renderer.materials)
				{
					// renderer.materials returns per-renderer instances;
					// TryDeactivateCurrentAdUnit destroys them.
					material.shader = Shader.Find("Legacy Shaders/Diffuse");
				}

				var assetBounds = sharedMesh.bounds;

				if (hasBounds)
				{
					bounds.Encapsulate(assetBounds);
				}
				else
				{
					bounds = assetBounds;
					hasBounds = true;
				}

				// A zero-size mesh is still folded into the bounds; it is only logged.
				if ((assetBounds.max - assetBounds.min).magnitude <= Mathf.Epsilon)
				{
					QuarafenLogger.LogError(string.Format("[{0}] has mesh [{1}] with no bounds! Check asset.", adUnit.Prefab.name, gameObj.name));
				}
			}

			var trackerScale = tracker.transform.localScale;
			var assetSize = bounds.max - bounds.min;
			// The smallest ratio gives one uniform scale that fits every axis inside the tracker
			// box. Example: tracker (2,2,2), asset (4,1,1) gives min(0.5,2,2) = 0.5.
			var minimumScaleValue = Mathf.Min(new float[] { trackerScale.x / assetSize.x, trackerScale.y / assetSize.y, trackerScale.z / assetSize.z });

			// Requires the prefab to contain at least one Renderer; the first found hosts the
			// collider and anchors alignment.
			var rootMeshGameObj = rendererGameObjs[0].gameObject;

			activeAdUnitModel.transform.localScale = new Vector3(minimumScaleValue, minimumScaleValue, minimumScaleValue);

			SetModelAlignment(rootMeshGameObj.transform, bounds, minimumScaleValue);

			// Parenting happens after world positioning; SetParent keeps the world pose by
			// default.
			activeAdUnitModel.transform.SetParent(contentContainer);

			var boxCollider = rootMeshGameObj.AddComponent<BoxCollider>();
			boxCollider.isTrigger = true;
			// The bounds are mesh-local, so the collider is sized in the root mesh's own space.
			boxCollider.center = bounds.center;
			boxCollider.size = bounds.size;

			tracker.StartTrackingAdUnit(adUnit.info, rendererGameObjs, boxCollider);

			activeAdUnitModel.SetActive(true);
		}

		/// <summary>
		/// Sets the model alignment.
		/// </summary>
		/// <param name="rootMeshTransform">Root mesh transform.</param>
		/// <param name="assetBounds">Asset bounds.</param>
		/// <param name="minimumScaleValue">The minimum scale value used to adjust the model after any single dimension hits its limit.</param>
		private void SetModelAlignment(Transform rootMeshTransform, Bounds assetBounds, float minimumScaleValue)
		{
			// Moves the scaled bounds centre onto the tracker. The parent walk runs before
			// SetParent, so it stops at the instantiated model's root.
			var targetAdUnitPosition = -assetBounds.center * minimumScaleValue;

			for (Transform t = rootMeshTransform.parent; t != null; t = t.parent)
			{
				targetAdUnitPosition -= t.localPosition * minimumScaleValue;
			}

			var targetRotationPosition = Vector3.zero;
			var targetPosition = Vector3.zero;

			switch (modelAlignment)
			{
				case Object3dAlignment.Bottom:
					// Example: tracker y scale 2, extents.y 0.5 at scale 1 gives offset 0.5, so
					// the model's base meets the box bottom.
					var heightOffsetFromCenter = (tracker.transform.localScale.y * 0.5f) - (assetBounds.extents.y * minimumScaleValue);
					targetPosition = tracker.transform.position + targetAdUnitPosition - (tracker.transform.up * heightOffsetFromCenter);
					targetRotationPosition = tracker.transform.position - (tracker.transform.up * heightOffsetFromCenter);
					break;
				default:
					targetPosition = tracker.transform.position + targetAdUnitPosition;
					targetRotationPosition = tracker.transform.position;
					break;
			}

			float angle;
			Vector3 axis;

			// The model is placed unrotated, then turned about the pivot by the tracker's
			// rotation.
			tracker.transform.rotation.ToAngleAxis(out angle, out axis);

			activeAdUnitModel.transform.position = targetPosition;
			activeAdUnitModel.transform.RotateAround(targetRotationPosition, axis, angle);
		}

		/// <summary>
		/// Deactivates the current ad unit if there is one.
		/// </summary>
		private void TryDeactivateCurrentAdUnit()
		{
			if(activeAdUnitModel != null)
			{
				foreach (var renderer in activeAdUnitModel.GetComponentsInChildren<Renderer>(true))
				{
					foreach (var material in renderer.materials)
					{
						Destroy(material);
					}
				}
				Destroy(activeAdUnitModel);
				activeAdUnitModel = null;
			}

			// Tracking ends even when no model was active.
			tracker.EndTrackingAdUnit();

			loadedAdUnit = null;
		}

		/// <summary>
		/// Draws a Gizmo representation of the placement within the Unity Editor.
		/// </summary>
		private void OnDrawGizmos()
		{
			Gizmos.color = color;
			if (gizmoMesh != null)
			{
                Gizmos.DrawMesh(gizmoMesh, transform.position, transform.rotation, transform.localScale);
            } else
			{
				Gizmos.DrawWireCube(transform.position, transform.localScale);
			}
		}
	}
}
