/*
 * Draws a debug line through this object's children in sibling order, each child to the next, also
 * in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DrawDebugLine : MonoBehaviour {
	public Color color;

	void Update () {
		var lineTransform = transform;
		for (var i = 0; i < lineTransform.childCount - 1; ++i)
			Debug.DrawLine(lineTransform.GetChild(i).position, lineTransform.GetChild(i + 1).position, this.color);
	}
}
