/*
 * Builds the JSON bodies for remote events and picks the endpoint suffix each one is posted to. A
 * caller reads destinationUrlSuffix and Json. Json serializes the QuarafenJson.RemoteEvent that
 * CreateJson builds. CreateJson is a chain: each override calls base first and then fills its own
 * fields. RemoteEventData sets eventType, AdUnitEvent adds the ad unit identifiers, and the leaf
 * classes add timeMeasured or placementId. Each concrete event mostly differs only in its
 * EventType string and its suffix.
 */
namespace Quarafen.Internal
{
    /// <summary>
    /// Used to send remote events to server.
    /// </summary>
    public abstract class RemoteEventData
    {
        public abstract string destinationUrlSuffix { get; }

        /// <summary>
        /// Copied into eventType. It is the only thing that tells apart events posted to the same
        /// suffix.
        /// </summary>
        protected abstract string EventType { get; }

        /// <summary>
        /// Rebuilt and reserialized on every read. Public fields changed after construction show up
        /// in later reads.
        /// </summary>
        public string Json { get { return UnityEngine.JsonUtility.ToJson(CreateJson()); } }

        /// <summary>
        /// Root of the CreateJson chain. Every override shown calls base before adding fields, so
        /// eventType is always filled.
        /// </summary>
        protected virtual QuarafenJson.RemoteEvent CreateJson()
        {
            return new QuarafenJson.RemoteEvent() {eventType = EventType,};
        }
    }

    /// <summary>
    /// Specifies that an event occurred with a placement.
    /// </summary>
    public abstract class PlacementEvent : RemoteEventData
    {
        public string placementId;

        public PlacementEvent(string placementId)
        {
            this.placementId = placementId;
        }
    }

    /// <summary>
    /// Specifies that an event occurred with an ad unit.
    /// </summary>
    public abstract class AdUnitEvent : RemoteEventData
    {
        public AdUnitInfo adUnitData;

        public AdUnitEvent(AdUnitInfo data)
        {
            adUnitData = data;
        }

        /// <summary>
        /// Every ad-unit event carries the ad unit's placement, ad type, ad id, request id and VAST
        /// flag. adUnitData must be non-null by the time Json is read, or this throws.
        /// </summary>
        protected override QuarafenJson.RemoteEvent CreateJson()
        {
            var reJson = base.CreateJson();
            reJson.placementId = adUnitData.placementId;
            reJson.adType = adUnitData.adTypeString;
            reJson.adId = adUnitData.adId;
            reJson.requestId = adUnitData.requestId;
            reJson.vast = adUnitData.isVast;

            return reJson;
        }
    }

    /// <summary>
    /// Specifies events relayed to the /usage endpoint.
    /// </summary>
    public abstract class UsageEvent : RemoteEventData
    {
        /// <summary>
        /// CreateJson writes this into timeMeasured. The constructor docs reserve -1 for "no data".
        /// </summary>
        public float timeElapsed;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timeElapsed"> Amount of time elapsed. Use -1 to not send this data.</param>
        public UsageEvent(float timeElapsed)
        {
            this.timeElapsed = timeElapsed;
        }

        public override string destinationUrlSuffix {
            get { return "/usage"; }
        }

        protected override QuarafenJson.RemoteEvent CreateJson()
        {
            var reJson = base.CreateJson();
            reJson.timeMeasured = timeElapsed;
            return reJson;
        }
    }

    /// <summary>
    /// Specifies events relayed to the /impression endpoint.
    /// </summary>
    public abstract class TrackingEvent : AdUnitEvent
    {
        /// <summary>
        /// Adds nothing to AdUnitEvent. Each subclass sets its own suffix: "/impression" for
        /// impressions and quartiles, "/cta" for call to action.
        /// </summary>
        protected TrackingEvent(AdUnitInfo data) : base(data) { }
    }

    /// <summary>
    /// Specifies events relayed to the /analytics endpoint.
    /// </summary>
    public abstract class AnalyticsEvent : AdUnitEvent
    {
        protected AnalyticsEvent(AdUnitInfo data) : base(data) { }

        public override string destinationUrlSuffix
        {
            get { return "/analytics"; }
        }
    }

    #region Analytics Events

    public class EnterViewEvent : AnalyticsEvent
    {
        public EnterViewEvent(AdUnitInfo data) : base(data) {}

        protected override string EventType { get { return "EnterView"; } }
    }

    public class LeaveViewEvent : AnalyticsEvent
    {
        /// <summary>
        /// The -1 initializer is always replaced by the constructor argument.
        /// Object3dPlacementTracker passes seconds summed from Time.deltaTime.
        /// </summary>
        public float timeInView = -1f;

        public LeaveViewEvent(AdUnitInfo data, float timeInView) : base(data)
        {
            this.timeInView = timeInView;
        }

        protected override string EventType { get { return "LeaveView";} }

        /// <summary>
        /// Reuses timeMeasured, the same field UsageEvent uses for elapsed time, to carry seconds
        /// spent in view.
        /// </summary>
        protected override QuarafenJson.RemoteEvent CreateJson()
        {
            var reJson = base.CreateJson();
            reJson.timeMeasured = timeInView;
            return reJson;
        }
    }

