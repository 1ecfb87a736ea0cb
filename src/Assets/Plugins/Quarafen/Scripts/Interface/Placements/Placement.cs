/*
 * Makes a subclass wait until the shared AdManager reaches the Validated state before it sets
 * itself up. On Start it checks the ID and sets the layer. It then either runs the subclass setup
 * at once, gives up on a fatal state, or subscribes to StateChanged and waits, first starting the
 * manager if it is uninitialized. The subscription is dropped once Validated or FatalError
 * arrives, or when the object is destroyed. Subclasses pass out an accessor that pairs this
 * placement with its ready and deactivate callbacks, and raise AssetReady through OnAssetReady.
 */
using UnityEngine;
using Quarafen.Internal;

namespace Quarafen.Interface
{
	/// <summary>
	/// Base class for ad placements.
	/// </summary>
	public abstract class Placement : MonoBehaviour
	{
		/// <summary>
		/// An event that is invoked when the placement is ready to log ad impressions.
		/// </summary>
		public event GenericHandler AssetReady;

		/// <summary>
		/// The placement identifier.
		/// </summary>
		public string placementId;

		/// <summary>
		/// Calls Initialize().
		/// </summary>
		private void Start()
		{
			Initialize();
		}

		private void OnDestroy()
		{
			// Unsubscribing is skipped when no AdManager instance exists.
			if (AdManager.Instance != null)
			{
				AdManager.Instance.StateChanged -= HandleAdManagerStateChange;
			}
		}

		/// <summary>
		/// Readies the placement for ad placement.
		/// </summary>
		protected virtual void Initialize()
		{
			if (string.IsNullOrEmpty(placementId))
			{
				QuarafenLogger.LogWarning("No placement ID was specificed. Please ensure that your placements all have IDs and try again.");
				gameObject.SetActive(false);
				return;
			}

			gameObject.layer = AdManager.QuarafenLayer;

			// After starting an uninitialized manager, control falls through to subscribe and wait
			// for a later state.
			if (AdManager.Instance.currentState == AdManager.AdManagerState.Uninitialized)
			{
				AdManager.Instance.Initialize();
			} else if (AdManager.Instance.currentState == AdManager.AdManagerState.Validated)
			{
				HandleAdManagerValidated();
				// Returns early so no handler is subscribed when setup has already run.
				return;
			} else if (AdManager.Instance.currentState == AdManager.AdManagerState.FatalError)
			{
				QuarafenLogger.LogWarning("A Placement has been created, but the AdManager is in a fatal state.");
				return;
			}

			AdManager.Instance.StateChanged += HandleAdManagerStateChange;
		}

		protected abstract void HandleAdManagerValidated();

		protected PlacementAccessor ToAccessor()
		{
			return new PlacementAccessor(this, HandleAdUnitReady, DeactivatePlacement);
		}

		protected void DeactivatePlacement()
		{
            gameObject.SetActive(false);
        }

		private void HandleAdManagerStateChange()
		{
			if (AdManager.Instance.currentState == AdManager.AdManagerState.Validated)
			{
				HandleAdManagerValidated();
			}
			else if (AdManager.Instance.currentState == AdManager.AdManagerState.FatalError)
			{
				DeactivatePlacement();
			} else
			{
				// Other states keep the subscription so a later Validated or FatalError is still
				// handled.
				return;
			}

			AdManager.Instance.StateChanged -= HandleAdManagerStateChange;
		}

		protected abstract void HandleAdUnitReady(AdUnit adUnit);

		protected void OnAssetReady()
		{
			if(AssetReady != null)
			{
				AssetReady();
			}
		}
	}
}
