/*
 * Generic base that keeps a single persistent component per type T. Instance returns the cached
 * object, or else one found in the scene, or else a new GameObject carrying a freshly added T.
 * Awake destroys any later duplicate, renames the surviving object, keeps it across scene loads
 * and calls the OnInit hook. OnDestroy clears the cache and calls OnFree unless the application is
 * quitting. Static fields exist per closed generic type, so each T has its own instance and quit
 * flag.
 */
using UnityEngine;

namespace SOLVITIX {
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
        protected static T mInst;

        public static T Instance
        {
            get {
                if (mInst == null)
                {
                    mInst = FindObjectOfType(typeof(T)) as T;
                    if (mInst == null)
                    {
                        var go = new GameObject(typeof(T).ToString());
                        mInst  = go.AddComponent<T>();
                    }
                }

                return mInst;
            }
        }

        void Awake()
        {
            T t = Instance;
            if (t != GetComponent<T>())
            {
                Destroy(gameObject);
                mInst = t;
            }
            else
            {
                name = typeof(T).ToString();
                if (Application.isPlaying)
                    DontDestroyOnLoad(gameObject);

                OnInit();
            }
        }

        protected virtual void OnInit() { }

        void OnApplicationQuit()
        {
            mIsQuit = true;
        }

        void OnDestroy()
        {
            StopAllCoroutines();
            CancelInvoke();

            if (mIsQuit || mInst != this) return;

            mInst = null;

            OnFree();
        }

        protected virtual void OnFree() { }

        private static bool mIsQuit = false;
    }
}
