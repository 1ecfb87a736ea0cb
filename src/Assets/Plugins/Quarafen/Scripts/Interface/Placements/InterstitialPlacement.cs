using Quarafen.Internal;
using UnityEngine.SceneManagement;

namespace Quarafen.Interface
{
	/// <summary>
	/// An ad placement for interstitials (full-screen video advertisements).
	/// </summary>
	public class InterstitialPlacement : Placement
	{
		/// <summary>
		/// Whether or not a video has been loaded and is ready to play.
		/// </summary>
		/// <value><c>true</c> if video is ready; otherwise, <c>false</c>.</value>
		public bool VideoIsReady
		{
			get
			{
				// A held unit is not reported ready until the manager has reached Validated.
				if(AdManager.Instance.currentState != AdManager.AdManagerState.Validated)
				{
					return false;
				}

				if (loadedAdUnit == null)
				{
					return false;
				}

				return true;
			}
		}

		private PlacementAccessor accessor;
		private InterstitialAdUnit loadedAdUnit;

		/// <summary>
		/// Initialises the placement.
		/// </summary>
		protected override void HandleAdManagerValidated()
		{
			accessor = ToAccessor();
			AdManager.RegisterInterstitialPlacement(accessor);
		}

		/// <summary>
		/// Handles the ad unit ready.
		/// Here the placement is informed that an ad unit has been put into the queue
		/// and is ready if there is no loaded ad unit. 
		/// </summary>
		/// <param name="adUnit">The ad unit that is ready.</param>
		protected override void HandleAdUnitReady(AdUnit adUnit)
		{
			// Only the first ready unit is taken and dequeued; later ones stay in the manager's
			// queue until this one is played. OnAssetReady fires for every ready unit either way.
			if(loadedAdUnit == null)
			{
				loadedAdUnit = (InterstitialAdUnit)adUnit;
                AdManager.DequeueInterstitialAdUnit(placementId);
			}

			OnAssetReady();
		}

		/// <summary>
		/// Plays the video.
		/// </summary>
		/// <param name="returningSceneName">The name of the Unity Scene to which to return after the video is finished.</param>
		public void PlayVideo(string returningSceneName = "")
		{
			//In the ad player scene already
			if(SceneManager.GetActiveScene().name == "QuarafenPlayer")
			{
				QuarafenLogger.LogWarning("Unable to play video, as there is currently a video in progress. Please ensure that the video has finished by checking VideoIsPlaying or by subscribing to OnVideoFinishedPlaying.");
				return;
			}

			// Only an empty string falls back to the active scene; null is not equal to
			// string.Empty and is passed through unchanged.
			var returnSceneName = returningSceneName == string.Empty ? SceneManager.GetActiveScene().name : returningSceneName;

			// The request event is sent before the load attempt, so it is submitted even when the
			// player scene fails to load.
			RemoteConnectionManager.SubmitRemoteEvent(new RequestEvent(placementId));

			if (AdManager.Instance.TryLoadPlayerScene(placementId, loadedAdUnit, returnSceneName))
			{
				// The unit is released only on a successful load; on failure it stays held so
				// PlayVideo can be retried.
				loadedAdUnit = null;
			}
		}

		/// <summary>
		/// Enqueues a new video to the placement.
		/// </summary>
		public void EnqueueVideo()
		{
            AdManager.TryEnqueueInterstitialAdUnit(placementId);
		}
	}
}
