/*
 * Places this UI element at the UI-space position of a target object, once in Awake or every frame
 * when runOnlyOnce is false.
 */
using UnityEngine;

public class UITargetFolloer : MonoBehaviour {
    public GameObject target;
    public Camera camera;
    public UIRoot uiRoot;
    private static float height;
    private static float width;
    public bool runOnlyOnce = true;

    void Awake()
    {
        if (camera == null) camera = Camera.main;
        if (uiRoot == null) uiRoot = UIRoot.list[0];
        float aspect = camera.aspect;
        height = uiRoot.activeHeight;
        width = height * aspect;
        transform.localPosition = GetUICameraPosition(camera, target);
    }

    void Update()
    {
        if (!runOnlyOnce)
        {
            transform.localPosition = GetUICameraPosition(camera, target);
    }
    }

    public static Vector3 GetUICameraPosition(Camera camera, GameObject go)
    {
        Vector3 ui_pos = camera.WorldToViewportPoint(go.transform.position);
        // Viewport 0..1 is scaled to UI units and shifted so the centre is 0; with height 720 and
        // width 1280, viewport (0.75, 0.5) gives (320, 0).
        ui_pos.x = ui_pos.x * width;
        ui_pos.y = ui_pos.y * height;
        ui_pos.x = ui_pos.x - width / 2;
        ui_pos.y = ui_pos.y - height / 2;
        ui_pos.z = 0;
        return ui_pos;
    }
}
