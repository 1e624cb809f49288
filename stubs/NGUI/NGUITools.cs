// Stand-in for NGUI's NGUITools: children added under a parent (also as the GameObject.AddChild extension) and
// sounds played on a shared, persistent audio source.
using UnityEngine;

public static class NGUITools
{
    private static AudioSource soundSource;

    /// <summary>Instantiates the prefab under the parent, keeping the prefab's local position, rotation and scale.</summary>
    public static GameObject AddChild(this GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>Makes a new child object of the parent, named after T, carrying a new T.</summary>
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
        }
        return go.AddComponent<T>();
    }

    /// <summary>Plays the clip on the shared sound source (looping it when asked) and returns that source.</summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch, bool loop)
    {
        if (clip == null || volume <= 0.01f) return null;
        if (soundSource == null)
        {
            GameObject go = new GameObject("NGUI Sound");
            Object.DontDestroyOnLoad(go);
            soundSource = go.AddComponent<AudioSource>();
        }
        soundSource.pitch = pitch;
        if (loop)
        {
            soundSource.clip = clip;
            soundSource.volume = volume;
            soundSource.loop = true;
            soundSource.Play();
        }
        else soundSource.PlayOneShot(clip, volume);
        return soundSource;
    }
}
