/*
 * Pans and zooms the main camera while screen-shot mode is on, using a small state machine held in
 * dStatus. Each frame Update does one of four things: it skips input during a boundary animation,
 * applies a two-finger pinch zoom, recomputes the pan limits once a pinch ends, or routes
 * mouse-button events through OnTouchBegan, OnDrag, OnTouchEnded and OnRelease. Dragging moves the
 * camera against the pointer, scaled by orthographic size and clamped to four limits. Releasing
 * after a long enough drag starts a friction-damped slide. When a zoom leaves the camera outside
 * the new limits, a coroutine eases it back in over half a second.
 */
using UnityEngine;

using System.Collections.Generic;

public class ScreenShotCameraController : MonoBehaviour
{
    /// <summary>
    /// Input state machine. Stopped is the default value, so a fresh component starts idle.
    /// Animating blocks all input until the coroutine finishes, and Pinch marks that a zoom
    /// happened so the limits are rebuilt once the fingers lift.
    /// </summary>
    enum EDragStatus
    {
        Stopped,
        Released,
        Touched,
        Animating,
        Pinch,
    }

    EDragStatus dStatus;

    /// <summary>
    /// Per-axis sign of the last nonzero drag movement, -1, 0 or +1; it sets the friction direction
    /// and drives the slide stop test.
    /// </summary>
    Vector3 prevDirection;

    /// <summary>
    /// Screen position where the current straight-direction drag segment began; it is reset
    /// whenever the drag reverses on either axis.
    /// </summary>
    Vector3 originPosition;

    Vector3 prevTouchedPosition; // 이전에 터치했던 지점!!

    Vector3 touchedPosition; //현재 터치하고 있는 지점을 저장?

    /// <summary>
    /// Unscaled seconds spent in the current drag segment. It is reset together with originPosition
    /// on a direction change and divides the segment length to give the fling speed.
    /// </summary>
    float draggedTime; // 드래그 하는 시간?

    /// <summary>
    /// Fling speed in screen pixels per second, decayed by friction in OnRelease and multiplied by
    /// orthographicSize when applied, just as drag movement is.
    /// </summary>
    Vector3 slideVelocity;

    /// <summary>
    /// Deceleration in pixels per second per second, set in Start.
    /// </summary>
    float friction;

    /// <summary>
    /// Orthographic size added per pixel the two fingers move together, so a 100 pixel pinch
    /// changes the size by 3 before clamping.
    /// </summary>
    public float orthoZoomSpeed = 0.03f;

    Camera mainCamera;

    /// <summary>
    /// Pan limits on the camera's local position. They are overwritten in Start and again after
    /// each pinch, so values set in the Inspector are replaced before any use.
    /// </summary>
    [SerializeField]
    float leftBoundary;
    [SerializeField]
    float rightBoundary;
    [SerializeField]
    float topBoundary;
    [SerializeField]
    float bottomBoundary;

    /// <summary>
    /// Destination for CameraAnimationCoroutine, written by UpdateBoundary just before it starts
    /// the coroutine.
    /// </summary>
    Vector3 animationTargetCameraPosition;

