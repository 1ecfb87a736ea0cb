/*
 * Watches one placement each frame and submits remote events from what the main camera can see and
 * aim at. Initialize must run first. It builds a trigger box and enables Update. After that,
 * StartTrackingAdUnit and EndTrackingAdUnit switch between filled and unfilled modes. While
 * unfilled, the first gaze at the trigger sends a RequestEvent. While filled, edge detection on
 * visibility and gaze sends enter and leave events with accumulated seconds, plus one request and
 * one impression per cycle. OnApplicationQuit and OnDestroy flush open intervals, with a flag so
 * they don't both send.
 */
using UnityEngine;

namespace Quarafen.Internal
{
    /// <summary>
    /// Tracks a placement which handles an object3d.
    /// Contains references to the ad unit being displayed as well as the remote event data.
    /// To be added to GameObjects containing 3d ad assets.
    /// </summary>
	public class Object3dPlacementTracker : MonoBehaviour 
	{
        /// <summary>
        /// A null value means unfilled mode. Update, OnDestroy and OnApplicationQuit all branch on
        /// it.
        /// </summary>
        [SerializeField] [HideInInspector]
        protected AdUnitInfo info;

        private string placementId;

        private bool isReady;

        private float timeInView;

        private float timeInGaze;

        private Renderer[] renderers;

        /// <summary>
        /// Set by OnApplicationQuit so the OnDestroy that follows during shutdown doesn't resend
        /// the same leave events.
        /// </summary>
        private bool applicationIsQuitting;

        /// <summary>
        /// A latch reset only by EndTrackingAdUnit. A request sent while unfilled is not repeated
        /// when an ad unit is later tracked.
        /// </summary>
        private bool hasBeenRequested;

        private bool hasBeenImpressed;

        private GameObject unfilledTrigger;
        private Collider unfilledCollider;

        private Collider trackerCollider;

        /// <summary>
        /// Last frame's results. Comparing them with this frame's results produces the enter and
        /// leave edges.
        /// </summary>
        private bool wasLastVisible;
        private bool wasLastGazed;

        private float unfilledMaxDistance;
        private float adUnitMaxDistance;

        private Transform contentContainer;

        public void Initialize(string placementId,Transform contentContainer)
        {
            this.placementId = placementId;
            this.contentContainer = contentContainer;

            unfilledTrigger = new GameObject("UnfilledTrigger");
            unfilledTrigger.layer = AdManager.QuarafenLayer;
            unfilledTrigger.transform.SetParent(contentContainer);
            unfilledTrigger.transform.localPosition = Vector3.zero;
            unfilledTrigger.transform.localScale = Vector3.one;
            unfilledCollider = unfilledTrigger.AddComponent<BoxCollider>();
            unfilledCollider.isTrigger = true;

            // The trigger's larger world-space x/y extent sets how far away the unfilled placement
            // can still count as gazed.
            var triggerSize = Mathf.Max(unfilledCollider.bounds.size.x,unfilledCollider.bounds.size.y);
            unfilledMaxDistance = GetMaxDistance(RemoteConnectionManager.gazeMinSize, triggerSize);

            isReady = true;
        }

        public void StartTrackingAdUnit(AdUnitInfo data,Renderer[] renderers,Collider trackerCollider)
        {
            info = data;
            this.renderers = renderers;
            this.trackerCollider = trackerCollider;
            wasLastVisible = false;
            wasLastGazed = false;
            timeInGaze = 0f;
            timeInView = 0f;

            // Uses the largest single-axis world extent across all renderers. For example, bounds
            // of 2×0.5×3 and 1×1×1 give 3. An empty array gives 0, so the max distance is 0.
            var maxSize = 0f;
            foreach(var renderer in renderers)
            {
                var size = Mathf.Max(renderer.bounds.size.x,renderer.bounds.size.y);
                size = Mathf.Max(size,renderer.bounds.size.z);
                if(size > maxSize)
                {
                    maxSize = size;
                }
            }
            adUnitMaxDistance = GetMaxDistance(RemoteConnectionManager.gazeMinSize, maxSize);

            //Disable collider so we can get accurate raycast hits when gazing
            unfilledTrigger.SetActive(false);
        }

        /// <summary>
        /// Clears everything without submitting events. Re-enabling the trigger brings unfilled
        /// gaze detection back.
        /// </summary>
        public void EndTrackingAdUnit()
        {
            info = null;
            trackerCollider = null;
            renderers = null;
            unfilledTrigger.SetActive(true);
            wasLastVisible = false;
            wasLastGazed = false;
            timeInGaze = 0f;
            timeInView = 0f;
            hasBeenRequested = false;
            hasBeenImpressed = false;
        }

        private void OnDestroy()
        {
            // With no ad unit there are no open view or gaze intervals to close.
            if(applicationIsQuitting || info == null)
            {
                return;
            }

            if(wasLastVisible)
            {
                RemoteConnectionManager.SubmitRemoteEvent(new LeaveViewEvent(info,timeInView));
            }

            if(wasLastGazed)
            {
                RemoteConnectionManager.SubmitRemoteEvent(new LeaveGazeEvent(info,timeInGaze));
            }
        }

        private void OnApplicationQuit()
        {
            if(info == null)
            {
                return;
            }

            applicationIsQuitting = true;

            if(wasLastVisible)
            {
                RemoteConnectionManager.SubmitRemoteEvent(new LeaveViewEvent(info,timeInView));
            }

            if(wasLastGazed)
            {
                RemoteConnectionManager.SubmitRemoteEvent(new LeaveGazeEvent(info,timeInGaze));
            }
        }

