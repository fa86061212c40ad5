/*
 * Singleton camera that pans a map from keyboard and gamepad axes, screen-edge pushes and mouse
 * dragging with optional inertia, plus scroll-wheel zoom. Update moves the camera. LateUpdate then
 * clamps it to the city bounds, snaps x to the pixel grid and reports x to the navigation bar.
 * BlockInteraction and AllowInteraction gate input, and a separate monopoly flag can only be
 * cleared by AllowInteraction(true).
 */
using System;
using DG.Tweening;
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WorldEditorCameraController : SingletonMonoBehaviour<WorldEditorCameraController> {
    public Action OnCameraMovement;
    [SerializeField] Vector3 panningPlaneNormal = Vector3.forward;
    [SerializeField] bool keyboardControl = true;
    [SerializeField] bool draggingControl = true;
    [SerializeField] bool screenBordersControl = false;
    [SerializeField] bool mouseScrollControll = false;
    [SerializeField] float mouseScrollSpeed;
    [SerializeField] float zoomSpeed = 0.5f;
    [SerializeField] float keyboardSensitivity = 0.08f;
    [SerializeField] float gamepadSensitivity = 1f;
    [SerializeField] float screenBordersSensitivity = 4f;
    [SerializeField] float screenBordersSize = 20;
    [SerializeField] float pixelsPerUnit = 100f;
    [SerializeField] float zoomFactor = 2f;
    [SerializeField] float _pixelLockedPPU = 100f;
    [SerializeField] Vector3 cameraBuildingOffset;
    [SerializeField] GameObject cityView;
    [SerializeField] Bounds cityMapBounds;
    [SerializeField] Bounds screenBounds;
    Vector3 translation;
    Vector3 startPosition;
    Vector3 lastPosition;
    Plane panningPlane;
    Vector3 mouseDownPos;
    bool drag = false;
    float endFrameX = 0;
    float endFrameTime = 0;
    float inertia = 0;
    Vector3 inertiaMove = Vector3.zero;
    float dragTime = 0;
    float dragLength = 0;
    float inertiaInitialSpeed;
    [SerializeField] float inertiaCut = 0.01f;
    [SerializeField] bool cameraInertion = false;
    [SerializeField] float followSpeed = 2f;
    [SerializeField] float inertiaFalloff;
    [SerializeField] float inertiaCompenstion;
    [SerializeField] Camera fogFxCamera;
    [SerializeField] FogFX fogFX;
    LocationSettings locationSettings;
    bool blockInteraction = false;
    bool monopolyBlock = false;
    float delay;

    protected override void Awake() {
        base.Awake();
        panningPlane = new Plane(panningPlaneNormal, Vector3.zero);
        var pos = transform.localPosition;
        // Starts centered on the widest location: a width of 40 puts x at 20.
        pos.x = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().maxLocationWidth / 2f;
        transform.localPosition = pos;
        startPosition = lastPosition = transform.localPosition;
        // A quarter of the screen in world units: 1920x1080 at 100 pixels per unit gives extents
        // of 4.8 and 2.7.
        screenBounds.extents = new Vector3(Screen.width / pixelsPerUnit / 4, Screen.height / pixelsPerUnit / 4, 0);
        SetCityMapBounds();
    }

    public void SetCameraPosition(float x)
    {
        // NaN would otherwise be written into the transform.
        if (float.IsNaN(x))
            x = 0;
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(x, pos.y, pos.z);
    }

    public void SetZoomFactor(float newZoomFactor) {
        zoomFactor = newZoomFactor;
        UpdateCameraView();
    }

    public void UpdateCameraView()
    {
        UpdateCameraView(Screen.width, Screen.height);
    }

    public void UpdateCameraView(int screenWidth, int screenHeight)
    {
        if (Camera.main == null)
            return;
        var mainCamera = Camera.main;

        // For 1080 pixels, 100 per unit and zoom 2, the size is 2.7. The fog camera ignores zoom
        // and gets 5.4.
        mainCamera.orthographicSize = screenHeight / 2f / pixelsPerUnit / zoomFactor;
        fogFxCamera.orthographicSize = screenHeight / pixelsPerUnit / 2;
        fogFX.Init(screenWidth, screenHeight);
        
    }

    public void BlockInteraction(bool monopoly = false) {
        blockInteraction = true;
        // Update stops on either flag, but drag handling and the LateUpdate clamp check only
        // blockInteraction.
        if(monopoly) monopolyBlock = true;
    }

    public void AllowInteraction(bool monopoly = false) {
        FlushInertia();
        blockInteraction = false;
        if(monopoly) monopolyBlock = false;
    }

    void SetCityMapBounds() {
        // Width adds screen extents times followSpeed to the widest location: 40 + 4.8 * 2 = 49.6.
        // The center uses screenBounds.center, which Awake never sets.
        cityMapBounds.size = new Vector3(StreamingAssetManager.Instance.GetSettings<GlobalSettings>().maxLocationWidth + screenBounds.extents.x * followSpeed, StreamingAssetManager.Instance.GetSettings<GlobalSettings>().maxLocationHeight, 0);
        cityMapBounds.center = new Vector3(screenBounds.center.x, 0, 0);
    }

    public void ResetPosition() {
        transform.localPosition = startPosition;
    }

    public void GoToLastPosition() {
        transform.localPosition = lastPosition;
    }
    /// <summary>
    /// Ring buffer of the last three Mouse X values while dragging. currFrame is static, never
    /// reset and taken modulo 3.
    /// </summary>
    private float[] mouseDeltas = new float[3];
    private const int framesToColletDelta = 3;
    private static int currFrame = 0;
    void Update() {
        if(SceneFadeInOut.Instance.IsInSceneTransition()) return;

		// lastPosition is saved at the end of the previous Update, before LateUpdate clamps and
		// snaps, so those corrections also fire this event on the next frame.
		if (lastPosition != transform.localPosition && OnCameraMovement != null) OnCameraMovement();

        if(blockInteraction || monopolyBlock) return;

        if(keyboardControl) {
            // Panning is skipped while an InputField is selected, so typing does not move the
            // camera.
            if(EventSystem.current.currentSelectedGameObject == null || EventSystem.current.currentSelectedGameObject.GetComponent<InputField>() == null)
                translation = new Vector2(Input.GetAxis("Horizontal") * keyboardSensitivity + InputManager.Instance.player.GetAxis("HorizontalMap") * gamepadSensitivity,
                                          Input.GetAxis("Vertical")* keyboardSensitivity + InputManager.Instance.player.GetAxis("VerticalMap") * gamepadSensitivity);
            else
                translation = Vector3.zero;
        }

        if(mouseScrollControll && !UIManager.Instance.IsAnyWindowOpen()) {
            float _mouseScroll = Input.GetAxis("Mouse ScrollWheel");
            // With zoom 2, scroll 0.1 and speed 0.5, the result 2.05 clamps to 2.
            SetZoomFactor(Mathf.Clamp(zoomFactor + _mouseScroll * zoomSpeed, 0.5f, 2));
        }

        if (screenBordersControl)
        {
            // Later checks overwrite earlier ones, so in a corner the vertical push wins.
            if (Input.mousePosition.x < screenBordersSize)
                translation = Vector3.right * -screenBordersSensitivity * Time.deltaTime;
            if (Input.mousePosition.x >= Screen.width - screenBordersSize)
                translation = Vector3.right * screenBordersSensitivity * Time.deltaTime;
            if (Input.mousePosition.y < screenBordersSize)
                translation = Vector3.up * -screenBordersSensitivity * Time.deltaTime;
            if (Input.mousePosition.y > Screen.height - screenBordersSize)
                translation = Vector3.up * screenBordersSensitivity * Time.deltaTime;
        }
            
        transform.localPosition += translation;

        if (draggingControl && !blockInteraction && !TimeManager.IsTimeFrozen()) {
            float dist;
            Ray mouseRay = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
            if (Input.GetMouseButtonDown(0))
            {
                // Returning here also skips saving lastPosition for this frame.
                if(UIInputFilter.IsPointerOverUI())
                    return;
                inertia = 0f;
                panningPlane.Raycast(mouseRay, out dist);
                mouseDownPos = mouseRay.GetPoint(dist);
                drag = true;
                Array.Clear(mouseDeltas, 0, mouseDeltas.Length);
                // Stops the DOTween tween with id "7" without completing it.
                DOTween.Kill("7", false);
            }
            else if (Input.GetMouseButton(0))
            {
                if (drag)
                {
                    panningPlane.Raycast(mouseRay, out dist);
                    Vector3 relativeMousePosition = mouseRay.GetPoint(dist);
                    // Shifting by press point minus current point keeps the grabbed world point
                    // under the cursor.
                    transform.localPosition += mouseDownPos - relativeMousePosition;

                    mouseDeltas[currFrame++ % framesToColletDelta] = Input.GetAxis("Mouse X");
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                bool wasDragging = drag;
                drag = false;
                if (wasDragging && !UIInputFilter.IsPointerOverUI()) {
                    inertia = 0f;
                    for(int i = 0; i < framesToColletDelta; i++) {
                        inertia += mouseDeltas[i];
                    }
                    // For deltas 1, 2 and 3 with compensation 0.5, inertia is 3.
                    inertia = inertia * inertiaCompenstion;
                } else {
                    inertia = 0f;
                }
            }
            else
            {
                drag = false;
                if (cameraInertion && Mathf.Abs(inertia) > inertiaCut)
                {
                    // Inertia decays by inertiaFalloff each idle frame: 3 with 0.1 becomes 2.7.
                    // Movement is subtracted to match the drag direction, and it stops once the
                    // magnitude falls to inertiaCut or below.
                    inertia -= inertia * inertiaFalloff;
                    inertiaMove.x = inertia;
                    transform.localPosition -= inertiaMove;
                }
            }
        }
        lastPosition = transform.localPosition;
    }

    void FlushInertia() {
        inertia = 0;
    }

    void LateUpdate()
    {
        if(!blockInteraction)
        {
            // Displacement is measured from startPosition, so the bounds move with the camera.
            Vector2 offset = CalculateOffset(transform.localPosition - startPosition);
            transform.localPosition += (Vector3)offset;
        }
        SubPixelMovementCompensation();
        // Called after clamping and snapping, so the selector matches the final x.
        SingletonMonoBehaviour<EditorNavigationBar>.Instance.UpdateSelectorPos(transform.localPosition.x);
	}
    
    /// <summary>
    /// Shifts the map bounds by delta and returns the correction that pulls their edges back over
    /// the screen bounds. Example: map min x -24.8 moved by 25 is 0.2, above a screen min of -4.8,
    /// so x gets -5.0. Y checks the top edge first.
    /// </summary>
    Vector2 CalculateOffset(Vector2 delta)
    {
        Vector2 offset = Vector2.zero;
        Vector2 mapMin = cityMapBounds.min;
        Vector2 mapMax = cityMapBounds.max;
        mapMin.x += delta.x;
        mapMax.x += delta.x;

        if (mapMin.x > screenBounds.min.x)
            offset.x = screenBounds.min.x - mapMin.x;
        else if(mapMax.x < screenBounds.max.x)
            offset.x = screenBounds.max.x - mapMax.x;
        mapMin.y += delta.y;
        mapMax.y += delta.y;
        if (mapMax.y < screenBounds.max.y)
            offset.y = screenBounds.max.y - mapMax.y;
        else if(mapMin.y > screenBounds.min.y)
            offset.y = screenBounds.min.y - mapMin.y;

        return offset;
    }

    void SubPixelMovementCompensation()
    {
        var temp = transform.position;
        // Only x is snapped, to multiples of 1 / _pixelLockedPPU. At 100, x = 3.604 becomes 3.6.
        float x = Mathf.Round(_pixelLockedPPU * transform.position.x);
        transform.position = new Vector3(x / _pixelLockedPPU, temp.y, temp.z);
    }
}