    void Start()
    {
        friction = 300f;
        slideVelocity = Vector3.zero;

        mainCamera = Camera.main;
        // Resetting to the origin makes the localPosition terms in the limit formulas below add
        // zero.
        mainCamera.transform.localPosition = Vector3.zero;

        // Each limit is the boundary object's position, shifted by half of width (left adds it,
        // right subtracts it) or half of height (bottom adds it, top subtracts it), then scaled by
        // orthographicSize. For example, an object at x = -5 with width 4 and size 2 gives left =
        // (-5 + 2) * 2 = -6.
        leftBoundary = (SceneSingleton<CameraEffectController>.Instance.GetUICameraPosition(SceneSingleton<CameraEffectController>.Instance.cameraBoundaryObjectLeft).x + mainCamera.transform.localPosition.x + (SceneSingleton<CameraEffectController>.Instance.width / 2.0f)) * mainCamera.orthographicSize;
        rightBoundary = (SceneSingleton<CameraEffectController>.Instance.GetUICameraPosition(SceneSingleton<CameraEffectController>.Instance.cameraBoundaryObjectRight).x + mainCamera.transform.localPosition.x - (SceneSingleton<CameraEffectController>.Instance.width / 2.0f)) * mainCamera.orthographicSize;
        topBoundary = (SceneSingleton<CameraEffectController>.Instance.GetUICameraPosition(SceneSingleton<CameraEffectController>.Instance.cameraBoundaryObjectTop).y + mainCamera.transform.localPosition.y - (SceneSingleton<CameraEffectController>.Instance.height / 2.0f)) * mainCamera.orthographicSize;
        bottomBoundary = (SceneSingleton<CameraEffectController>.Instance.GetUICameraPosition(SceneSingleton<CameraEffectController>.Instance.cameraBoundaryObjectBottom).y + mainCamera.transform.localPosition.y + (SceneSingleton<CameraEffectController>.Instance.height / 2.0f)) * mainCamera.orthographicSize;
    }


    void Update()
    {
        // Outside screen-shot mode no input is read and the state is left as it is.
        if (SceneSingleton<CameraEffectController>.Instance.IsScreenShotMode())
        {
            // While the camera eases back inside the limits no input is read; the coroutine ends
            // this state.
            if(dStatus == EDragStatus.Animating) {
                return;
            }
            else if(Input.touchCount == 2) {
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                // Subtracting deltaPosition recovers where each finger was last frame, so the
                // difference of the two distances is this frame's pinch.
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

                // Fingers moving together give a positive value and a larger size, which widens
                // the view. Example: distances of 200 then 150 give 50 * 0.03 = 1.5 added, and the
                // result is then clamped to 1..6.
                float diffMagnitude = prevMagnitude - currentMagnitude;

                mainCamera.orthographicSize += diffMagnitude * orthoZoomSpeed;
                mainCamera.orthographicSize = Mathf.Max(mainCamera.orthographicSize, 1.0f);
                mainCamera.orthographicSize = Mathf.Min(mainCamera.orthographicSize, 6.0f);

                dStatus = EDragStatus.Pinch;
            }
            else if(dStatus == EDragStatus.Pinch)
           {
                // Runs on the first frame with fewer than two touches after a pinch. The limits
                // depend on orthographicSize, so they are rebuilt once here, which moves the state
                // from Pinch to Animating or Stopped.
                UpdateBoundary();
            }
            else
            {
                // The four checks run in order within one frame, so a release that produces
                // Released also applies the first slide step immediately.
                if(Input.GetMouseButtonDown(0))
                {
                    OnTouchBegan();
                }
                // A drag only continues if it began here; a button still held after a pinch is
                // ignored because the state is not Touched.
                if(dStatus == EDragStatus.Touched && Input.GetMouseButton(0))
                {
                    OnDrag();
                }
                if(Input.GetMouseButtonUp(0))
                {
                    OnTouchEnded();
                }
                if(dStatus == EDragStatus.Released)
                {
                    OnRelease();
                }
                else if(dStatus == EDragStatus.Animating)
                {
                }
            }
        }
    }
    /// <summary>
    /// Recomputes the limits for the current zoom. If the camera now lies outside them, it animates
    /// the camera to the nearest in-bounds point; otherwise it returns to Stopped.
    /// </summary>
    void UpdateBoundary()
    {
        Debug.Log("UpdateBoundary!!!");

        // Zeroing the position for the calculation makes the localPosition terms add zero,
        // matching Start; the real position is restored right after.
        Vector3 backupPosition = mainCamera.transform.localPosition;
        mainCamera.transform.localPosition = Vector3.zero;

        leftBoundary = (SceneSingleton<CameraEffectController>.Instance.GetUICameraPosition(SceneSingleton<CameraEffectController>.Instance.cameraBoundaryObjectLeft).x + mainCamera.transform.localPosition.x + (SceneSingleton<CameraEffectController>.Instance.width / 2.0f)) * mainCamera.orthographicSize;
        rightBoundary = (SceneSingleton<CameraEffectController>.Instance.GetUICameraPosition(SceneSingleton<CameraEffectController>.Instance.cameraBoundaryObjectRight).x + mainCamera.transform.localPosition.x - (SceneSingleton<CameraEffectController>.Instance.width / 2.0f)) * mainCamera.orthographicSize;
        topBoundary = (SceneSingleton<CameraEffectController>.Instance.GetUICameraPosition(SceneSingleton<CameraEffectController>.Instance.cameraBoundaryObjectTop).y + mainCamera.transform.localPosition.y - (SceneSingleton<CameraEffectController>.Instance.height / 2.0f)) * mainCamera.orthographicSize;
        bottomBoundary = (SceneSingleton<CameraEffectController>.Instance.GetUICameraPosition(SceneSingleton<CameraEffectController>.Instance.cameraBoundaryObjectBottom).y + mainCamera.transform.localPosition.y + (SceneSingleton<CameraEffectController>.Instance.height / 2.0f)) * mainCamera.orthographicSize;

        mainCamera.transform.localPosition = backupPosition;

        var nowCameraPosition= mainCamera.transform.localPosition;
        var toCameraPosition = mainCamera.transform.localPosition;
        // Each axis is clamped independently, so a point past a corner moves to that corner.
        if( nowCameraPosition.x < leftBoundary) 
        {
            toCameraPosition.x = leftBoundary;
        }
        if( nowCameraPosition.x > rightBoundary )
        {
            toCameraPosition.x = rightBoundary;
        }
        if( nowCameraPosition.y > topBoundary )
        {
            toCameraPosition.y = topBoundary;
        }
        if( nowCameraPosition.y < bottomBoundary )
        {
           toCameraPosition.y = bottomBoundary;
        }
        // Animating blocks Update until the coroutine sets Stopped.
        if( nowCameraPosition != toCameraPosition )
        {
            Debug.Log("Need to Animating!!!");
            animationTargetCameraPosition = toCameraPosition;
            dStatus = EDragStatus.Animating;
            StartCoroutine(CameraAnimationCoroutine());
        }
        else{
            Debug.Log("Don't need to UpdateBoundary!!!");
            dStatus = EDragStatus.Stopped;
        }
    }


