namespace Quarafen.Internal {
	// A singleton that lives on the AdManager's object, kept across scenes with it: made there when first asked for.
	public abstract class DependentSingleton<T> : Singleton<T> where T : UnityEngine.MonoBehaviour {
		public new static T Instance {
			get {
				if(_instance == null) {
					_instance = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
				}
				if(_instance == null && AdManager.Instance != null) {
					_instance = AdManager.Instance.gameObject.AddComponent<T>();
				}
				return _instance;
			}
		}
	}
}
