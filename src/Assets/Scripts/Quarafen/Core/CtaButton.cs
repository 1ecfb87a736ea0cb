using UnityEngine;

namespace Quarafen.Internal {
	// The call to action shown over a video with a click-through: looked at and pressed, it reports the
	// click, sends the platform notification with the link, and shows the notification effect. Once.
	public class CtaButton : MonoBehaviour {
		private bool m_lookedAt;
		private bool m_clicked;

		public InterstitialAdUnit AdUnit { get; set; }

		public void OnLookAt() {
			m_lookedAt = true;
		}

		public void OnLookAway() {
			m_lookedAt = false;
		}

		void Update() {
			if(!m_lookedAt || m_clicked || AdUnit == null || !Input.GetButtonDown("Fire1")) {
				return;
			}
			m_clicked = true;

			RemoteConnectionManager.SubmitRemoteEvent(new CallToActionEvent(AdUnit.info));
			if(AdUnit.info.vastAdData != null) {
				RemoteConnectionManager.SubmitVastEvent(new VastClickTrackingEvent(AdUnit.info.vastAdData));
			}
			PlatformServices.SendNotification(AdUnit.ctaTitle, AdUnit.ctaDescription, AdUnit.ctaUrl);

			CtaNotification notification = FindObjectOfType<CtaNotification>();
			if(notification != null) {
				notification.Activate(transform.position);
			}
		}
	}
}