    /// <summary>
    /// Starts a new drag. All three positions begin at the pointer, so the first OnDrag sees no
    /// movement and the direction starts at zero.
    /// </summary>
    void OnTouchBegan()
    {
        draggedTime = 0.0f;
       originPosition = prevTouchedPosition = touchedPosition = Input.mousePosition;
        prevDirection = Vector3.zero;
        dStatus = EDragStatus.Touched;

        Debug.Log("OnTouchBegan :: Touch Posistion  => " + touchedPosition);
    }

    /// <summary>
    /// Runs every frame the button is held in the Touched state. Using unscaled time keeps the
    /// fling speed independent of Time.timeScale.
    /// </summary>
    void OnDrag()
    {
        draggedTime += Time.unscaledDeltaTime;

        Debug.Log("OnDrag :: Touch Posistion  => " + touchedPosition);

        touchedPosition = Input.mousePosition;
        
     
        Vector3 changeVector = touchedPosition - prevTouchedPosition; //이전에 터치한곳과 현재 터치한 곳의 거리를 구하네!!
        // The camera moves against the pointer, scaled by orthographicSize. At size 3, a 10 pixel
        // move to the right shifts the camera by -30 on x, so a wider view pans faster.
        Vector3 targetVector = new Vector3(changeVector.x, changeVector.y, 0f) * -1f * mainCamera.orthographicSize; //현재 터치한 곳의 움직이는 변화량 X
       
        mainCamera.gameObject.transform.localPosition = mainCamera.gameObject.transform.localPosition + targetVector; //Touch 시작하는 시점부터 자주 불리는 게 아니라 드래그 하는 순간에 불린다!!

        // Clamping after the move keeps the camera inside the limits on every frame of a drag.
        if(mainCamera.gameObject.transform.localPosition.x < leftBoundary)
        {
            var tempVector = mainCamera.gameObject.transform.localPosition;
            tempVector.x = leftBoundary;
            mainCamera.gameObject.transform.localPosition = tempVector;
        }
        if(mainCamera.gameObject.transform.localPosition.x > rightBoundary)
        {
            var tempVector = mainCamera.gameObject.transform.localPosition;
            tempVector.x = rightBoundary;
            mainCamera.gameObject.transform.localPosition = tempVector;
        }
        if(mainCamera.gameObject.transform.localPosition.y > topBoundary)
        {
            var tempVector = mainCamera.gameObject.transform.localPosition;
            tempVector.y = topBoundary;
            mainCamera.gameObject.transform.localPosition = tempVector;
        }
        if(mainCamera.gameObject.transform.localPosition.y < bottomBoundary)
        {
            var tempVector = mainCamera.gameObject.transform.localPosition;
            tempVector.y = bottomBoundary;
            mainCamera.gameObject.transform.localPosition = tempVector;
        }
        // 카메라 바운드 처리
       
        float deltaX = changeVector.x != 0f ? changeVector.x / Mathf.Abs(changeVector.x) : prevDirection.x;
        float deltaY = changeVector.y != 0f ? changeVector.y / Mathf.Abs(changeVector.y) : prevDirection.y;

        // deltaX and deltaY are the signs of this frame's movement, or the previous sign when an
        // axis did not move. On a reversal, such as x going from +1 to -1, the segment restarts at
        // the previous point, so the fling uses only the final stroke.
        if(deltaX != prevDirection.x || deltaY != prevDirection.y)
        {
            draggedTime = 0.0f;
            prevDirection.x = deltaX;
            prevDirection.y = deltaY;
            originPosition = prevTouchedPosition;
        }
        
        prevTouchedPosition = touchedPosition;
    }

