/*
 * Gives each MonoBehaviour subclass one lazily resolved shared instance per type argument.
 */
using UnityEngine;

namespace Assets.Scripts.Helper
{
    // Found in the scene, or made on first use; lives across scene loads.
    public abstract class UnitySingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                // Unity's null check also catches a destroyed instance, which is then found or
                // made again; either way the object is kept across scene loads.
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<T>();
                    if (s_instance == null)
                    {
                        s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    DontDestroyOnLoad(s_instance.gameObject);
                }
                return s_instance;
            }
        }
    }
}
