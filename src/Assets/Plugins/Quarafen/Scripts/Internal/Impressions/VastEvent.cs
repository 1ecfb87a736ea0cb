using System.Collections.Generic;
using Quarafen;

namespace Quarafen.Internal
{
    /// <summary>
    /// Base for VAST tracking events. Each subclass only supplies its event type, and the tracking
    /// URLs for that type are resolved once, at construction.
    /// </summary>
    public abstract class VastTrackingEvent : IVastEvent
    {
        List<string> _trackingUrls;

        public abstract VastEventType trackingEventType {get;}
            
        /// <summary>
        /// This reads the abstract trackingEventType before any derived constructor body runs.
        /// Overrides must therefore return a constant and must not depend on fields that the
        /// subclass sets itself.
        /// </summary>
        public VastTrackingEvent(VastAdDataCollection vastAdData)
        {
            // The lookup happens here, so later changes to the collection's mapping for this type
            // are not picked up by an event that already exists.
            _trackingUrls = vastAdData.trackingUrlsByType[trackingEventType]; 
            // This logs when the event object is created, not when its URLs are requested.
            QuarafenLogger.LogDeveloper(string.Format("Dispatching VAST Event {0}", trackingEventType));
        }

        /// <summary>
        /// Returns the stored list reference, so any change a caller makes affects this event's
        /// URLs.
        /// </summary>
        public List<string> trackingUrls {
            get { return _trackingUrls; }
        }              
    }

    /// <summary>
    /// <c>VastImpressionEvent</c> is associated with <Impression> elements and notifies when an
    /// Impression event occurs.
    /// </summary>
    public class VastImpressionEvent : VastTrackingEvent
    {
        public VastImpressionEvent(VastAdDataCollection vastAdData) : base(vastAdData) {}

        /// <summary>
        /// Each override returns a fixed enum value because the base constructor calls this getter
        /// before the subclass is initialised.
        /// </summary>
        public override VastEventType trackingEventType {get{return VastEventType.Impression;}}
    }

    /// <summary>
    /// <c>VastClickTrackingEvent</c> is similar to ClickThrough, as its associated with the
    /// <ClickThrough> element.  It notifies when the end user has initiated a click-through action.
    /// </summary> 
    public class VastClickTrackingEvent : VastTrackingEvent
    {
        public VastClickTrackingEvent(VastAdDataCollection vastAdData) : base(vastAdData) {}

        public override VastEventType trackingEventType {get{return VastEventType.ClickTracking;}}
    }
       
    /// <summary>
    /// <c>VastErrorEvent</c> is associated with the <Error> element and notifies when an Error event 
    /// occurs.
    /// </summary>
    public class VastErrorEvent : VastTrackingEvent
    {
        public VastErrorEvent(VastAdDataCollection vastAdData) : base(vastAdData) {}

        public override VastEventType trackingEventType {get{return VastEventType.Error;}}
    }

    /// <summary>
    /// <c>VastCreativeViewEvent</c> is a companion event to the <CreativeView> element which
    /// is fired after the individual creative has rendered for the first time.
    /// </summary> 
    public class VastCreativeViewEvent : VastTrackingEvent
    {
        public VastCreativeViewEvent(VastAdDataCollection vastAdData) : base(vastAdData) {}

        public override VastEventType trackingEventType {get{return VastEventType.CreativeView;}}
    }

    /// <summary>
    /// <c>VastStartEvent</c> notifies when the video starts playing.  As such, it corresponds
    /// to the optional <TrackingEvents> "start" element.
    /// </summary> 
    public class VastStartEvent : VastTrackingEvent
    {
        public VastStartEvent(VastAdDataCollection vastAdData) : base(vastAdData) {}

        public override VastEventType trackingEventType {get{return VastEventType.Start;}}
    }
        
    /// <summary>
    /// <c>VastMidPointEvent</c> notifies when the midpoint of the ad is reached.  As such, it
    /// corresponds to the optional <TrackingEvents> "midpoint" element.
    /// </summary>   
    public class VastMidPointEvent : VastTrackingEvent
    {
        public VastMidPointEvent(VastAdDataCollection vastAdData) : base(vastAdData) {}

        public override VastEventType trackingEventType {get{return VastEventType.Midpoint;}}
    }

    /// <summary>
    /// <c>VastFirstQuartileEvent</c> notifies when the first quartile of the ad is reached.  As 
    /// such, it corresponds to the optional <TrackingEvents> "firstQuartile" element.
    /// </summary>   
    public class VastFirstQuartileEvent : VastTrackingEvent
    {
        public VastFirstQuartileEvent(VastAdDataCollection vastAdData) : base(vastAdData) {}

        public override VastEventType trackingEventType {get{return VastEventType.FirstQuartile;}}
    }

    /// <summary>
    /// <c>VastSecondQuartileEvent</c> notifies when the second quartile of the ad is reached.  As 
    /// such, it corresponds to the optional <TrackingEvents> "secondQuartile" element.
    /// </summary>   
    public class VastSecondQuartileEvent : VastTrackingEvent
    {
        public VastSecondQuartileEvent(VastAdDataCollection vastAdData) : base(vastAdData) {}

        public override VastEventType trackingEventType {get{return VastEventType.SecondQuartile;}}
    }

    /// <summary>
    /// <c>VastThirdQuartile</c>notifies when the third quartile of the ad is reached.  As 
    /// such, it corresponds to the optional <TrackingEvents> "thirdQuartile" element.
    /// </summary>   
    public class VastThirdQuartileEvent : VastTrackingEvent
    {
        public VastThirdQuartileEvent(VastAdDataCollection vastAdData) : base(vastAdData) {}

        public override VastEventType trackingEventType {get{return VastEventType.ThirdQuartile;}}
    }

    /// <summary>
    /// <c>VastFourthQuartile</c>notifies when the fourth quartile of the ad is reached.  As 
    /// such, it corresponds to the optional <TrackingEvents> "fourthQuartile" element.
    /// </summary>   
    public class VastFourthQuartileEvent : VastTrackingEvent
    {
        public VastFourthQuartileEvent(VastAdDataCollection vastAdData) : base(vastAdData) {}

        public override VastEventType trackingEventType {get{return VastEventType.FourthQuartile;}}
    }

    /// <summary>
    /// <c>VastCompleteEvent</c> notifies when the ad is completed.  As such, it corresponds to
    /// the optional <TrackingEvents> "complete" element.
    /// </summary> 
    public class VastCompleteEvent : VastTrackingEvent
    {
        public VastCompleteEvent(VastAdDataCollection vastAdData) : base(vastAdData) {}

        public override VastEventType trackingEventType {get{return VastEventType.Complete;}}
    }

}
