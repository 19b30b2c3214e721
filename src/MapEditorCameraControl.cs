/*
 * Moves the map editor camera. Each frame it reads the pointer's click target and world position.
 * Once EnableInputs has run and movementBlockers is empty, it applies move, drag and scroll zoom
 * to a follow point and zoom value, which CameraFollowZoom reads through getters. InitializeCamera
 * supplies the bounds those handlers clamp to. Only the CameraControls and Touch action maps are
 * enabled, so this class handles no clicking or shortcut actions.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

public class MapEditorCameraControl : MySingleton<MapEditorCameraControl>
{
    [SerializeField]CameraFollowZoom cameraFollowZoom = null;
    InputControls inputs;

    bool allowCameraMovement;

    public List<object> movementBlockers;
    Vector3 cameraFollowPosition;
    bool drag = false;

    Vector3 dragOrigin;
    Vector3 cameraDifference;

    Vector2 moveLimitX;
    Vector2 moveLimitY;
    float zoom = 11.25f;
    Vector2 zoomLimit;
    public static event Action<float, Vector2> onZoom;

    MapUtils.ClickTarget clickTarget;
    Vector3 mouseWorldPosition;

    public override void Awake()
    {
        base.Awake();
        inputs = new InputControls();
        movementBlockers = new List<object>();
    }

    void OnEnable()
    {
        inputs.CameraControls.Enable();
        inputs.Touch.Enable();
    }

    void OnDisable()
    {
        inputs.CameraControls.Disable();
        inputs.Touch.Disable();
    }

    void Update()
    {
        // The click target is read before the handlers run, so drag and zoom can ignore the
        // pointer while it is over UI.
        clickTarget = MapUtils.GetClickTarget(cameraFollowZoom.mainCamera, out Vector3 mousePos);
        mouseWorldPosition = mousePos;

        if (allowCameraMovement && movementBlockers.Count == 0)
        {
            HandleCameraMoveInput();
            HandleCameraDragInput();
            HandleCameraZoomInput();
        }
    }

    /// <summary>
    /// Example: a 200×100 grid with cellSize 0.5 centered at (0,0) gives X limits -50..50, Y limits
    /// -25..25, zoom limits 3..50 and a starting zoom of 37.5.
    /// </summary>
    public void InitializeCamera(int width, int height, Vector2 mapCenter, float cellSize)
    {
        //initialize camera position
        moveLimitX = new Vector2(mapCenter.x - width * cellSize / 2, mapCenter.x + width * cellSize / 2);
        moveLimitY = new Vector2(mapCenter.y - height * cellSize / 2, mapCenter.y + height * cellSize / 2);
        zoomLimit = new Vector2(3, height * cellSize);

        Camera cam = Camera.main;
        Vector3 startTransform = new Vector3(mapCenter.x, mapCenter.y, cam.transform.position.z);
        cam.transform.position = startTransform;
        cameraFollowPosition = startTransform;
        zoom = height * cellSize * 0.75f;
        cameraFollowZoom.Setup(() => cameraFollowPosition, () => zoom);
    }

    /// <summary>
    /// Only sets the flag that Update checks. Nothing in this class clears it again.
    /// </summary>
    public void EnableInputs()
    {
        if (allowCameraMovement)
        {
            return;
        }

        allowCameraMovement = true;
    }

    #region camera
    public void HandleCameraMoveInput()
    {
        Vector2 moveAmount = inputs.CameraControls.MoveCamera.ReadValue<Vector2>();

        // Unscaled time keeps panning at 20 units a second per unit of input even when
        // Time.timeScale is 0.
        cameraFollowPosition += (Vector3)moveAmount * 20 * Time.unscaledDeltaTime;

        cameraFollowPosition.x = Mathf.Clamp(cameraFollowPosition.x, moveLimitX.x, moveLimitX.y);
        cameraFollowPosition.y = Mathf.Clamp(cameraFollowPosition.y, moveLimitY.x, moveLimitY.y);
    }

    /// <summary>
    /// Keeps the world point grabbed at drag start under the cursor by setting the follow point to
    /// dragOrigin minus the cursor's offset from the camera. The drag ends when the button is
    /// released or the pointer is over UI.
    /// </summary>
    public void HandleCameraDragInput()
    {
        if (inputs.CameraControls.DragCamera.inProgress && clickTarget != MapUtils.ClickTarget.UI)
        {
            cameraDifference = mouseWorldPosition - cameraFollowZoom.mainCamera.transform.position;
            if (!drag)
            {
                drag = true;
                dragOrigin = mouseWorldPosition;
            }
        }
        else
        {
            drag = false;
        }
        if (drag)
        {
            cameraFollowPosition = dragOrigin - cameraDifference;
        }
    }

    public void HandleCameraZoomInput()
    {
        if (clickTarget == MapUtils.ClickTarget.UI)
        {
            return;
        }
        // Scroll is scaled by frame time and Settings.scrollSensitivity. For example, a value of
        // 120 over 0.02 s with sensitivity 1 lowers zoom by 2.4, before clamping to zoomLimit.
        zoom -= inputs.CameraControls.ZoomCamera.ReadValue<float>() * Time.unscaledDeltaTime * Settings.scrollSensitivity;
        zoom = Mathf.Clamp(zoom, zoomLimit.x, zoomLimit.y);
        onZoom?.Invoke(zoom, zoomLimit);
    }

    /// <summary>
    /// Takes the value as given; HandleCameraZoomInput clamps it to zoomLimit on its next run.
    /// </summary>
    public void SetZoom(float zoomAmount)
    {
        zoom = zoomAmount;
        onZoom?.Invoke(zoom, zoomLimit);
    }

    #endregion
}
