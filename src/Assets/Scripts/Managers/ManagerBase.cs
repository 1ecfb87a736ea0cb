using UnityEngine;

// Base of the managers that InitializationManager initializes while the game loads.
public abstract class ManagerBase : MonoBehaviour
{
	protected bool m_initialized;

	public abstract void Init();
}
