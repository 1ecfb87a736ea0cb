// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events): UI components hold their values;
// nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private readonly List<UnityAction> m_listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_listeners.Add(call);
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; }
	}

	public class Image : Graphic
	{
		public float fillAmount { get; set; } = 1.0f;
	}

	public class Selectable : Behaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public Events.UnityEvent onClick { get; private set; } = new Events.UnityEvent();

		internal override void Cloned()
		{
			onClick = new Events.UnityEvent();
		}
	}
}
