/*
 * Plays a downloaded ad video on a renderer's material and reports viewing progress through static
 * quartile events. The abstract base holds shared state, fades the material in from black, and
 * keeps a user pause across app pauses. MoviePlayerAndroid drives an Android MediaPlayer that
 * draws into a surface from the OculusMediaSurface plugin. Awake sets up the plugin and an
 * external texture, and InitializeMovie starts playback one frame later. Update polls the position
 * to raise the first three quartiles, the Java completion listener raises the last, and OnDestroy
 * shuts the surface down and releases the player.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System;

namespace Quarafen.Internal {
	public abstract class MoviePlayer : MonoBehaviour, IMoviePlayer {
		/// <summary>
		/// Static, so every subscriber hears events from whichever player instance raises them.
		/// </summary>
		public static event GenericHandler OnFirstQuarterCompleted;
		public static event GenericHandler OnSecondQuarterCompleted;
		public static event GenericHandler OnThirdQuarterCompleted;
		public static event GenericHandler OnVideoCompleted;

		protected string mediaFullPath = string.Empty;
		protected const float FADE_TIME = 3;

		//for ordering of messages from unity
		protected enum MediaSurfaceEventType {
			Initialize,
			Shutdown,
			Update,
			Max_EventType
		};

		protected enum QuartileEvent {
			FirstQuartile,
			SecondQuartile,
			ThirdQuartile,
			FourthQuartile
		}

		protected bool startedVideo = false;
		protected float duration;
		protected bool firstQuarter = false;
		protected bool secondQuarter = false;
		protected bool thirdQuarter = false;
		protected bool videoPausedBeforeAppPause = false;
		protected float elapsedFadeTime = 0.0f;
		public bool videoPaused = false;
		protected Renderer mediaRenderer;


		public virtual void InitializeMovie(string fileLocation, float duration) {}
		public virtual void Rewind() {}
		public virtual void SetPaused(bool wasPaused) {}

		/// <summary>
		/// Each event is checked for null because it may have no subscribers.
		/// </summary>
		protected static void DispatchQuartileEvent(QuartileEvent quartileEvent) {
			switch(quartileEvent) {
			case QuartileEvent.FirstQuartile:
				if(OnFirstQuarterCompleted != null)
					OnFirstQuarterCompleted();
				break;
			case QuartileEvent.SecondQuartile:
				if(OnSecondQuarterCompleted != null)
					OnSecondQuarterCompleted();
				break;
			case QuartileEvent.ThirdQuartile:
				if(OnThirdQuarterCompleted != null)
					OnThirdQuarterCompleted();
				break;
			case QuartileEvent.FourthQuartile:
				if(OnVideoCompleted != null)
					OnVideoCompleted();
				else
					QuarafenLogger.LogWarning("Unable to resolve video completion. Please ensure that the specified returning scene is valid.");
				break;
			}
		}

		/// <summary>
		/// Lerps the colour from black to white over FADE_TIME seconds; at 1.5 s it is mid grey.
		/// elapsedFadeTime is never reset, so a second run returns at once.
		/// </summary>
		protected IEnumerator FadeMovieTextureIn() {
			while(elapsedFadeTime < FADE_TIME) {
				elapsedFadeTime += Time.deltaTime;
				mediaRenderer.sharedMaterial.color = Color.Lerp(Color.black, Color.white, elapsedFadeTime / FADE_TIME);
				yield return null;
			}
		}

		/// <summary>
		/// If the video was playing when the app paused, it is paused and then resumed when the app
		/// returns. If the user had already paused it, the flag stays true and both calls are
		/// skipped, so the video stays paused.
		/// </summary>
		private void OnApplicationPause(bool appWasPaused) {
			if(appWasPaused)
				videoPausedBeforeAppPause = videoPaused;
			if(!videoPausedBeforeAppPause)
				SetPaused(appWasPaused);
		}
	}

	public class MoviePlayerAndroid : MoviePlayer {
		#region Plugin functions
		//linking to plugin functions
		[DllImport("OculusMediaSurface")]
		private static extern void OVR_Media_Surface_Init();
		[DllImport("OculusMediaSurface")]
		private static extern void OVR_Media_Surface_SetEventBase(int eventBase);
		[DllImport("OculusMediaSurface")]
		private static extern System.IntPtr OVR_Media_Surface_GetObject();
		[DllImport("OculusMediaSurface")]
		private static extern System.IntPtr OVR_Media_Surface_GetNativeTexture();
		[DllImport("OculusMediaSurface")]
		private static extern void OVR_Media_Surface_SetTextureParms(int texWidth, int texHeight);
		#endregion

		#region Private members
		private static int _eventBase = 0;
		private Texture2D nativeTexture;
		private AndroidJavaObject mediaPlayer;
		private IntPtr nativeTexId = IntPtr.Zero;
		private int textureWidth = 2880;
		private int textureHeight = 1440;
		#endregion

		/// <summary>
		/// Implements Java's MediaPlayer.OnCompletionListener, so onCompletion must keep its Java
		/// method name to be called.
		/// </summary>
		public class CompletionCallback : AndroidJavaProxy {
			public CompletionCallback() : base("android.media.MediaPlayer$OnCompletionListener") { }

			void onCompletion(AndroidJavaObject mp) {
				DispatchQuartileEvent(QuartileEvent.FourthQuartile);
			}
		}

		/// <summary>
		/// The setter also passes the value to the plugin, so the plugin and IssuePluginEvent use
		/// the same event base.
		/// </summary>
		public static int eventBase {
			get { return _eventBase; }
			set {
				_eventBase = value;
				OVR_Media_Surface_SetEventBase(_eventBase);
			}
		}

		//called on initialization, before initialize movie
		void Awake() {
			OVR_Media_Surface_Init();
			mediaRenderer = GetComponent<Renderer>();
			// Created with a null pointer as a placeholder. Update swaps in the plugin's real
			// texture once the plugin returns its pointer.
			nativeTexture = Texture2D.CreateExternalTexture(textureWidth, textureHeight, TextureFormat.RGBA32, true, false, IntPtr.Zero);
			IssuePluginEvent(MediaSurfaceEventType.Initialize);
		}

		private static void IssuePluginEvent(MediaSurfaceEventType eventType) {
			// The event ID is the enum's ordinal plus eventBase; with a base of 0, Update is sent
			// as 2.
			GL.IssuePluginEvent((int)(eventType) + eventBase);
		}

		//initializes the video
		private AndroidJavaObject StartVideoPlayerOnTextureId(int texWidth, int texHeight, string mediaPath) {
			QuarafenLogger.LogDeveloper("MoviePlayer: StartVideoPlayerOnTextureId");
			OVR_Media_Surface_SetTextureParms(texWidth, texHeight);
			IntPtr androidSurface = OVR_Media_Surface_GetObject();
			AndroidJavaObject mediaPlayer = new AndroidJavaObject("android/media/MediaPlayer");

			// setSurface is called through raw JNI because the surface is only available as a
			// native pointer.
			IntPtr setSurfaceMethod = AndroidJNI.GetMethodID(mediaPlayer.GetRawClass(), "setSurface", "(Landroid/view/Surface;)V");
			jvalue[] args = new jvalue[1];
			args[0] = new jvalue(); args[0].l = androidSurface;
			AndroidJNI.CallVoidMethod(mediaPlayer.GetRawObject(), setSurfaceMethod, args);

			try {
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject appContext = jo.Call<AndroidJavaObject>("getApplicationContext");

				JavaHelper.SetMediaSource(appContext, mediaPlayer, mediaPath);

				// Android's MediaPlayer must be prepared before start is called.
				mediaPlayer.Call("prepare");
				mediaPlayer.Call("setLooping", false);

				// start player
				mediaPlayer.Call("start");

				// add completion listener
				mediaPlayer.Call("setOnCompletionListener", new CompletionCallback());

				// Stored in milliseconds, the same unit getCurrentPosition returns, so Update can
				// compare them directly.
				duration = mediaPlayer.Call<int>("getDuration");
			}
			catch(Exception e) {
				QuarafenLogger.LogError("Failed to start mediaPlayer with message " + e.Message);
				// Clearing the flag stops Update from polling a player that failed to start.
				startedVideo = false;
			}

			return mediaPlayer;
		}

		//called by ad launcher, movie file location is given
		public override void InitializeMovie(string fileLocation, float duration) {
			QuarafenLogger.LogDebug("Movie player attempting to initialize movie at location: " + fileLocation);
			mediaFullPath = fileLocation;
			StartCoroutine(DelayedStartVideo());
		}
		IEnumerator DelayedStartVideo() {
			// Playback waits one frame after InitializeMovie; the startedVideo flag stops a second
			// start.
			yield return null;

			//start video player
			if(!startedVideo) {
				QuarafenLogger.LogDeveloper("Delayed start video");
				startedVideo = true;
				mediaPlayer = StartVideoPlayerOnTextureId(textureWidth, textureHeight, mediaFullPath);
				mediaRenderer.material.mainTexture = nativeTexture;
				StartCoroutine(FadeMovieTextureIn());
			}
		}

		//while video is playing
		void Update() {
			// While paused, no texture updates or quartile checks run.
			if(!videoPaused) {
				var ptr = OVR_Media_Surface_GetNativeTexture();
				if(ptr != nativeTexId) {
					nativeTexId = ptr;
					nativeTexture.UpdateExternalTexture(ptr);
				}

				//make render thread event to update surface
				IssuePluginEvent(MediaSurfaceEventType.Update);

				if(startedVideo) {
					int position = mediaPlayer.Call<int>("getCurrentPosition");
					// Because of the else-if, at most one quartile fires per frame. With a 20000
					// ms duration, a position of 5001 fires the first quartile once.
					if(position > 0.25f * duration && !firstQuarter) {
						DispatchQuartileEvent(QuartileEvent.FirstQuartile);
						firstQuarter = true;
					}
					else if(position > 0.50f * duration && !secondQuarter) {
						DispatchQuartileEvent(QuartileEvent.SecondQuartile);
						secondQuarter = true;
					}
					else if(position > 0.75f * duration && !thirdQuarter) {
						DispatchQuartileEvent(QuartileEvent.ThirdQuartile);
						thirdQuarter = true;
					}
				}
			}
		}

		public override void Rewind() {
			if(mediaPlayer != null) {
				try {
					mediaPlayer.Call("seekTo", 0);
				}
				catch(Exception e) {
					QuarafenLogger.LogError("Failed to stop mediaPlayer with message " + e.Message);
				}
			}
		}

		public override void SetPaused(bool wasPaused) {
			Debug.Log("SetPaused: " + wasPaused);
			if(mediaPlayer != null) {
				// videoPaused changes only when a player exists.
				videoPaused = wasPaused;
				try {
					mediaPlayer.Call(videoPaused ? "pause" : "start");
				} catch(Exception e) {
					Debug.Log("Failed to start/pause mediaPlayer with message " + e.Message);
				}
			}
		}

		void OnDestroy() {
			QuarafenLogger.LogDebug("Shutting down video");

			//make render thread event to shutdown surface
			IssuePluginEvent(MediaSurfaceEventType.Shutdown);

			if(mediaPlayer != null) {
				mediaPlayer.Call("stop");
				mediaPlayer.Call("release");
				mediaPlayer = null;
			}
		}
	}

	/// <summary>
	/// Adds no overrides, so InitializeMovie, Rewind and SetPaused do nothing here.
	/// </summary>
	public class MoviePlayerWindows : MoviePlayer {}
}
