using UnityEngine;

public class BgmSoundManager : SoundManager
{
	public enum EBgm
	{
		Map,
		NormalGame,
		BonusAppear,
	}

	public static BgmSoundManager Instance { get; private set; }

	// EBgm 순서대로
	public AudioClip[] bgmClips;

	public AudioSource currentBGMAudioSource { get; private set; }

	void Awake()
	{
		Instance = this;
		currentBGMAudioSource = gameObject.AddComponent<AudioSource>();
		currentBGMAudioSource.loop = true;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void PlayBGMWithType(EBgm type)
	{
		if (!OptionManager.Instance.BGM)
		{
			return;
		}

		currentBGMAudioSource.clip = bgmClips[(int)type];
		currentBGMAudioSource.Play();
	}

	public void StopAndUnloadBGM()
	{
		currentBGMAudioSource.Stop();
		currentBGMAudioSource.clip = null;
	}
}
