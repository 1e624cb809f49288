/*
 * A record of a zombie's index, prefab name, name and description, stored in fields marked for
 * Unity serialization and exposed through read-only getters.
 */
using System;
using UnityEngine;

public class ZombieCollectionData
{
	[SerializeField] private int index;
	[SerializeField] private string prefabName;
	[SerializeField] private string name;
	[SerializeField] private string desc;

	public int Index
	{
		get { return index; }
	}

	public string PrefabName
	{
		get { return prefabName; }
	}
	
	public string Name 
	{
		get { return name; }
	}

	public string Desc
	{
		get { return desc; }
	}
}
