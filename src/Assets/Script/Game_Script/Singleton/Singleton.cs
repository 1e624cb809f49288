/*
 * Gives one shared T that lasts across scene loads: the cached one, else the first in the loaded
 * scenes, else a new object that it creates.
 */
using UnityEngine;

/// <summary>
/// 씬이 바뀌어도 남는 T 오브젝트.. 처음 부를 때 만든다.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // Unity's == also reads a destroyed object as null, so the lookup runs again after the
            // cached object is destroyed.
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    // Only an object made here is kept across scene loads; a T found in the scene
                    // keeps its scene's lifetime.
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
            }
            return instance;
        }
    }
}
