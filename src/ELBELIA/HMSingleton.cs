/*
 * Gives each MonoBehaviour subclass T one shared instance through Instance: the first read reuses
 * a scene object of type T or creates a GameObject carrying it that survives scene loads, and once
 * the application quits every read returns null.
 */
using UnityEngine;

namespace ELBELIA
{
    public class HMSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static object _lock = new object();
        private static T _instance;
        private static bool applicationIsQuitting = false;

        public static T Instance
        {
            get
            {
                if (applicationIsQuitting)
                {
                    return null;
                }

                // Static fields are separate for each T, so each singleton type has its own lock,
                // cached instance and quitting flag.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (T)FindObjectOfType(typeof(T));

                        if (_instance == null)
                        {
                            var singleton = new GameObject("(singleton) " + typeof(T));
                            _instance = singleton.AddComponent<T>();
                            DontDestroyOnLoad(singleton);
                        }
                    }

                    return _instance;
                }
            }
        }

        void OnApplicationQuit()
        {
            applicationIsQuitting = true;
        }
    }
}
