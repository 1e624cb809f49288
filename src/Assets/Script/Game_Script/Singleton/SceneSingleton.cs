using UnityEngine;

/// <summary>
/// 현재 씬에 있는 T 오브젝트.. 없으면 null, 만들지 않는다.
/// </summary>
public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
