/*
 * Builds a square grid of road point objects at startup and looks them up by coordinate in both
 * directions; Reset starts every listed NPC's animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class NpcManager : SceneSingleton<NpcManager> {

	public List<Npc> npcList;
	Dictionary<Vector2, GameObject> dicRoadPoints;
	public GameObject roadPointPrefabSample;
	public GameObject roadParent;

	#region Monobehaviour Functions
	
	void Awake()
	{
		// Reads MAX_TILE from TileManager during Awake, so that instance must already exist.
		Init();
	}
	
	void Start()
	{
	}
	
	void Update()
	{
	}

	#endregion

	#region Private Functions

	void Init()
	{

		dicRoadPoints = new Dictionary<Vector2, GameObject>();

		MakeRoadPoint(SceneSingleton<TileManager>.Instance.MAX_TILE);
	}

	/// <summary>
	/// Makes (squareN+1)² points keyed (i,k), 1.1 apart with a 0.55 offset. For example, (2,1)
	/// gives x = 0.55 − 1.1 = −0.55 and z = −0.55 + 2.2 = 1.65.
	/// </summary>
	void MakeRoadPoint(int squareN)
	{
		dicRoadPoints.Clear();
		float tileSize = 1f;
		float tileDiff = 0.1f;
		float halfTileSize = (tileSize + tileDiff)/2f;

		for(int k = 0; k <= squareN; ++k)
		{
			for(int i = 0; i <= squareN; ++i)
			{
				GameObject obj = NGUITools.AddChild(roadParent,roadPointPrefabSample); 
				obj.name = string.Format("RoadPoint({0},{1})", i, k);
				obj.transform.localPosition = new Vector3(halfTileSize + (-1 * k) * (tileSize + tileDiff),0.05f, (-1f) * halfTileSize + i * (tileSize + tileDiff));
				dicRoadPoints.Add(new Vector2(i,k), obj);
			}
		}
	}

	#endregion

	#region Public Functions

	public void Reset()
	{
		CreateNpc();
	}

	void CreateNpc()
	{
		foreach(Npc npc in npcList)
		{
			npc.PlayAnimation();
		}
	}

	/// <summary>
	/// Linear search; an unknown object returns Vector2.zero, the same value as point (0,0).
	/// </summary>
	public Vector2 GetCoordFormRoadPointObject(GameObject roadPointObject)
	{
		if(!(dicRoadPoints.ContainsValue(roadPointObject)))
			return Vector2.zero;
		
		foreach(KeyValuePair<Vector2, GameObject> item in dicRoadPoints)
		{
			if(item.Value == roadPointObject)
				return item.Key;
		}
		
		return Vector2.zero;
	}

	/// <summary>
	/// Returns null for coordinates outside the grid.
	/// </summary>
	public GameObject GetRoadPointObject(Vector2 coord)
	{
		if(dicRoadPoints.ContainsKey(coord))
			return dicRoadPoints[coord];
		
		return null;
	}

	#endregion

}
