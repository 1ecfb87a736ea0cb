using UnityEngine;
using System.Collections.Generic;

// ConsoleAnalyticsLogger.
// Debug class.
public class ConsoleAnalyticsLogger : AnalyticsLoggerBase
{
	// Public methods.
	public override void ReportEvent(string eventID, IDictionary<string, object> parameters)
	{
		// No-op.
	}
}
