// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events): UI components hold their values
// and answer the pointer and submit events; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public class UnityEvent
	{
		private readonly List<UnityAction> m_listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_listeners.Add(call);
		}

		// Calls the listeners registered when it starts.
		public void Invoke()
		{
			foreach (UnityAction call in m_listeners.ToArray())
			{
				call();
			}
		}
	}

	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			m_listeners.Add(call);
		}

		public void RemoveAllListeners()
		{
			m_listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in m_listeners.ToArray())
			{
				call(arg0);
			}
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

	public class Slider : Selectable
	{
		public float value { get; set; }
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }

		// Sizes the image to its texture: nothing is drawn here.
		public void SetNativeSize()
		{
		}
	}

	public class Image : Graphic
	{
		public float fillAmount { get; set; } = 1.0f;
	}

	public class Selectable : Behaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public bool interactable { get; set; } = true;

		// Highlighting is visual and nothing is drawn, so entering and leaving change nothing here.
		public virtual void OnPointerEnter(PointerEventData eventData)
		{
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
		}

		internal bool IsPressable()
		{
			return isActiveAndEnabled && interactable;
		}
	}

	public class Button : Selectable, ISubmitHandler
	{
		public Events.UnityEvent onClick { get; private set; } = new Events.UnityEvent();

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (IsPressable())
			{
				onClick.Invoke();
			}
		}

		internal override void Cloned()
		{
			onClick = new Events.UnityEvent();
		}
	}

	public class Toggle : Selectable, ISubmitHandler
	{
		public class ToggleEvent : UnityEngine.Events.UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged { get; } = new ToggleEvent();

		public bool isOn { get; set; }

		// Only the left button toggles, as Unity.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				Flip();
			}
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Flip();
		}

		private void Flip()
		{
			if (IsPressable())
			{
				isOn = !isOn;
				onValueChanged.Invoke(isOn);
			}
		}
	}
}
