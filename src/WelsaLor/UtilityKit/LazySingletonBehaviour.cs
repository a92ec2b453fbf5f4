using UnityEngine;

namespace WelsaLor.UtilityKit
{
    /// <summary>
    /// Generic base class for any singleton MonoBehaviour that wants to make use of a Awake() method.
    /// This Singleton does not need to be present in the scene to use it and will lazily instantiate itself.
    /// This is orphaned at the very top level of the scene (no parent), and survives scene changes.
    /// </summary>
    public class LazySingletonBehaviour<T> : MonoBehaviour where T : LazySingletonBehaviour<T>
    {
        private static T _instance;

        /// <summary>
        /// Stays true once set, so code reaching Instance during shutdown gets null rather than
        /// creating a new object.
        /// </summary>
        private static bool _isQuittingApplication = false;

        /// <summary>
        /// Return the instance of T.  If one does not yet exist in the scene, create one.
        /// </summary>
        public static T Instance {
            get {
                // Don't return instance or create a new one if quitting
                if (_isQuittingApplication)
                    return null;

                // Unity's null check is also true for a destroyed instance, so it is looked up or
                // created again.
                if (_instance == null)
                {
                    // Find instances that exist in the scene first
                    T[] instances = FindObjectsOfType(typeof(T)) as T[];
                    
                    // If any instances already exist, choose the first one to be the instance
                    if (instances.Length != 0) 
                    {
                        // Destroy any extra copies
                        if (instances.Length > 1)
                        {
                            Debug.LogErrorFormat("Class {0} exists multiple times in violation of singleton pattern. Destroying all other copies", typeof(T).Name);
                            for (int i = instances.Length - 1; i > 0; i--)
                            {
                                Destroy(instances[i].gameObject);
                            }
                        }
                        _instance = instances[0];
                    }
                    else
                    {
                        // Otherwise make a new instance
                        GameObject newGOInstance = new GameObject(typeof(T).Name);
                        _instance = newGOInstance.AddComponent<T>();
                        // Only self-created instances survive scene loads; one found in the scene
                        // stays tied to its scene.
                        DontDestroyOnLoad(newGOInstance);
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Clears all instances of this and destroys all child objects
        /// </summary>
        public static void Clear()
        {
            if (_instance != null)
            {
                Destroy(_instance.gameObject);
                _instance = null;
            }
        }

        /// <summary>
        /// Overrides must call base.Awake, or extra copies are not removed.
        /// </summary>
        protected virtual void Awake()
        {
            // Check if this is currently null
            if (_instance == null)
            {
                _instance = this as T;
            }
            else // if not null, then this is a copy that is in violation of the singleton pattern
            {
                // Check to make sure we're not deleting ourself
                if (_instance != this as T)
                {
                    Debug.LogErrorFormat("Class {0} exists multiple times in violation of singleton pattern. Destroying this copy", typeof(T).Name);
                    Destroy(gameObject);
                }
            }
        }

        private void OnApplicationQuit()
        {
            _instance = null;
            _isQuittingApplication = true;
        }
    }
}
