/*
 * A serializable set of per-wave multipliers for hp, reward, scale, score and attack, plus an
 * index, read by ZombieData's scaling constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class ZombieWaveConfigData
{
	[SerializeField]private int index;
	[SerializeField] private float mag_hp;
	[SerializeField] private float mag_reward;
	/// <summary>
	/// ZombieData uses this factor additively: each rotation adds (MagScale - 1) times the base
	/// scale, unlike the other factors, which multiply.
	/// </summary>
	[SerializeField] private float mag_scale;
	[SerializeField] private float mag_score;
	[SerializeField]private float mag_attack;
	
	public int Index
	{
		get { return index; }
	}
	
	public float MagHp
	{
		get { return mag_hp; }
	}
	
	public float MagReward
	{
		get { return mag_reward; }
	}
	
	public float MagScale
	{
		get { return mag_scale; }
	}
	
	public float MagScore
	{
		get { return mag_score; }
	}

	public float MagAttack
	{
		get { return mag_attack; }
	}
}
