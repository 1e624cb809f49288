/*
 * Keeps the orthographic camera framing its targets and adds zoom, slow-motion and shake effects.
 * Awake subscribes to two notifications and derives the UI width from the camera aspect. Reset
 * then restarts two loops: FindMaxCameraScale measures the zoom-out size, and
 * FollowTargetCoroutine moves cameraMove toward the average screen offset of the follow targets
 * every frame. Zoom calls set orghographicTargetSize and restart CameraZoomInCoroutine, which
 * lerps the size toward it; the target-zoom effects also hold Time.timeScale at 0.1 and restore it
 * afterwards. Giant zombie attacks and critical bullet hits start a shake on this component's own
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 카메라
/// </summary>
public class CameraEffectController : SceneSingleton<CameraEffectController>
{
    /// <summary>
    /// Static, so every instance shares them; ZoomIn and the zoom effects aim at the minimum, and
    /// FindMaxCameraScale overwrites the maximum with the size it measures.
    /// </summary>
    public static float minOrthographicSize = 3.6f;
    public static float maxOrthographicSize = 6f;

    /// <summary>
    /// UIRoot
    /// </summary>
    public UIRoot uiRoot;

    /// <summary>
    /// UIPanel
    /// </summary>
    public UIPanel uiPanel;

    /// <summary>
    /// 카메라 이동 오브젝트
    /// </summary>
    public GameObject cameraMove;

    /// <summary>
    /// Camera
    /// </summary>
    public Camera camera;

    /// <summary>
    /// 카메라가 쫓아갈 오브젝트 리스트 (여러개의 타겟을 가질 수 있음)
    /// </summary>
    public List<GameObject> cameraFollowTargetList;

    /// <summary>
    /// UI사이즈 width
    /// </summary>
    public float width;

    /// <summary>
    /// UI사이즈 height
    /// </summary>
    public float height;

    /// <summary>
    /// 스크린샷 모드
    /// </summary>
    private bool screenShotMode;

    public GameObject cameraBoundaryObjectLeft;
    public GameObject cameraBoundaryObjectRight;
    public GameObject cameraBoundaryObjectTop;
    public GameObject cameraBoundaryObjectBottom;

    /// <summary>
    /// The size CameraZoomInCoroutine lerps toward; it is set by ZoomIn, ZoomOut, the target-zoom
    /// coroutines and FindMaxCameraScale.
    /// </summary>
    public float orghographicTargetSize = 6f;
    /// <summary>
    /// Length of each zoom lerp, counted with Time.deltaTime times the TransformBehaviour's
    /// TimeScale.
    /// </summary>
    public float zoomInTime = 1f;
    /// <summary>
    /// The time scale that the slow-motion effects restore; it is captured only when the current
    /// scale is at least 1, so the 0.1 of a running effect is never saved as the original.
    /// </summary>
    private float originTimeScale = 1f;

    void Awake()
    {
        // 카메라 연출
        if (NotificationCenter.Instance != null)
        {
            NotificationCenter notiCenter = NotificationCenter.Instance;

            // Both observers are removed again in OnDestroy.
            notiCenter.AddObserver(On_ZombieAnimationControll_Attack, Message.ZombieAnimationController_Attack);
            notiCenter.AddObserver(On_Bullet_MakeDamage, Message.Bullet_MakeDamage);
        }

        // 비율
        float aspect = camera.aspect;
        this.height = uiRoot.activeHeight;
        // Width follows the camera aspect, e.g. activeHeight 720 at aspect 16/9 gives 1280; these
        // sizes turn viewport coordinates into UI units in the GetUICameraPosition methods.
        this.width = this.height * aspect;

        // 리셋
        Reset();
    }

    void OnDestroy()
    {
        // 카메라 연출
        if (NotificationCenter.Instance != null)
        {
            NotificationCenter notiCenter = NotificationCenter.Instance;

            notiCenter.RemoveObserver(On_ZombieAnimationControll_Attack);
            notiCenter.RemoveObserver(On_Bullet_MakeDamage);
        }
    }

    /// <summary>
    /// Stops every coroutine on this component and on cameraMove's TransformBehaviour, which also
    /// ends any running zoom or shake. It then clears the targets, leaves screenshot mode and
    /// starts both loops fresh.
    /// </summary>
    public void Reset()
    {
        TransformBehaviour cameraMoveAni = TransformBehaviour.GetTransformBehaviour(cameraMove);
        cameraMoveAni.StopAllCoroutines();
        StopAllCoroutines();

        cameraFollowTargetList.Clear();
        screenShotMode = false;

        // Started by name so it can be stopped by name; the follow loop is started from an
        // IEnumerator, so only StopAllCoroutines ends it.
        StopCoroutine(nameof(FindMaxCameraScale));
        StartCoroutine(nameof(FindMaxCameraScale));
        StartCoroutine(FollowTargetCoroutine());
    }

    public void Shake(float distance)
    {
        // Restarting by name makes a new shake replace a running one instead of stacking with it.
        StopCoroutine(nameof(ShakeCoroutine));
        StartCoroutine(nameof(ShakeCoroutine), distance);
    }

    /// <summary>
    /// 카메라 타겟을 추가한다. (한개 이상의 타겟을 줄수있으며 모든 타겟은 화면에 표시됨)
    /// </summary>
    /// <param name="target"></param>
    public void AddFollow (GameObject target)
    {
        if (target == null)
            return;

        // Duplicates are ignored here, but AddTarget, ZoomInTarget and ZoomInTargetAndStop add
        // without checks, so an object added twice counts twice in the follow average.
        if (!cameraFollowTargetList.Contains(target))
            cameraFollowTargetList.Add(target);
    }

    /// <summary>
    /// 카메라 타겟을 제거한다.
    /// </summary>
    /// <param name="target"></param>
    public void RemoveFollow (GameObject target)
    {
        // List.Remove drops only the first matching entry.
        if (cameraFollowTargetList.Contains(target))
            cameraFollowTargetList.Remove(target);
    }

    /// <summary>
    /// 카메라 줌인
    /// </summary>
    public void ZoomIn ()
    {
        orghographicTargetSize = minOrthographicSize;

        StopCoroutine(nameof(CameraZoomInCoroutine));
        StartCoroutine(nameof(CameraZoomInCoroutine));
    }

    /// <summary>
    /// 카메라 줌아웃
    /// </summary>
    public void ZoomOut ()
    {
        orghographicTargetSize = maxOrthographicSize;

        StopCoroutine(nameof(CameraZoomInCoroutine));
        StartCoroutine(nameof(CameraZoomInCoroutine));
    }

    /// <summary>
    /// TargetTower로 줌인 하고 잠시후 원래 자리로 돌아온다. (스킬용 연출)
    /// </summary>
    /// <param name="target"></param>
    public void ZoomInTarget(GameObject target)
    {
        // The target stays in the list until ZoomInCoroutine clears it after zooming in.
        cameraFollowTargetList.Add(target);

        StopCoroutine(nameof(ZoomInCoroutine));
        StartCoroutine(nameof(ZoomInCoroutine));
    }

    /// <summary>
    /// TargetTower로 줌인 하고 그 상태를 유지한다. (스킬용 연출)
    /// </summary>
    /// <param name="target"></param>
    public void ZoomInTargetAndStop(GameObject target)
    {
        // Unlike ZoomInTarget, the list is not cleared afterwards, so the camera keeps following
        // this target.
        cameraFollowTargetList.Add(target);

        StopCoroutine(nameof(ZoomInAndStopCoroutine));
        StartCoroutine(nameof(ZoomInAndStopCoroutine));
    }

    /// <summary>
    /// 타겟을 추가한다.
    /// </summary>
    /// <param name="target"></param>
    public void AddTarget(GameObject target)
    {
        cameraFollowTargetList.Add(target);
    }

    /// <summary>
    /// 타겟 리스트를 초기화한다.
    /// </summary>
    public void ClearTarget()
    {
        cameraFollowTargetList.Clear();
    }

    /// <summary>
    /// 스크린샷 모드 (타겟 추적을 하지 않는다)
    /// </summary>
    /// <param name="screenShotMode"></param>
    public void SetScreenShotMode (bool screenShotMode)
    {
        this.screenShotMode = screenShotMode;
    }

    /// <summary>
    /// 스크린샷 모드인지 가져온다.
    /// </summary>
    /// <returns></returns>
    public bool IsScreenShotMode ()
    {
        return this.screenShotMode;
    }

    /// <summary>
    /// 타겟을 추적하는 코루틴
    /// </summary>
    /// <returns></returns>
    IEnumerator FollowTargetCoroutine()
    {
        TransformBehaviour cameraMoveAni = TransformBehaviour.GetTransformBehaviour(cameraMove);
        // Set so the follow motion runs at normal speed while the zoom effects hold Time.timeScale
        // at 0.1.
        cameraMoveAni.ignoreTimeScale = true;

        Vector3 targetPosition = Vector3.zero;

        while (true)
        {
            if (!screenShotMode)
            {
                // 타겟을 추적한다.
                if (cameraFollowTargetList.Count > 0)
                {
                    // 이동할 위치를 정함
                    targetPosition = Vector3.zero;
                    for (int i = 0; i < cameraFollowTargetList.Count; i++)
                    {
                        // Null entries add nothing, but they still count in the divisor below,
                        // which pulls the average toward zero.
                        if (cameraFollowTargetList[i] != null)
                            targetPosition += GetUICameraPosition(cameraFollowTargetList[i]);
                    }

                    // 중간값으로 이동시킴
                    targetPosition /= cameraFollowTargetList.Count;
                    // Example: offsets (100,0) and (300,0) average to (200,0); at orthographicSize
                    // 6 this becomes (1200,0), added to the current local position.
                    targetPosition *= camera.orthographicSize;

                    // The previous tween is stopped by its method name, so each frame starts a
                    // fresh 0.5 s tween from the current position and the camera eases toward the
                    // targets instead of jumping.
                    cameraMoveAni.StopCoroutine(cameraMoveAni.moveLocalFunc.Method.Name);
                    cameraMoveAni.PlayAnimation(cameraMoveAni.moveLocalFunc, new TransformData<Vector3>(cameraMoveAni.transform.localPosition, cameraMoveAni.transform.localPosition + targetPosition, 0.5f));
                }
                else
                {
                    cameraMoveAni.StopCoroutine(cameraMoveAni.moveLocalFunc.Method.Name);
                    // With no targets the camera eases back to its local origin.
                    cameraMoveAni.PlayAnimation(cameraMoveAni.moveLocalFunc, new TransformData<Vector3>(cameraMoveAni.transform.localPosition, Vector3.zero, 0.5f));
                }
            }
            else 
            {
                // In screenshot mode this and the yield below make each pass wait two frames.
                yield return null;
            }

            yield return null;
        }
    }

    /// <summary>
    /// 카메라 확대
    /// </summary>
    /// <returns></returns>
    IEnumerator CameraZoomInCoroutine()
    {
        TransformBehaviour cameraMoveAni = TransformBehaviour.GetTransformBehaviour(cameraMove);
        cameraMoveAni.ignoreTimeScale = true;

        float prevSize = camera.orthographicSize;
        float newSize = orghographicTargetSize;

        float elapsed = 0f;
        float duration = zoomInTime;

        while (elapsed < duration)
        {
            // LerpUnclamped can overshoot slightly on the last frame, so the size is set exactly
            // after the loop.
            elapsed += Time.deltaTime * cameraMoveAni.TimeScale;
            camera.orthographicSize = Mathf.LerpUnclamped(prevSize, newSize, elapsed / duration);

            yield return null;
        }

        camera.orthographicSize = newSize;
        // Every zoom ends by restoring originTimeScale, including plain ZoomIn and ZoomOut.
        Time.timeScale = originTimeScale;
    }

    /// <summary>
    /// 카메라 줌인 후 다시 줌아웃한다.
    /// </summary>
    /// <returns></returns>
    IEnumerator ZoomInCoroutine()
    {
        if (Time.timeScale >= 1f)
            originTimeScale = Time.timeScale;

        Time.timeScale = 0.1f;

        orghographicTargetSize = minOrthographicSize;

        TransformBehaviour cameraMoveAni = TransformBehaviour.GetTransformBehaviour(cameraMove);
        cameraMoveAni.ignoreTimeScale = true;

        yield return StartCoroutine(CameraZoomInCoroutine());
        // The nested zoom has just restored the original scale, so the slow motion is set again.
        // WaitForSeconds counts scaled time: 1 × 0.1 = 0.1 scaled seconds is about one real second
        // at scale 0.1.
        Time.timeScale = 0.1f;
        yield return new WaitForSeconds(1f * Time.timeScale);

        // With the list cleared, the follow loop moves the camera back to origin while the size
        // returns to the maximum.
        cameraFollowTargetList.Clear();
        orghographicTargetSize = maxOrthographicSize;
        yield return StartCoroutine(CameraZoomInCoroutine());
        Time.timeScale = 0.1f;
        // 0.5 × 0.1 scaled seconds is about half a real second.
        yield return new WaitForSeconds(0.5f * Time.timeScale);

        Time.timeScale = originTimeScale;
    }

    /// <summary>
    /// 카메라 줌인 후 그 상태를 유지한다.
    /// </summary>
    /// <returns></returns>
    IEnumerator ZoomInAndStopCoroutine()
    {
        if (Time.timeScale >= 1f)
            originTimeScale = Time.timeScale;

        Time.timeScale = 0.1f;

        orghographicTargetSize = minOrthographicSize;

        TransformBehaviour cameraMoveAni = TransformBehaviour.GetTransformBehaviour(cameraMove);
        cameraMoveAni.ignoreTimeScale = true;

        yield return StartCoroutine(CameraZoomInCoroutine());
        Time.timeScale = 0.1f;
        yield return new WaitForSeconds(1f * Time.timeScale);

        // Time returns to normal, but the zoomed size and the target stay.
        Time.timeScale = originTimeScale;
    }

    /// <summary>
    /// 카메라 최대값 구하기
    /// </summary>
    /// <returns></returns>
    IEnumerator FindMaxCameraScale()
    {
        // Waits one frame before reading the waypoints.
        yield return null;

        var list = MoveWay.GetAllPoints();

        // The camera is centred and set to the current maximum before measuring, so the follow
        // offset does not affect the result.
        cameraMove.transform.localPosition = Vector3.zero;

        float cameraSize = maxOrthographicSize;
        camera.orthographicSize = cameraSize;

        while (true)
        {
            for (int i = 0; i < list.Count; i ++) 
            {
                var p = list[i];
                
                // Points whose parent name lacks "ZombieMoveWay" are not measured.
                if (!p.transform.parent.name.Contains("ZombieMoveWay"))
                {
                    list.Remove(p);
                    // Stepping i back after Remove makes the loop check the element that moved
                    // into this slot.
                    i--;
                }
                else 
                {
                    // Points already left of viewport x 0.99 are removed for good, so each pass
                    // tests only the points still at or past the right edge.
                    if (camera.WorldToViewportPoint(p.transform.position).x < 0.99f)
                    {
                        list.Remove(p);
                        i--;
                    }
                }
            }

            if (list.Count > 0)
            {
                // The size grows by 0.1 per pass; the loop never yields, so the whole search runs
                // within one frame.
                cameraSize += 0.1f;
                camera.orthographicSize = cameraSize;
            }
            else
            {
                break;
            }
        }

        camera.orthographicSize = cameraSize;
        // Stored in the static field, so later ZoomOut calls and zoom effects return to the
        // measured size.
        CameraEffectController.maxOrthographicSize = cameraSize;
        this.orghographicTargetSize = cameraSize;
    }

    /// <summary>
    /// 카메라 Shake
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    IEnumerator ShakeCoroutine(object obj)
    {
        // The shake animates this component's own object, while the follow loop animates
        // cameraMove.
        TransformBehaviour shakeAni = TransformBehaviour.GetTransformBehaviour(gameObject);
        shakeAni.ignoreTimeScale = true;

        // obj must be a boxed float, which Shake supplies.
        float distance = (float)obj;

        while (distance > 0f)
        {
            Vector3 offset = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0);
            offset.Normalize();
            offset *= distance;

            shakeAni.PlayAnimation(shakeAni.moveLocalFunc, new TransformData<Vector3> (Vector3.zero, offset, 0.1f, TransformMethod.Bounce));
            // Each step is a 0.1 s bounce of the current amplitude in a random direction, and the
            // amplitude then drops by 10: Shake(80) gives eight steps (80, 70, … 10), Shake(30)
            // three. The scaled wait makes steps last about one real second each during 0.1 slow
            // motion.
            distance -= 10f;

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// BlockDestroy 모션시 카메라 semi 흔들림 연출
    /// </summary>
    /// <param name="notification"></param>
    void On_ZombieAnimationControll_Attack(Notification notification)
    {
        // Only zombies whose object name contains "Giant" start a shake.
        Zombie zombie = (Zombie)notification.userInfo["zombie"];

        // 블럭을 파괴하는 좀비가 Giant 좀비일 때 
        if (zombie != null && zombie.name.Contains ("Giant"))
        {
            Shake(80f);
        }
    }

    /// <summary>
    /// 총알 데미지가 크리티컬이면 카메라를 흔든다.
    /// </summary>
    /// <param name="notification"></param>
    void On_Bullet_MakeDamage(Notification notification)
    {
        Bullet bullet = (Bullet)notification.userInfo["bullet"];
        BulletShotData shotData = (BulletShotData)notification.userInfo["shotData"];

        // 총알로 Damage 입히는 함수에서의 damage 값
        float damage = (float)notification.userInfo["damage"];

        // 크리연출 흔들기
        bool isCritical = (bool)notification.userInfo["isCritical"];
        // Critical hits start a shake with amplitude 30.
        if (isCritical)
        {
            Shake(30f);
        }
    }

    /// <summary>
    /// UI에서 카메라 위치를 변환 (Worldpostion)
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public Vector3 GetUICameraPosition(GameObject go)
    {
        // Viewport coordinates (0 to 1) are scaled to UI units and shifted so the screen centre is
        // zero. Example: with width 1280 and height 720, viewport (0.75, 0.5) becomes (960, 360)
        // and then (320, 0); z is dropped.
        var pos = camera.WorldToViewportPoint(go.transform.position);
        
        Vector3 newPos = pos;
        newPos.x = newPos.x * width;
        newPos.y = newPos.y * height;

        // 화면 중앙으로 이동
        newPos.x = newPos.x - width / 2f;
        newPos.y = newPos.y - height / 2f;
        newPos.z = 0f;

        return newPos;
    }

    /// <summary>
    /// UI에서 카메라 위치를 변환 (Viewport)
    /// </summary>
    /// <param name="wPosition"></param>
    /// <returns></returns>
    public Vector3 GetUICameraPositionFromWorldPoistion(Vector3 wPosition)
    {
        // Same conversion as GetUICameraPosition, but it starts from a world position instead of
        // an object.
        var pos = camera.WorldToViewportPoint(wPosition);

        Vector3 newPos = pos;
        newPos.x = newPos.x * width;
        newPos.y = newPos.y * height;

        // 화면 중앙으로 이동
        newPos.x = newPos.x - width / 2f;
        newPos.y = newPos.y - height / 2f;
        newPos.z = 0f;

        return newPos;
    }
}
