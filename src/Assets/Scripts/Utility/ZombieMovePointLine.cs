/*
 * Draws debug lines from each listed object to the next, in edit and play mode, showing the point
 * path.
 */
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class ZombieMovePointLine : MonoBehaviour 
{
	public List<GameObject> list;

	void Update ()
	{
		for (int i = 0; i < list.Count - 1; ++i)
		{
			GameObject gn_1 = list[i];
			GameObject gn_2 = list[i + 1];

			Debug.DrawLine(gn_1.transform.position, gn_2.transform.position);
		}
	}
}
