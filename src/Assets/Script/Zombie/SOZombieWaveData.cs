using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset holding the zombie waves as one serialized list.
/// </summary>
public class SOZombieWaveData : ScriptableObject
{
	public List<ZombieWaveData> list;
}
