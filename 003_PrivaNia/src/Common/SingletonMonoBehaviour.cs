/*
 * Gives each MonoBehaviour subclass T one static instance. The instance is found in the scene or,
 * failing that, instantiated from the first prefab holding a T in the "Singleton MonoBehaviours"
 * Resources folder. Awake keeps this object only if Instance resolves to it, destroys it
 * otherwise, and calls OnAwake only for the survivor. Once the application is quitting, Instance
 * returns the cached value without searching or spawning.
 */
using UnityEngine;

namespace PrivaNia.Common
{
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        protected static T instance;
        /// <summary>
        /// Static, so one copy is shared by every SingletonMonoBehaviour&lt;T&gt; of the same T.
        /// OnApplicationQuit sets it so that lookups during shutdown do not create a new object.
        /// </summary>
        protected static bool isApplicationQuitting = false;

        [Header("Basic Singleton Properties")]
        [SerializeField]
        private bool dontDestroyOnLoad = false;

        public static T Instance
        {
            get
            {
                if (isApplicationQuitting) return instance;
                if (!instance) instance = FindObjectOfType<T>();
                if (!instance) instance = LoadFromResources();
                if (!instance) Debug.LogWarningFormat("There is no {0} in the scene, nor at the resources directory.", typeof(T).Name);
                return instance;
            }
        }

        private void Awake()
        {
            SetUpSingleton();
            // A duplicate, which SetUpSingleton destroys, does not run OnAwake.
            if (instance == this) OnAwake();
        }

        private void OnApplicationQuit()
        {
            isApplicationQuitting = true;
        }

        private static T LoadFromResources()
        {
            var newInstance = default(T);

            // Every lookup that reaches this point loads the whole folder, and the first prefab
            // carrying a T is the one that gets instantiated.
            var prefabs = Resources.LoadAll<GameObject>("Singleton MonoBehaviours");

            if (prefabs != null)
            {
                for (int i = 0; i < prefabs.Length; i++)
                {
                    if (prefabs[i].GetComponent<T>())
                    {
                        var newGameObject = GameObject.Instantiate(prefabs[i]);
                        newInstance = newGameObject.GetComponent<T>();

                        break;
                    }
                }
            }

            return newInstance;
        }

        private void SetUpSingleton()
        {
            // While instance is still null, this lookup may find a different T in the scene or
            // spawn one from Resources, and in that case this object is destroyed.
            if (Instance == this)
            {
                if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        protected virtual void OnAwake() { }
    }
}
