/*
 * WebClient callbacks run off the main thread and only push an action onto m_mainThread; Update
 * then runs these actions, so ad units, AdManager and Unity objects are touched from the main
 * thread alone. Validate comes first because it sets m_baseUrl, which ad requests and events are
 * built on. Events wait in m_events, and m_sending keeps one of them in flight at a time; each
 * completion starts the next.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace Quarafen.Internal {
	// Talks to the ad server: validation (with the gaze thresholds it sets), ad requests, 3D asset downloads,
	// and the measurement events, sent one at a time in the order submitted. Answers arrive on other threads
	// and are handed to the main thread.
	public class RemoteConnectionManager : DependentSingleton<RemoteConnectionManager> {
		/// <summary>
		/// With a body the event is POSTed as JSON, and without one it is fetched with GET, as VAST
		/// pixels are. The description is only logged.
		/// </summary>
		private class Request {
			public string url;
			public string body;
			public string description;
		}

		// The smallest size on screen, in pixels, and the least alignment of the gaze with a 3D ad for it to count as looked at.
		public static float gazeMinSize;
		public static float gazeMinDotProduct;

		private string m_baseUrl;
		/// <summary>
		/// This queue is concurrent because WebClient threads write to it while Update drains it.
		/// </summary>
		private ConcurrentQueue<Action> m_mainThread = new ConcurrentQueue<Action>();
		private Queue<Request> m_events = new Queue<Request>();
		/// <summary>
		/// Set while a request is in flight, and cleared in that request's completion on the main
		/// thread.
		/// </summary>
		private bool m_sending;

		void Update() {
			Action action;
			// The loop drains until the queue is empty, so an action queued during it also runs
			// this frame.
			while(m_mainThread.TryDequeue(out action)) {
				action();
			}
		}

		public void Validate(string baseUrl, Action<bool> done) {
			// A base ending in one or more slashes gives the same m_baseUrl as one without them,
			// and null becomes empty.
			m_baseUrl = (baseUrl ?? string.Empty).TrimEnd('/');
			Get(m_baseUrl + "/validate", (answer, error) => {
				if(error == null) {
					QuarafenJson.Validation validation = JsonUtility.FromJson<QuarafenJson.Validation>(QuarafenUtils.ConvertDashToCamelCase(answer));
					gazeMinSize = validation.gazeMinSize;
					gazeMinDotProduct = validation.gazeMinDotProduct;
				}
				// On failure the gaze thresholds keep their earlier values.
				done(error == null);
			});
		}

		public void SubmitAdUnitDataRequest(AdUnit adUnit) {
			Get(m_baseUrl + "/ad?placementId=" + Uri.EscapeDataString(adUnit.PlacementId), (answer, error) => {
				if(error != null) {
					// The unit gets null info first, and only then does Drop check its state.
					adUnit.LoadData(null);
					Drop(adUnit);
					return;
				}
				QuarafenJson.AdUnitData data = JsonUtility.FromJson<QuarafenJson.AdUnitData>(QuarafenUtils.ConvertDashToCamelCase(answer));
				AdUnitInfo info = new AdUnitInfo(ParsePlacementType(data.placementType), data.placementId, data.adType, data.adId, data.requestId,
					data.resourceUrl, data.clickThroughUrl, TimeSpan.FromSeconds(data.duration), data.vast);
				if(!info.isVast) {
					LoadData(adUnit, info);
					return;
				}
				// A VAST ad: its video, title, click-through and pixels are in the document the server points at.
				Get(info.resourceUrl, (vast, vastError) => {
					if(vastError == null) {
						info.vastAdData.Parse(vast);
					}
					// If the VAST document fails to load, the unit gets null info, as it does when
					// the ad request fails.
					LoadData(adUnit, vastError == null ? info : null);
				});
			});
		}

		// Downloads a 3D ad's asset bundle and hands on its model, or null if either fails.
		public void SubmitPrefabDownload(string adId, string url, Action<GameObject> done) {
			WebClient client = new WebClient();
			client.DownloadDataCompleted += (sender, args) => m_mainThread.Enqueue(() => {
				client.Dispose();
				if(args.Error != null) {
					QuarafenLogger.LogWarning("Unable to download the asset at " + url + ": " + args.Error.Message);
					done(null);
					return;
				}
				// Unload(false) releases the bundle but keeps the model already loaded from it.
				AssetBundle bundle = AssetBundle.LoadFromMemory(args.Result);
				GameObject model = bundle != null ? bundle.LoadAsset<GameObject>(adId) : null;
				if(bundle != null) {
					bundle.Unload(false);
				}
				done(model);
			});
			client.DownloadDataAsync(new Uri(url));
		}

		public static void SubmitRemoteEvent(RemoteEventData remoteEvent) {
			Instance.Enqueue(new Request { url = Instance.m_baseUrl + remoteEvent.destinationUrlSuffix, body = remoteEvent.Json, description = "event " + remoteEvent.destinationUrlSuffix + " " + remoteEvent.Json });
		}

		public static void SubmitVastEvent(IVastEvent vastEvent) {
			foreach(string url in vastEvent.trackingUrls) {
				Instance.Enqueue(new Request { url = url, description = "VAST pixel " + url });
			}
		}

		private void LoadData(AdUnit adUnit, AdUnitInfo info) {
			adUnit.LoadData(info);
			Drop(adUnit);
		}

		// A unit the server gave nothing for is forgotten.
		private static void Drop(AdUnit adUnit) {
			// This runs after LoadData. A unit that has left AcquiringData stays registered, and
			// one still in that state is removed from AdManager's interstitial or 3D lists.
			if(adUnit.currentState == AdUnit.AdUnitState.AcquiringData && adUnit is InterstitialAdUnit) {
				AdManager.UnregisterInterstitialAdUnit((InterstitialAdUnit)adUnit);
			}
			else if(adUnit.currentState == AdUnit.AdUnitState.AcquiringData && adUnit is Object3dAdUnit) {
				AdManager.DequeueObject3dAdUnit(adUnit.PlacementId, (Object3dAdUnit)adUnit);
			}
		}

		private static PlacementType ParsePlacementType(string s) {
			switch(s) {
			case "interstitial": return PlacementType.Interstitial;
			case "object3d": return PlacementType.Object3d;
			default: return PlacementType.None;
			}
		}

		private void Enqueue(Request request) {
			// Any request made before Validate sets a base URL is discarded, VAST pixels included.
			if(string.IsNullOrEmpty(m_baseUrl)) {
				return;
			}
			m_events.Enqueue(request);
			SendNext();
		}

		private void SendNext() {
			if(m_sending || m_events.Count == 0) {
				return;
			}
			m_sending = true;
			Request request = m_events.Dequeue();
			QuarafenLogger.LogDebug(request.description);

			WebClient client = new WebClient();
			// Success and failure both reach the main thread, where the client is disposed,
			// m_sending is cleared and the next event starts, so a failed send does not stall the
			// queue.
			Action<Exception> sent = error => m_mainThread.Enqueue(() => {
				if(error != null) {
					QuarafenLogger.LogWarning("Unable to send " + request.description + ": " + error.Message);
				}
				client.Dispose();
				m_sending = false;
				SendNext();
			});
			try {
				if(request.body != null) {
					client.Headers[HttpRequestHeader.ContentType] = "application/json";
					client.UploadStringCompleted += (sender, args) => sent(args.Error);
					client.UploadStringAsync(new Uri(request.url), "POST", request.body);
				}
				else {
					client.DownloadDataCompleted += (sender, args) => sent(args.Error);
					client.DownloadDataAsync(new Uri(request.url));
				}
			}
			catch(Exception e) {
				// A failure thrown at once, such as a malformed URI, goes through the same
				// completion path.
				sent(e);
			}
		}

		private void Get(string url, Action<string, Exception> done) {
			WebClient client = new WebClient();
			client.DownloadStringCompleted += (sender, args) => m_mainThread.Enqueue(() => {
				client.Dispose();
				done(args.Error == null ? args.Result : null, args.Error);
			});
			try {
				client.DownloadStringAsync(new Uri(url));
			}
			catch(Exception e) {
				// A failure thrown at once is also queued, so done always runs from Update and
				// never inside the caller.
				m_mainThread.Enqueue(() => done(null, e));
			}
		}
	}
}
