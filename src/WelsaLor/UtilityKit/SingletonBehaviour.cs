using UnityEngine;

namespace WelsaLor.UtilityKit
{
    /// <summary>
    /// Generic class for any singleton object that wants to be a MonoBehaviour.
    /// Before the instance is called, it must be present in the scene or it will return null.
    /// </summary>
    public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
    {
        private static T _instance;

        private static bool _isQuittingApplication = false;

        public static T Instance {
            get { 
                // Once OnApplicationQuit has run on an instance, this returns null for the rest of
                // the run.
                if (_isQuittingApplication)
                    return null;

                // Also true for a destroyed instance, which triggers a fresh scene search.
                if (_instance == null)
                {
                    // Find instances that exist in the scene first
                    T[] instances = FindObjectsOfType(typeof(T)) as T[];

                    // If any instances exist in the scene, choose the first one to be the instance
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
                        // Not marked DontDestroyOnLoad, so the instance goes away with its scene
                        // and the next access searches again.
                        _instance = instances[0];
                    }
                }
                
                // Null when no active instance exists; nothing is created here, so callers must
                // handle null.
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