    /// <summary>
    /// The four quartile events share ad-unit fields and the "/impression" suffix with
    /// ImpressionEvent. Only their eventType values differ.
    /// </summary>
    public class FirstQuartileViewedEvent : TrackingEvent
    {
        public FirstQuartileViewedEvent(AdUnitInfo data) : base(data) { }

        public override string destinationUrlSuffix
        {
            get { return "/impression"; }
        }

        protected override string EventType { get { return "DisplayFirstQuartile"; } }
    }

    public class SecondQuartileViewedEvent : TrackingEvent
    {
        public SecondQuartileViewedEvent(AdUnitInfo data) : base(data) { }

        public override string destinationUrlSuffix
        {
            get { return "/impression"; }
        }

        protected override string EventType { get { return "DisplaySecondQuartile"; } }
    }

    public class ThirdQuartileViewedEvent : TrackingEvent
    {
        public ThirdQuartileViewedEvent(AdUnitInfo data) : base(data) { }

        public override string destinationUrlSuffix
        {
            get { return "/impression"; }
        }

        protected override string EventType { get { return "DisplayThirdQuartile"; } }
    }

    public class FourthQuartileViewedEvent : TrackingEvent
    {
        public FourthQuartileViewedEvent(AdUnitInfo data) : base(data) { }

        public override string destinationUrlSuffix
        {
            get { return "/impression"; }
        }

        protected override string EventType { get { return "DisplayFourthQuartile"; } }
    }

    public class EnterGazeEvent : AnalyticsEvent
    {
        public EnterGazeEvent(AdUnitInfo data) : base(data) {}

        protected override string EventType { get { return "StartGaze"; } }
    }

    public class LeaveGazeEvent : AnalyticsEvent
    {
        public float timeInGaze = -1f;

        public LeaveGazeEvent(AdUnitInfo data, float timeInGaze) : base(data)
        {
            this.timeInGaze = timeInGaze;
        }

        protected override string EventType { get { return "EndGaze"; } }

        /// <summary>
        /// Sends the gaze duration through timeMeasured, the same way LeaveViewEvent sends its view
        /// duration.
        /// </summary>
        protected override QuarafenJson.RemoteEvent CreateJson()
        {
            var reJson = base.CreateJson();
            reJson.timeMeasured = timeInGaze;
            return reJson;
        }
    }

    #endregion

    #region Usage Events

    /// <summary>
    /// All four session events post to "/usage" with timeMeasured set from the constructor
    /// argument. They differ only in EventType.
    /// </summary>
    public class BeginSessionEvent : UsageEvent
    {
        public BeginSessionEvent(float timeElapsed) : base(timeElapsed){}

        protected override string EventType { get { return "BeginSession"; } }
    }

    public class PauseSessionEvent : UsageEvent
    {
        public PauseSessionEvent(float timeElapsed) : base(timeElapsed) { }

        protected override string EventType { get { return "PauseSession"; } }
    }

    public class ResumeSessionEvent : UsageEvent
    {
        public ResumeSessionEvent(float timeElapsed) : base(timeElapsed) { }

        protected override string EventType { get { return "ResumeSession"; } }
    }

    public class EndSessionEvent : UsageEvent
    {
        public EndSessionEvent(float timeElapsed) : base(timeElapsed) { }

        protected override string EventType { get { return "EndSession"; } }
    }

    #endregion

    #region Tracking Events

    /// <summary>
    /// The only event that carries a placement without an ad unit. Object3dPlacementTracker sends
    /// it before any ad unit is assigned.
    /// </summary>
    public class RequestEvent : PlacementEvent
    {
        public RequestEvent(string placementId) : base(placementId)
        {
            this.placementId = placementId;
        }

        public override string destinationUrlSuffix
        {
            get { return "/request"; }
        }

        protected override string EventType
        {
            get { return "Request"; }
        }

        /// <summary>
        /// Only eventType and placementId are set. The ad-unit fields stay at their defaults in the
        /// JSON.
        /// </summary>
        protected override QuarafenJson.RemoteEvent CreateJson()
        {
            var json = base.CreateJson();
            json.placementId = placementId;
            return json;
        }
    }

    /// <summary>
    /// Object3dPlacementTracker sends this at most once per tracking cycle, on the first frame the
    /// ad unit is gazed at.
    /// </summary>
    public class ImpressionEvent : TrackingEvent
    {
        public ImpressionEvent(AdUnitInfo info) : base(info) { }

        public override string destinationUrlSuffix
        {
            get { return "/impression"; }
        }

        protected override string EventType { get { return "Impression"; } }
    }

    public class CallToActionEvent : TrackingEvent
    {
        public CallToActionEvent(AdUnitInfo data) : base(data) { }

        public override string destinationUrlSuffix { get { return "/cta"; } }
         
        protected override string EventType { get { return "CallToAction"; } }
    }

    #endregion
}
