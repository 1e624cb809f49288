using UnityEngine;

/// <summary>
/// Change scale following camera's orthographic size
/// </summary>
[ExecuteInEditMode]
public class OrthographicSizeFollower : MonoBehaviour
{
    public Camera	camera;

	// Update is called once per frame
	void LateUpdate ()
	{	
		// A zero size would scale the object to nothing, so that frame is skipped.
		if (camera != null && camera.orthographicSize != 0)
        {
			transform.localScale = Vector3.one * camera.orthographicSize;
		}
	}
}
