// Stand-in for the Unity engine (UnityEngine.EventSystems): events sent straight to the handlers on a
// game object, as the gaze scripts send them; there is no input module, so nothing is raycast or polled.
namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		private static EventSystem s_current;

		// Scenes need not hold one: without one set, a detached instance stands in.
		public static EventSystem current
		{
			get
			{
				if (s_current == null)
				{
					s_current = new EventSystem();
				}
				return s_current;
			}
			set { s_current = value; }
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left,
			Right,
			Middle
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public InputButton button { get; set; }
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T>(T handler, BaseEventData eventData);

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (handler, eventData) => handler.OnPointerEnter(eventData as PointerEventData);
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (handler, eventData) => handler.OnPointerExit(eventData as PointerEventData);
		public static EventFunction<ISubmitHandler> submitHandler { get; } = (handler, eventData) => handler.OnSubmit(eventData);

		// Calls the function on each active and enabled component of the target that handles the event;
		// true if any did.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy)
			{
				return false;
			}
			bool handled = false;
			foreach (T handler in target.GetComponents<T>())
			{
				if (handler is Behaviour behaviour && !behaviour.isActiveAndEnabled)
				{
					continue;
				}
				functor(handler, eventData);
				handled = true;
			}
			return handled;
		}
	}
}
