/*
 * Casts a ray each frame along this transform's forward axis and tracks which collider it hits.
 * When the hit object changes, the new object's CtaButton, if it has one, gets OnLookAt. The
 * previously hit button gets OnLookAway once the ray leaves it. OnLookAt for the new target runs
 * before OnLookAway for the old one.
 */
using UnityEngine;

namespace Quarafen.Internal {
    public class GazeSelector : MonoBehaviour {
        private GameObject currentlySelectedGo;
        private CtaButton currentlySelectedButton;

        void Update() {
            // These copies of the previous frame's selection are kept so the exit check at the end
            // can compare against the new one.
            GameObject lastSelectedGo = currentlySelectedGo;
            CtaButton lastSelectedButton = currentlySelectedButton;

            RaycastHit hit;
            bool didHit = Physics.Raycast(transform.position, transform.forward, out hit);

            if (didHit) {
                currentlySelectedGo = hit.collider.gameObject;
                // Re-running GetComponent only when the hit object changes means OnLookAt fires
                // once per entry, not every frame.
                if (currentlySelectedGo != lastSelectedGo) {
                    currentlySelectedButton = hit.collider.gameObject.GetComponent<CtaButton>();
                    if (currentlySelectedButton != null) {
                        currentlySelectedButton.OnLookAt();
                    }
                }
            }
            else {
                currentlySelectedGo = null;
                currentlySelectedButton = null;
            }

            // This covers both cases: the ray now hits nothing, or it hits a different object.
            if ((lastSelectedGo != null) && (lastSelectedGo != currentlySelectedGo) && (lastSelectedButton != null)) {
                lastSelectedButton.OnLookAway();
            }
        }
    }
}
