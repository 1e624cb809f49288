/*
 * A serializable stat record for one zombie type, in which Hp is the only value with a setter. A
 * default constructor serves deserialization. There is also a plain copy constructor and a scaling
 * copy that multiplies stats by a wave config's factors and a rotation count.
 */
using System;
using UnityEngine;

[Serializable]
public class ZombieData
{
	[SerializeField] private int index;
	[SerializeField] private string prefabName;
	[SerializeField] private int reward;
	[SerializeField] private int hp;
	[SerializeField] private float speed;
	[SerializeField] private int value;
	[SerializeField] private float scale;
	[SerializeField] private float delay;
	[SerializeField] private int attack;
	[SerializeField] private string item;
	[SerializeField] private string option;
	[SerializeField] private int score;
	[SerializeField] private float lifeTime;
	
	public ZombieData()
	{

	}

	/// <summary>
	/// A field-by-field copy, so setting Hp on the copy leaves the source record unchanged.
	/// </summary>
	public ZombieData(ZombieData zombieData)
	{
		this.index = zombieData.Index;
		this.prefabName = zombieData.PrefabName;
		this.reward = zombieData.Reward;
		this.hp = zombieData.Hp;
		this.speed = zombieData.Speed;
		this.value = zombieData.Value;
		this.scale = zombieData.Scale;
		this.delay = zombieData.Delay;
		this.attack = zombieData.Attack;
		this.item = zombieData.Item;
		this.option = zombieData.Option;
		this.score = zombieData.Score;
		this.lifeTime = zombieData.LifeTime;
	}
	
	public ZombieData(ZombieData zombieData, ZombieWaveConfigData configData, int rotationCount)
	{
		this.index = zombieData.Index;
		this.prefabName = zombieData.PrefabName;
		this.reward = zombieData.Reward;
		this.hp = zombieData.Hp;
		this.speed = zombieData.Speed;
		this.value = zombieData.Value;
		this.scale = zombieData.Scale;
		this.delay = zombieData.Delay;
		this.attack = zombieData.Attack;
		this.item = zombieData.Item;
		this.option = zombieData.Option;
		this.score = zombieData.Score;
		this.lifeTime = zombieData.LifeTime;

		// With a rotationCount of zero or less, the copy keeps the base stats. Above zero, reward,
		// hp, attack and score scale linearly with the count and are floored. For example, Hp 100
		// with MagHp 1.5 and count 2 gives floor(100*1.5*2) = 300. Scale grows additively instead:
		// Scale 1 with MagScale 1.2 and count 3 gives 1*(1+0.2*3) = 1.6.
		if (rotationCount > 0)
		{
			this.reward = (int) Mathf.Floor(zombieData.Reward * configData.MagReward * rotationCount);
			this.hp = (int) Mathf.Floor(zombieData.Hp * configData.MagHp * rotationCount);
			this.scale = zombieData.Scale * (1f + (configData.MagScale - 1f) * rotationCount);
			this.attack = (int) Mathf.Floor(zombieData.Attack * configData.MagAttack * rotationCount);
			this.score = (int) Mathf.Floor(zombieData.Score * configData.MagScore * rotationCount);
		}
	}

	public int Index
	{
		get { return index; }
	}

	public string PrefabName
	{
		get { return prefabName; }
	}

	public int Reward
	{
		get { return reward; }
	}

	public int Hp
	{
		get { return hp; }
		// Only Hp can be changed after construction; every other stat has a getter only.
		set { hp = value; }
	}

	public float Speed
	{
		get { return speed; }
	}

	public int Attack 
	{
		get { return attack; }
	}

	public float Scale
	{
		get { return scale; }
	}

	public float Delay
	{
		get { return delay; }
	}

	public int Value
	{
		get { return value; }
	}

	public string Item
	{
		get { return item; }
	}

	public string Option
	{
		get { return option; }
	}

	public int Score 
	{
		get { return score; }
	}

	public float LifeTime
	{
		get { return lifeTime; }
	}
}
