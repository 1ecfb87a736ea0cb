using UnityEngine;
using System.Collections.Generic;

// AnalyticsLoggerBase.
// Generic base class for event loggers.
public abstract class AnalyticsLoggerBase : MonoBehaviour
{
	// Abstract/interface methods.
	public abstract void ReportEvent(string eventID, IDictionary<string, object> parameters);

	// Public methods.
	public virtual void Init()
	{

	}
}

// AnalyticsManager.
// Central manager for analytics events.
public class AnalyticsManager : ManagerBase
{
	// Cached variables.
	private AnalyticsLoggerBase[] m_loggers;
    private static AnalyticsManager m_instance;

    // Properties.
    /// <summary>
    /// Gets the one and only instance of the manager.
    /// </summary>
    /// <value>The instance.</value>
    public static AnalyticsManager instance
    {
        get
        {
            return m_instance;
        }
    }
	
	public void Awake ()
	{
        if(m_instance == null)
        {
            m_instance = this;
        }
    }

    // Public methods.
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public override void Init()
	{
        m_loggers = GetComponentsInChildren<AnalyticsLoggerBase>();

		if(m_loggers != null)
		{
			for(int i = 0; i < m_loggers.Length; ++i)
			{
				m_loggers[i].Init();
			}
		}
	}

	/// <summary>
	/// Register an event with the analytics service.
	/// </summary>
	/// <param name="eventID">Event identifier.</param>
	/// <param name="parameters">Parameters.</param>
	public void ReportEvent(string eventID, IDictionary<string, object> parameters = null)
	{
		if(m_loggers == null)
		{
			return;
		}

		for(int i = 0; i < m_loggers.Length; ++i)
		{
			m_loggers[i].ReportEvent(eventID, parameters);
		}
	}

	/// <summary>
	/// Register an event with the analytics service.
	/// </summary>
	/// <param name="eventID">Event identifier.</param>
	/// <param name="key">The key for the parameter.</param>
	/// <param name="value">The parameter.</param>
	public void ReportEvent(string eventID, string key, object value)
	{
		ReportEvent(eventID, new Dictionary<string, object>() { { key, value } });
	}

	/// <summary>
	/// Register an event with the analytics service.
	/// </summary>
	/// <param name="eventID">Event identifier.</param>
	/// <param name="key0">The key for the first parameter.</param>
	/// <param name="param0">The first parameter.</param>
	/// <param name="key1">The key for the second parameter.</param>
	/// <param name="param1">The second parameter.</param>
	public void ReportEvent(string eventID, string key0, object param0, string key1, object param1)
	{
		ReportEvent(eventID, new Dictionary<string, object>() { { key0, param0 }, { key1, param1 } });
	}

	/// <summary>
	/// Register an event with the analytics service.
	/// </summary>
	/// <param name="eventID">Event identifier.</param>
	/// <param name="key0">The key for the first parameter.</param>
	/// <param name="param0">The first parameter.</param>
	/// <param name="key1">The key for the second parameter.</param>
	/// <param name="param1">The second parameter.</param>
	/// <param name="key2">The key for the third parameter.</param>
	/// <param name="param2">The third parameter.</param>
	public void ReportEvent(string eventID, string key0, object param0, string key1, object param1, string key2, object param2)
    {
        ReportEvent(eventID, new Dictionary<string, object>() { { key0, param0 }, { key1, param1 }, { key2, param2 } });
    }
}
