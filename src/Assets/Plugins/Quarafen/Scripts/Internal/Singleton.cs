using System;

namespace Quarafen.Internal
{
    /// <summary>
    /// A base Singleton pattern for MonoBehaviour instances
    /// </summary>
    /// <remarks>
    /// <example>
    /// public class FooManager : Singleton&lt;FooManager&gt;
    /// {
    ///     protected FooManager ()
    ///     {
    ///     }
    ///     // rest of manager code goes here
    /// }
    /// </example>
    /// </remarks>
    public abstract class Singleton<T> : UnityEngine.MonoBehaviour where T : UnityEngine.MonoBehaviour
    {
        protected static T _instance = null;

        public static T Instance
        {
            get
            {
                // Unity's overloaded == treats a destroyed object as null, so a destroyed instance
                // triggers a new search. If no matching object exists, Instance stays null and
                // every access searches again.
                if (_instance == null)
                {
                    // search for a game object with the matching component
                    _instance = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
                }
                return _instance;
            }
        }
    }
}
