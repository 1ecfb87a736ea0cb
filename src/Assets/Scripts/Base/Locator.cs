using UnityEngine;

// Marks a place in the scene where something is put, drawn as a sphere in the editor.
public class Locator : MonoBehaviour
{
	[SerializeField]
	protected Color m_color = Color.white;

	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = m_color;
		Gizmos.DrawWireSphere(transform.position, 0.1f);
	}
}
