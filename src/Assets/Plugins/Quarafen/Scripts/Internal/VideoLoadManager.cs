/*
 * Starts video downloads through a BackgroundLoad and reports them as events from Update. The
 * loader callbacks only record state, and Update turns that state into progress, completion and
 * error events. The loader is created in Awake, so LoadFromUrl depends on Awake having run first.
 */
using System.Collections.Generic;

namespace Quarafen.Internal {
    public class VideoLoadManager : DependentSingleton<VideoLoadManager> {
        private BackgroundLoad _loader = null;
        private bool loadInProgress = false;
        private bool _pendingVideoLoadError = false;
        private List<string> _pendingVideoLoadCompleteEvents = new List<string>();

        public event VideoLoadProgressHandler OnVideoLoadProgress;

        public event VideoLoadCompleteHandler OnVideoLoadComplete;

        public event GenericHandler OnVideoLoadError;

        void Awake() {
            _loader = new BackgroundLoad();
        }

        void Update() {
            if (loadInProgress) {
                // Progress is raised only while strictly between 0 and 1, so the start and finish
                // are not reported here.
                if (_loader.loadProgress > 0.0 && _loader.loadProgress < 1.0) {
                    if (OnVideoLoadProgress != null) {
                        OnVideoLoadProgress(_loader.bytesReceived, _loader.totalBytesToReceive);
                    }
                }
            }

            if (_pendingVideoLoadCompleteEvents.Count > 0) {
                if (OnVideoLoadComplete != null) {
                    // At most one completion event is raised per frame, in the order the loads
                    // completed.
                    OnVideoLoadComplete(_pendingVideoLoadCompleteEvents[0]);
                }
                // The entry is removed even when nobody is subscribed, so that completion is lost.
                _pendingVideoLoadCompleteEvents.RemoveAt(0);
            }

            if (_pendingVideoLoadError) {
                if (OnVideoLoadError != null) {
                    OnVideoLoadError();
                }
                _pendingVideoLoadError = false;
            }
        }

        public void LoadFromUrl(string videoUrl) {
            // The flag is set before starting, so a callback that clears it is not overwritten
            // afterwards.
            loadInProgress = true;
            _loader.StartLoad(videoUrl, HandleLoadComplete, HandleLoadError);
        }

        void HandleLoadComplete(string fileLocation) {
            loadInProgress = false;
            // The loader is stopped as soon as a file location arrives.
            _loader.Stop();
            _pendingVideoLoadCompleteEvents.Add(fileLocation);
        }

        void HandleLoadError() {
            loadInProgress = false;
            _pendingVideoLoadError = true;
        }
    }
}