        private void Update()
        {
            // While the container is inactive, nothing accumulates and no leave events are sent.
            // The intervals resume from their previous state.
            if(!isReady || !contentContainer.gameObject.activeInHierarchy)
            {
                return;
            }
            

            //Handle logic for unfilled impressions
            if(info == null)
            {
                // In unfilled mode visibility is not required. Only distance, aim and the raycast
                // against the trigger collider decide the gaze.
                var isGazed = IsGazed(false,unfilledMaxDistance,unfilledCollider);

                // Sends only on a not-gazed to gazed edge, and at most once until
                // EndTrackingAdUnit.
                if(isGazed && !wasLastGazed && !hasBeenRequested)
                {
                    hasBeenRequested = true;
                    RemoteConnectionManager.SubmitRemoteEvent(new RequestEvent(placementId));
                }

                wasLastGazed = isGazed;
            }
            //Handle logic for filled impressions
            else
            {
                var isVisible = IsVisible();
                if(isVisible)
                {
                    if(wasLastVisible)
                    {
                        // Time is added only on frames that follow a visible frame. Entering
                        // resets it to 0, so at 0.02 s per frame, three visible frames report
                        // 0.04.
                        timeInView += Time.deltaTime;
                    }
                    else
                    {
                        timeInView = 0;
                        RemoteConnectionManager.SubmitRemoteEvent(new EnterViewEvent(info));
                    }
                }
                else
                {
                    if(wasLastVisible)
                    {
                        RemoteConnectionManager.SubmitRemoteEvent(new LeaveViewEvent(info,timeInView));
                    }
                }
                wasLastVisible = isVisible;

                // IsGazed checks wasLastVisible, which was just set from this frame's IsVisible.
                // So gaze requires visibility in the same frame.
                var isGazed = IsGazed(true,adUnitMaxDistance,trackerCollider);
                if(isGazed)
                {
                    if(wasLastGazed)
                    {
                        timeInGaze += Time.deltaTime;
                    }
                    else
                    {
                        timeInGaze = 0f;
                        // On the first gazed frame, events are sent in order: RequestEvent if
                        // still pending, ImpressionEvent once per cycle, then EnterGazeEvent.
                        if(!hasBeenRequested)
                        {
                            hasBeenRequested = true;
                            RemoteConnectionManager.SubmitRemoteEvent(new RequestEvent(placementId));
                        }

                        if(!hasBeenImpressed)
                        {
                            hasBeenImpressed = true;
                            RemoteConnectionManager.SubmitRemoteEvent(new ImpressionEvent(info));
                        }

                        RemoteConnectionManager.SubmitRemoteEvent(new EnterGazeEvent(info));
                    }
                }
                else
                {
                    if(wasLastGazed)
                    {
                        RemoteConnectionManager.SubmitRemoteEvent(new LeaveGazeEvent(info,timeInGaze));
                    }
                }
                wasLastGazed = isGazed;

            }
        }



        private bool IsVisible()
        {
            // An empty renderer array counts as never visible, so filled-mode gaze can never
            // begin.
            if(renderers.Length == 0)
            {
                return false;
            }

            foreach(var renderer in renderers)
            {
                if(renderer == null)
                {
                    //OnDestroy doesn't get called sometimes when unloading the scene, so we need to handle this
                    QuarafenLogger.LogWarning("Ad unit renderer is missing. This is expected if the current scene is being unloaded.");
                    // Clearing isReady stops Update until Initialize runs again.
                    isReady = false;
                    return false;
                }

                // One visible renderer is enough. Renderer.isVisible is true if any camera renders
                // it.
                if(renderer.isVisible)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsGazed(bool requireVisibility, float maxDistance, Collider target)
        {
            if(requireVisibility && !wasLastVisible)
            {
                return false;
            }

            // Requires a camera tagged MainCamera. GetMaxDistance reads the same camera's field of
            // view.
            var head = Camera.main.transform;
            var headPos = head.position;
            
            var vecToTarget = target.transform.position - head.position;
            var distanceToTarget = Vector3.Distance(target.transform.position, headPos);

            if(distanceToTarget > maxDistance)
            {
                return false;
            }

            var headForward = head.forward;
            // Aim is measured toward this GameObject's position, while distance and the ray use
            // the target collider's transform.
            var centerToTarget = gameObject.transform.position - head.position;
            centerToTarget = centerToTarget.normalized;

            var dot = Vector3.Dot(headForward,centerToTarget);
            // The dot product of two unit vectors is the cosine of the angle between them. A
            // threshold of 0.9 accepts about 25.8° off center.
            if(dot < RemoteConnectionManager.gazeMinDotProduct)
            {
                return false;
            }


            RaycastHit hit;
            // The ray stops at the target's pivot distance. Any other collider hit first blocks
            // the gaze.
            if(Physics.Raycast(headPos,vecToTarget,out hit,distanceToTarget))
            {
                if(hit.collider == target)
                {
                    return true;
                }

                return false; 
            }

            QuarafenLogger.LogError("Expected raycast to hit a collider for " + gameObject.name);
            return false;
        }

        private float GetMaxDistance(float pixelSize, float diameter)
        {
            var screenHeight = (float)Screen.height;

            // Uses a small-angle estimate: an object of width d at distance D covers about
            // d·Rad2Deg/D degrees, which is that fraction of the vertical FOV times screen height
            // in pixels. Solving for pixelSize gives the distance. For example, d=1, height 1080,
            // pixelSize 100 and FOV 60 give 1·57.3·1080/6000 ≈ 10.3 units.
            return diameter * Mathf.Rad2Deg * screenHeight  / (pixelSize * Camera.main.fieldOfView);
        }
    }

}
