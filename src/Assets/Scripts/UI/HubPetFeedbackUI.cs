using UnityEngine;

// Shows over the pet the need that makes it refuse the player; nothing is drawn here, so it is logged.
public class HubPetFeedbackUI : MonoBehaviour
{
	public enum Type
	{
		HUNGER,
		HAPPINESS,
		ENERGY,
		HEALTH
	}

	private static HubPetFeedbackUI m_instance = null;

	public static HubPetFeedbackUI instance
	{
		get
		{
			return m_instance;
		}
	}

	public void Awake()
	{
		m_instance = this;
	}

	public void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	public void Show(Type type)
	{
		Debug.LogFormat("HubPetFeedbackUI: {0}", type);
	}
}
