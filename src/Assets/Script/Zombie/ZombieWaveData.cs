/*
 * Holds one wave's configuration from serialized fields and derives from it a list of zombie index
 * and count pairs, a total spawn time and a few flags. The pair list is parsed lazily from a
 * string, and a setter can replace it, which the generator does. The total time is cached on first
 * use, from the list and each zombie's Delay. RealTimes and RotationCount are runtime values kept
 * alongside the loaded data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pair holding a zombie index and how many of that zombie to spawn.
/// </summary>
public class ZombieIndexCount
{
	private int zombieIndex;
	private int count;

	public ZombieIndexCount(int index, int count)
	{
		this.zombieIndex = index;
		this.count = count;
	}
	
	public int ZombieIndex
	{
		get { return zombieIndex; }
	}
	
	public int Count
	{
		get { return count; }
	}
}

[Serializable]
public class ZombieWaveData
{
	[SerializeField] private int index;
	[SerializeField] private int turns;
	[SerializeField] private int times;
	[SerializeField] private string waveData;
	[SerializeField] private int itemHammer;
	[SerializeField] private int generator;
	[SerializeField] private float balance;
	[SerializeField] private string zombieWay;
	[SerializeField] private int type;

	private int rotationCount = 0;
	
	private float totalWaveTime= 0;
	private int real_times = 0;
	private List<ZombieIndexCount> zombieCountList;

	public ZombieWaveData()
	{
	}

	public int Index
	{
		get { return index; }
	}

	public int Turns
	{
		get { return turns; }
	}

	public int Times
	{
		get { return times; }
	}

	public List<ZombieIndexCount> WaveDataList
	{
		get
		{
			// The list is parsed once and cached, so later reads return the same list even if
			// waveData changes.
			if (zombieCountList == null)
			{
				zombieCountList = new List<ZombieIndexCount>();

				if (string.IsNullOrEmpty(waveData))
				{
					return zombieCountList;
				}
				
				// Entries are separated by '|' and each one is "index:count". For example,
				// "3:10|5:2" gives (3,10) and (5,2). An entry with no ':' is skipped, parts after
				// the second are ignored, and a part that is not a number makes int.Parse throw.
				var waveDatas = waveData.Split('|');
				var wSize = waveDatas.Length;
				for (var i = 0; i < wSize; i++)
				{
					var temp = waveDatas[i].Split(':');
					if (temp.Length < 2)
					{
						continue;
					}

					var zombieIndex = int.Parse(temp[0]);
					var zombieCount = int.Parse(temp[1]);

					var data = new ZombieIndexCount(zombieIndex, zombieCount);
					zombieCountList.Add(data);
				}

				
			}

			return zombieCountList;
		}

		set { zombieCountList = value; }
	}

	public int ItemHammer
	{
		get { return itemHammer; }
	}

	public float Balance
	{
		get { return balance; }
	}

	public bool Generator
	{
		get
		{
			// Any positive generator value counts as true, and zero or a negative value counts as
			// false.
			return this.generator <= 0 ? false : true;
		}
	}

	public float TotalWaveTime
	{
		get { return GetTotalWaveTime(); }
	}

	public string ZombieWay
	{
		get { return zombieWay; }
	}

	public int Type
	{
		get { return type; }
	}

	public int RealTimes
	{
		get
		{
			// 0 means "not set" and falls back to the serialized times, so a real value of 0 can't
			// be stored.
			if (real_times == 0)
			{
				return times;
			}
			else
			{
				return real_times;
			}
		}

		set { real_times = value; }
	}

	private float GetTotalWaveTime()
	{
		// A total of 0 means "not computed", so a wave whose total really is zero is summed again
		// on every call. Each entry adds Delay times Count; for example, Delay 0.5 and Count 10
		// adds 5. Replacing WaveDataList does not reset the cached total.
		if(totalWaveTime == 0)
		{
			for(int i = 0; i < WaveDataList.Count; i++)
			{
				var data = WaveDataList[i];
				var zombieData = Singleton<GameDataManager>.Instance.GetZombieData(data.ZombieIndex);

				var time = zombieData.Delay * data.Count;
				totalWaveTime += time;
			}
		}

		return totalWaveTime;
	}

	public int RotationCount
	{
		get { return rotationCount; }
		set { rotationCount = value; }
	}
}
