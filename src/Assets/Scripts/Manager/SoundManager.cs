/*
 * Plays sound effects through NGUITools and stops the same clip from starting again within 0.07
 * seconds of its last start. SFXClip carries a clip with its volume and loop flag, and keeps a
 * static queue of released values that Init reuses. SoundCanPlay marks the clip as playing and
 * starts it. For looped clips it sets up a dedicated AudioSource, kept in currentLoopSFXDict until
 * StopLoopSFX stops and destroys it. A coroutine later clears the mark and releases the SFXClip.
 * The static helpers forward to GameSceneSound when one exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct SFXClip
{
	public string name;

	public int index;

	public AudioClip clip;

	public float volume;

	public bool loop;

	/// <summary>
	/// Shared by all values of the struct. Because SFXClip is a struct, the queue holds copies, and
	/// Init returns a default value when the queue is empty.
	/// </summary>
	private static Queue<SFXClip> pool = new Queue<SFXClip>();

	public SFXClip(AudioClip clip, float volume, bool loop)
	{
		this.index = -1;
		this.name = string.Empty;
		this.clip = clip;
		this.volume = volume;
		this.loop = loop;
	}

	public SFXClip(string name, AudioClip clip, float volume, bool loop)
	{
		this.index = -1;
		this.name = name;
		this.clip = clip;
		this.volume = volume;
		this.loop = loop;
	}

	public SFXClip(int index, string name, AudioClip clip, float volume, bool loop)
	{
		this.index = index;
		this.name = name;
		this.clip = clip;
		this.volume = volume;
		this.loop = loop;
	}

	/// <summary>
	/// The overloads below set every field, so whatever a pooled entry held is overwritten.
	/// </summary>
	public static SFXClip Init()
	{
		if (SFXClip.pool.Count > 0)
		{
			return SFXClip.pool.Dequeue();
		}
		return default(SFXClip);
	}

	public static SFXClip Init(AudioClip clip, float volume, bool loop)
	{
		SFXClip result = SFXClip.Init();
		result.index = -1;
		result.name = string.Empty;
		result.clip = clip;
		result.volume = volume;
		result.loop = loop;
		return result;
	}

	public static SFXClip Init(string name, AudioClip clip, float volume, bool loop)
	{
		SFXClip result = SFXClip.Init();
		result.name = name;
		result.index = -1;
		result.clip = clip;
		result.volume = volume;
		result.loop = loop;
		return result;
	}
	
	public static SFXClip Init(int index, string name, AudioClip clip, float volume, bool loop)
	{
		SFXClip result = SFXClip.Init();
		result.index = index;
		result.name = name;
		result.clip = clip;
		result.volume = volume;
		result.loop = loop;
		return result;
	}

	/// <summary>
	/// Resets the fields and enqueues a copy of this value. The caller's own variable is also left
	/// with the reset fields.
	/// </summary>
	public void Release()
	{
		this.index = 0;
		this.name = string.Empty;
		this.clip = null;
		this.volume = 1f;
		this.loop = false;
		SFXClip.pool.Enqueue(this);
	}
}

public class SoundManager : MonoBehaviour
{
	protected Dictionary<AudioClip, AudioSource> currentLoopSFXDict = new Dictionary<AudioClip, AudioSource>();

	protected Dictionary<AudioClip, SFXClip> sfxDict = new Dictionary<AudioClip, SFXClip>();

	/// <summary>
	/// Holds clips started within the last 0.07 seconds; see SFXEndCoroutine.
	/// </summary>
	protected HashSet<AudioClip> playingClipHashSet = new HashSet<AudioClip>();

	protected bool SoundCanPlay(AudioClip _clip, bool _loop)
	{
		return this.SoundCanPlay(_clip, 1f, _loop);
	}

	/// <summary>
	/// Returns false only when sound effects are off in the options or the clip is null. A clip
	/// already in playingClipHashSet returns true without being played again.
	/// </summary>
	protected bool SoundCanPlay(AudioClip _clip, float _volume, bool _loop)
	{
		if (!OptionManager.Instance.SFX)
		{
			return false;
		}
		if (_clip == null)
		{
			return false;
		}
		if (this.playingClipHashSet.Contains(_clip))
		{
			return true;
		}
		SFXClip sfxClip = SFXClip.Init(_clip, _volume, _loop);
		this.playingClipHashSet.Add(_clip);
		AudioSource audioSource = NGUITools.PlaySound(sfxClip.clip, sfxClip.volume, 1f, false);
		if (_loop)
		{
			// A looped clip gets its own source when the returned source is the background-music
			// one, or when the clip is not already tracked. If that source holds another clip, a
			// new AudioSource is added on the same object so the other clip is not replaced.
			if ((audioSource != null && audioSource == BgmSoundManager.Instance.currentBGMAudioSource) || (audioSource != null && sfxClip.loop && !this.currentLoopSFXDict.ContainsKey(sfxClip.clip)))
			{
				if (audioSource.clip != sfxClip.clip)
				{
					audioSource = audioSource.gameObject.AddComponent<AudioSource>();
				}
				audioSource.clip = sfxClip.clip;
				audioSource.loop = sfxClip.loop;
				audioSource.volume = sfxClip.volume;
				audioSource.Stop();
				audioSource.Play();
				this.currentLoopSFXDict.Add(sfxClip.clip, audioSource);
			}
		}
		// This also runs for looped clips, so only the repeat guard ends after 0.07 seconds; the
		// looping source keeps playing.
		base.StartCoroutine(this.SFXEndCoroutine(sfxClip));
		return true;
	}
	
	protected void StopLoopSFX(AudioClip _clip)
	{
		if (this.currentLoopSFXDict.ContainsKey(_clip))
		{
			AudioSource audioSource = this.currentLoopSFXDict[_clip];
			audioSource.Stop();
			// Only the AudioSource component is destroyed, not its GameObject.
			UnityEngine.Object.Destroy(audioSource);
			this.currentLoopSFXDict.Remove(_clip);
		}
	}

	/// <summary>
	/// Does nothing when no GameSceneSound instance exists.
	/// </summary>
	public static void PlayGameSceneSound(EGameSceneSound sound)
	{
		GameSceneSound instance = GameSceneSound.Instance;
		if (instance != null)
		{
			instance.PlaySound(sound);
		}
	}
	
	public static void PlayGameSceneSound(EGameSceneSound sound, float delay)
	{
		GameSceneSound instance = GameSceneSound.Instance;
		if (instance != null)
		{
			instance.PlaySound(sound, delay);
		}
	}

	public static void PlayGameSceneSound(EGameSceneSound sound, bool loop)
	{
		GameSceneSound instance = GameSceneSound.Instance;
		if (instance != null)
		{
			instance.PlaySound(sound, loop);
		}
	}

	public static void StopGameSceneSound(EGameSceneSound sound)
	{
		GameSceneSound instance = GameSceneSound.Instance;
		if (instance != null)
		{
			instance.StopSound(sound);
		}
	}
	
	private IEnumerator SFXEndCoroutine(SFXClip clip)
	{
		yield return new WaitForSeconds(0.07f);
		this.playingClipHashSet.Remove(clip.clip);
		clip.Release();
	}
}
