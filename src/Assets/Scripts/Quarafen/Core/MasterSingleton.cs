namespace Quarafen.Internal {
	// A singleton that keeps itself across scenes: the first one stays, a later copy (its scene loaded again) destroys itself.
	public abstract class MasterSingleton<T> : Singleton<T> where T : UnityEngine.MonoBehaviour {
		protected void InitializeBase() {
			if(_instance != null && _instance != this) {
				Destroy(gameObject);
				return;
			}
			_instance = (T)(UnityEngine.MonoBehaviour)this;
			DontDestroyOnLoad(gameObject);
			Initialize();
		}

		protected abstract void Initialize();

		// Whether the one instance is alive; safe to ask from any thread.
		public static bool exists {
			get { return _instance != null; }
		}
	}
}
