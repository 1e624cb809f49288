/*
 * Moves this object from keyboard input each frame and tells the scene's camera effect controller
 * which targets to follow. W/S and A/D do not move the object directly. They add to or subtract
 * from `pos`, which is added to the local position on every frame, so holding a key keeps speeding
 * up the drift. X zeroes that drift. Keys 1–5 add the matching `targets` entry to the follow set,
 * and Q removes every target. Z and C grow or shrink the main camera's orthographic size by one
 * unit per second.
 */
using UnityEngine;

public class MovieCamera : MonoBehaviour
{
    public GameObject[] targets;

    public float arrowScale = 10.0f;
    public Vector3 pos = Vector3.zero;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (Input.GetKey(KeyCode.W))
        {
            pos += Vector3.up * arrowScale * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.S))
        {
            pos -= Vector3.up * arrowScale * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.A))
        {
            // Sideways drift uses this object's own right axis, while up and down use world up, so
            // A/D follow the object's rotation at the moment the key is held.
            pos -= transform.right * arrowScale * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.D))
        {
            pos += transform.right * arrowScale * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.X))
        {
            pos = Vector3.zero;
        }

        // The length check stops keys beyond the array size from indexing out of range. GetKey is
        // true on every frame the key is held, so AddFollow is called again each frame while the
        // key stays down.
        if (Input.GetKey(KeyCode.Alpha1) && targets.Length > 0)
        {
            SceneSingleton<CameraEffectController>.Instance.AddFollow(targets[0]);
        }
        if (Input.GetKey(KeyCode.Alpha2) && targets.Length > 1)
        {
            SceneSingleton<CameraEffectController>.Instance.AddFollow(targets[1]);
        }
        if (Input.GetKey(KeyCode.Alpha3) && targets.Length > 2)
        {
            SceneSingleton<CameraEffectController>.Instance.AddFollow(targets[2]);
        }
        if (Input.GetKey(KeyCode.Alpha4) && targets.Length > 3)
        {
            SceneSingleton<CameraEffectController>.Instance.AddFollow(targets[3]);
        }
        if (Input.GetKey(KeyCode.Alpha5) && targets.Length > 4)
        {
            SceneSingleton<CameraEffectController>.Instance.AddFollow(targets[4]);
        }

        if (Input.GetKey(KeyCode.Q))
        {
            foreach (GameObject target in targets)
            {
                SceneSingleton<CameraEffectController>.Instance.RemoveFollow(target);
            }
        }

        if (Input.GetKey(KeyCode.Z))
        {
            Camera.main.orthographicSize += (Time.deltaTime * 1f);
        }

        if (Input.GetKey(KeyCode.C))
        {
            Camera.main.orthographicSize -= (Time.deltaTime * 1f);
        }

        // `pos` already includes the deltaTime steps, so it acts as a per-frame displacement.
        // After the keys are released the object keeps moving at the accumulated rate until X is
        // pressed.
        transform.localPosition += pos;
    }
}
