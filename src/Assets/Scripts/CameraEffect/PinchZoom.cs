using UnityEngine;

/// <summary>
/// Script for pinch zoom on the map
/// </summary>
public class PinchZoom : MonoBehaviour
{
	public Camera camera;
	public UIScrollView scrollView;
	
	public float perspectiveZoomSpeed = 0.5f;        // The rate of change of the field of view in perspective mode.
	public float orthoZoomSpeed = 0.5f;        // The rate of change of the orthographic size in orthographic mode.

    // Update is called once per frame
    void Update ()
    {
        // Only exactly two touches pinch; one finger, or three or more, counts as released and
        // turns scrolling back on.
        if (Input.touchCount == 2)
        {
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // Spreading the fingers gives a negative difference, which shrinks the size or field
            // of view and zooms in. Example: spacing grows from 100 to 120 pixels, so the
            // difference is -20, and -20 × 0.5 takes 10 off the size before clamping.
            if (camera.orthographic)
            {
                // ... change the orthographic size based on the change in distance between the touches.
                camera.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;

                // Keep the orthographic size between 0.5 and 1.5.
                camera.orthographicSize = Mathf.Max(camera.orthographicSize, 0.5f);
			    camera.orthographicSize = Mathf.Min(camera.orthographicSize, 1.5f);
            }
            else
            {
                // Otherwise change the field of view based on the change in distance between the touches.
                camera.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;

                // Clamp the field of view to make sure it's between 0 and 180.
                camera.fieldOfView = Mathf.Clamp(camera.fieldOfView, 0.1f, 179.9f);
            }
            
			// The scroll view stays off while pinching so the two-finger drag does not also scroll
			// the map.
			if (scrollView != null && scrollView.enabled == true)
			{
				scrollView.enabled = false;	// Disable when touch input received
			}
        }
        else
        {
            if (scrollView != null && scrollView.enabled == false)
			{
				scrollView.enabled = true;	// Enable when touch input released
			}
        }
	}
}