    /// <summary>
    /// Decides between stopping and sliding when the button lifts.
    /// </summary>
    void OnTouchEnded()
    {
        Debug.Log("OnTouchEnded :: Touch Posistion  => " + touchedPosition + " Origin Posistion  => " + originPosition );

        float distance = Vector3.Distance(touchedPosition, originPosition); //터치한 시점의 위치와 터치하고난 이후의 위치에 거리를 구하는각?? 
        // Less than 30 pixels from the start of the last straight segment means no slide. The
        // distance is measured from that segment start, not from the press point.
        if(distance < 30f)
        {
            dStatus = EDragStatus.Stopped;
        }
        else
        {
            dStatus = EDragStatus.Released;
            StartRelease();
        }
        //멈출지 / 여기 다음에 손가락을 놓았을때 움직일 지 결정
    }

    /// <summary>
    /// Performs one slide step per frame. It moves by the velocity from before friction is applied,
    /// then reduces each axis along prevDirection. With friction 300 at 60 fps, each axis loses
    /// about 5 px/s per frame, so 600 px/s lasts roughly two seconds.
    /// </summary>
    void OnRelease()
    {  
        Vector3 increaseVector = new Vector3(slideVelocity.x * Time.unscaledDeltaTime, slideVelocity.y * Time.unscaledDeltaTime, 0) * -1f * mainCamera.orthographicSize;
        slideVelocity.x -= friction * Time.unscaledDeltaTime * (prevDirection.x);
        slideVelocity.y -= friction * Time.unscaledDeltaTime * (prevDirection.y);
        
        // The slide ends once either moving axis drops below 1 px/s in its drag direction, so the
        // slower axis decides how long a diagonal fling lasts. An axis with direction 0 never
        // triggers this test.
        if ((prevDirection.x != 0f && slideVelocity.x * prevDirection.x < 1f) || (prevDirection.y != 0f && slideVelocity.y * prevDirection.y < 1f))
        {
            slideVelocity = Vector3.zero; // => 0으로 1보다 작으니 초기화
            dStatus = EDragStatus.Stopped;
        }
        else
        {
            Vector3 toPosition = mainCamera.gameObject.transform.localPosition + increaseVector;
            var nowCameraPosition = toPosition;

            if( toPosition.x < leftBoundary) 
            {
                nowCameraPosition.x = leftBoundary;
            }
            if( toPosition.x < leftBoundary)
            {
                nowCameraPosition.x = leftBoundary;
            }
            if( toPosition.x > rightBoundary )
            {
                nowCameraPosition.x = rightBoundary;
            }
            if( toPosition.y > topBoundary )
            {
                nowCameraPosition.y = topBoundary;
            }
            if( toPosition.y < bottomBoundary )
            {
                nowCameraPosition.y = bottomBoundary;
            }
            // Reaching any limit zeroes the velocity and leaves the camera at the clamped point.
            if (toPosition != nowCameraPosition)
            {
                slideVelocity = Vector3.zero;
                dStatus = EDragStatus.Stopped;
            }
            //마지막 드래그시 이동 중지!!

            mainCamera.gameObject.transform.localPosition = nowCameraPosition;
        }                                                                
    }

