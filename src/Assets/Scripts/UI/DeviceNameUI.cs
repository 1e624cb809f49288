/*
 * In debug mode, writes the device model, name and type from SystemInfo into the label when the
 * scene starts.
 */
using UnityEngine;
using System.Collections;

public class DeviceNameUI : MonoBehaviour {

	public UILabel label	= null;
	public bool debug = false;

	// Use this for initialization
	void Start () 
	{
		if (debug)
			label.text = string.Format("SystemInfo [ deviceModel : {0}, deviceName : {1}, deiveType: {2} ]", SystemInfo.deviceModel, SystemInfo.deviceName, SystemInfo.deviceType);
	}

	/// <summary>
	/// Waits three real-time seconds, ignoring time scale, and then destroys this object.
	/// </summary>
	IEnumerable DestroyCoroutine ()
	{
		yield return new WaitForSecondsRealtime(3.0f);
		Destroy(this.gameObject);
	}
}
