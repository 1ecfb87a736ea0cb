/*
 * Initializes every ManagerBase found in the loaded scenes, one per frame in Update, after Init
 * has collected them. The loader can poll done and progress meanwhile.
 */
using UnityEngine;

// Initializes every manager of the boot scene in turn, one a frame, while the loader waits.
public class InitializationManager : MonoBehaviour
{
	private static InitializationManager m_instance = null;

	private ManagerBase[] m_managers;
	private int m_current;

	public static InitializationManager instance
	{
		get { return m_instance; }
	}

	public void Awake()
	{
		// Only the first instance becomes the shared one; a later copy stays alive but is not
		// returned by instance.
		if (m_instance == null)
		{
			m_instance = this;
		}
	}

	public void Init()
	{
		m_managers = FindObjectsOfType<ManagerBase>();
		m_current = 0;
	}

	public void Update()
	{
		// Nothing runs until Init has filled the list.
		if (m_managers == null || done)
		{
			return;
		}

		// One manager per frame. With 4 managers, progress reads 0.25 after the first frame and
		// done turns true after the fourth.
		ManagerBase manager = m_managers[m_current++];
		Debug.LogFormat("Initializing {0}", manager.GetType().Name);
		manager.Init();
	}

	public bool done
	{
		get { return m_managers != null && m_current >= m_managers.Length; }
	}

	public float progress
	{
		get
		{
			if (m_managers == null)
			{
				return 0.0f;
			}
			// An empty list counts as fully done.
			return m_managers.Length == 0 ? 1.0f : (float)m_current / m_managers.Length;
		}
	}
}
