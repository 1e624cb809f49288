/*
 * Plays scene sound effects chosen by enum: each EGameSceneSound value is an index into the clips
 * array, and SoundManager's SoundCanPlay and StopLoopSFX do the playing and stopping. The
 * component registers itself as Instance in Awake and clears that reference on destroy only while
 * it is still the registered one.
 */
using System.Collections;
using UnityEngine;

public enum EGameSceneSound
{
	ButtonClick,
	BlockMove,
	DestroyTower,
	ExploderCharging,
	ExploderExplosion,
	ExploderWalk,
	GameOverFail,
	GameOverSuccess,
	ItemCleaner,
	ItemConstructor,
	ItemUndo,
	ItemVaccine,
	MissionCompleted,
	ShotAxe,
	ShotCannon,
	ShotCrossbow,
	ShotKnife,
	ShotMissile,
	ShotRiffle,
	ShotShotgun,
	SkillAttckSpeed,
	SkillTowerUpgrade,
	TimerTick,
	TruckCharge,
	TruckExplosion,
	TruckRush,
	WarTruckThrow,
	ZombieDead,
	ZombieWaveAlert,
}

public class GameSceneSound : SoundManager
{
	public static GameSceneSound Instance { get; private set; }

	// EGameSceneSound 순서대로
	public AudioClip[] clips;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		// A newer instance may have replaced this one in its own Awake, and clearing only when
		// still current keeps that newer instance reachable.
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void PlaySound(EGameSceneSound sound)
	{
		// The enum's integer value is used as the array index, so clips must follow the enum order
		// and hold an entry for every value.
		SoundCanPlay(clips[(int)sound], false);
	}

	public void PlaySound(EGameSceneSound sound, bool loop)
	{
		SoundCanPlay(clips[(int)sound], loop);
	}

	public void PlaySound(EGameSceneSound sound, float delay)
	{
		StartCoroutine(PlaySoundCoroutine(sound, delay));
	}

	public void StopSound(EGameSceneSound sound)
	{
		StopLoopSFX(clips[(int)sound]);
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so Time.timeScale stretches or shrinks the delay before a
	/// single non-looping play.
	/// </summary>
	IEnumerator PlaySoundCoroutine(EGameSceneSound sound, float delay)
	{
		yield return new WaitForSeconds(delay);
		PlaySound(sound);
	}
}
