using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

// UnityAnalyticsLogger.
// Logger for the Unity Analytics service.
public class UnityAnalyticsLogger : AnalyticsLoggerBase
{
	// Public methods.
	public override void ReportEvent(string eventID, IDictionary<string, object> parameters)
	{
		Analytics.CustomEvent(eventID, parameters);
	}
}
