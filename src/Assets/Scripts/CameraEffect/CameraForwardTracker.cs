/*
 * Each frame, turns this object so its forward axis points at the assigned camera, and does
 * nothing while no camera is set.
 */
using UnityEngine;

public class CameraForwardTracker : MonoBehaviour {

	public Camera mainCamera = null;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
		if (this.mainCamera != null)
		{
			Vector3 targetDir = this.mainCamera.transform.position - this.gameObject.transform.position;
			targetDir.Normalize();
			this.gameObject.transform.forward = targetDir;
		}
	}
}