    /// <summary>
    /// Converts the last drag segment into a starting slide velocity. Example: 300 pixels over 0.5
    /// s gives 600 px/s, and removing one friction step of 300 * 0.016 leaves 595.2. A zero
    /// draggedTime gives zero speed, which OnRelease stops at once on any moving axis.
    /// </summary>
    void StartRelease()
    {
        if(dStatus != EDragStatus.Released)
        {
            return;
        }

        float velocityX = touchedPosition.x - originPosition.x; 
        float velocityY = touchedPosition.y - originPosition.y;

        float slideX = draggedTime != 0f ? velocityX / draggedTime : 0f;
        float slideY = draggedTime != 0f ? velocityY / draggedTime : 0f;

        float roleX = slideX - friction * Time.unscaledDeltaTime * prevDirection.x;
        float roleY = slideY - friction * Time.unscaledDeltaTime * prevDirection.y;
        
        slideVelocity.x = roleX;
        slideVelocity.y = roleY;
        slideVelocity.z = 0f;
        //OnDrag할 때 Update문을 돌듯이, StartRelease도 터치를 해제했을 때 한번만 실행됨
    }

    /// <summary>
    /// Eases the camera from where it stood to animationTargetCameraPosition over 0.5 unscaled
    /// seconds, so it still runs when Time.timeScale is zero. The last loop step can pass t = 1, so
    /// the position is set exactly to the target afterwards, before input is allowed again.
    /// </summary>
    private System.Collections.IEnumerator CameraAnimationCoroutine ()
    {
        float target = 0.5f;
        float current = 0;

        Vector3 nowPosition = mainCamera.transform.localPosition;
        while (current < target) 
        {
            current += Time.unscaledDeltaTime;
            mainCamera.transform.localPosition = Vector3.LerpUnclamped( nowPosition,animationTargetCameraPosition, current/target);
            Debug.Log("CameraAnimationCoroutine :: mainCamera Posistion  => " + mainCamera.transform.localPosition + " animationTargetCameraPosition Posistion  => " + animationTargetCameraPosition );
            yield return null;
        }
        mainCamera.transform.localPosition= Vector3.LerpUnclamped( nowPosition,animationTargetCameraPosition, 1.0f);
        dStatus = EDragStatus.Stopped;
    }
}
