/*
 * Drives map-screen input. Each frame it caches the pointer's click target and world position. It
 * turns clicks into nation selection or brush painting and maps Escape onto a chain of panel
 * closes. It also moves a follow point and a zoom value, which CameraFollowZoom reads through
 * getters. InitializeCamera supplies the move and zoom limits the camera handlers clamp to.
 * EnableInputs unlocks camera movement and subscribes the action callbacks. The callbacks act on
 * the clickTarget and mouseWorldPosition that Update last stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class Inputs : MySingleton<Inputs>
{
    InputControls inputs;

    [SerializeField] CameraFollowZoom cameraMovement = null;

    bool allowCameraMovement;

    Vector3 cameraFollowPosition;
    bool drag = false;
    Vector3 dragOrigin;
    Vector3 cameraDifference;

    /// <summary>
    /// While this list holds any entry of any type, Update skips camera move, drag and zoom.
    /// </summary>
    public List<object> movementBlockers;
    [SerializeField] ToggleGroup leftClickPreventerToggles = null;

    Vector2 moveLimitX;
    Vector2 moveLimitY;
    float zoom = 11.25f;
    Vector2 zoomLimit;
    public static event Action<float, Vector2> onZoom;

    MapUtils.ClickTarget clickTarget;
    Vector3 mouseWorldPosition;
    LandTile tileUnderMouse;

    /// <summary>
    /// Set when the application regains focus. The next click then recomputes the click target
    /// first, because the value Update cached may predate the focus change.
    /// </summary>
    bool doubleCheckOnFocus;

    public override void Awake()
    {
        base.Awake();
        inputs = new InputControls();
        movementBlockers = new List<object>();
    }

    void OnEnable()
    {
        inputs.Enable();
    }

    void OnDisable()
    {
        inputs.Disable();
    }

    void Update()
    {
        // The click target is refreshed before OnLeftHeld and the camera handlers, so they all
        // work from this frame's pointer state.
        GetClickTargetAndMousePosition();
        OnLeftHeld();

        if(allowCameraMovement && movementBlockers.Count == 0)
        {
            HandleCameraMoveInput();
            HandleCameraDragInput();
            HandleCameraZoomInput();
        }
    }

    /// <summary>
    /// Example: a 100×50 grid with cellSize 1 centered at (50,25) gives X limits 0..100, Y limits
    /// 0..50, zoom limits 3..50 and a starting zoom of 37.5.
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
        // Passing lambdas lets CameraFollowZoom read the current follow position and zoom each
        // time it calls them, not the values at setup.
        cameraMovement.Setup(() => cameraFollowPosition, () => zoom);
    }

    public void EnableInputs()
    {
        // The flag guard keeps repeated calls from subscribing each callback more than once.
        if (allowCameraMovement)
        {
            return;
        }

        allowCameraMovement = true;

        inputs.Shortcuts.Screenshot.performed += OnScreenshotF11;
        inputs.MapClicking.LeftClick.started += OnLeftStarted;
        inputs.MapClicking.RightClick.performed += OnRightClick;
        inputs.CameraControls.FocusOnNation.performed += OnFocusNation;
        inputs.Shortcuts.LeftAlt.started += OnAltStarted;
        inputs.Shortcuts.LeftAlt.canceled += OnAltCanceled;
        inputs.Shortcuts.Esc.started += OnEscStarted;
    }

    private void OnApplicationFocus(bool focus)
    {
        if(focus)
        {
            doubleCheckOnFocus = true;
        }
    }

    void GetClickTargetAndMousePosition()
    {
        clickTarget = MapUtils.GetClickTarget(cameraMovement.mainCamera, out Vector3 mousePos);
        mouseWorldPosition = mousePos;
    }

    #region mouse actions

    /// <summary>
    /// Runs the same selection logic as a tap, then chooses a sound. With terrain painting active
    /// and the pointer off UI, holding Alt plays a small click and skips the brush sound.
    /// Otherwise, painting over the map plays the brush sound.
    /// </summary>
    void OnLeftStarted(InputAction.CallbackContext context)
    {
        if(doubleCheckOnFocus)
        {
            doubleCheckOnFocus = false;
            GetClickTargetAndMousePosition();
        }

        PerformLeftTapAndClickActions();

        if (AreaPainter.Instance.IsPaintingTerrain() && clickTarget != MapUtils.ClickTarget.UI)
        {
            if (inputs.Shortcuts.LeftAlt.inProgress)
            {
                UISounds.Instance.PlaySmallButtonClick();
                return;
            }
        }

        if (AreaPainter.Instance.IsPainting() && !isPressingAlt() && clickTarget == MapUtils.ClickTarget.Map)
        {
            UISounds.Instance.PlayBrushSound();
        }
    }

    void OnLeftTap(InputAction.CallbackContext context)
    {
        PerformLeftTapAndClickActions();
    }

    /// <summary>
    /// On the map, the click goes to leftClickWhileToggleOn listeners if any toggle in
    /// leftClickPreventerToggles is on; otherwise it selects the tile's nation. Clicking empty
    /// space clears the selection. onNonUIClick fires in both of these cases but not for clicks on
    /// UI.
    /// </summary>
    void PerformLeftTapAndClickActions()
    {
        if (clickTarget == MapUtils.ClickTarget.Map)
        {
            tileUnderMouse = Map.grid.GetValue(mouseWorldPosition);
            if (leftClickPreventerToggles.AnyTogglesOn())
            {
                leftClickWhileToggleOn?.Invoke(tileUnderMouse);
            }
            else ClickAndSwitchNation(tileUnderMouse);
            onNonUIClick?.Invoke();
        }
        else if (clickTarget == MapUtils.ClickTarget.NoTarget)
        {
            Session.Instance.SetSelectedNation(null);
            onNonUIClick?.Invoke();
        }
    }

    public static event Action<LandTile> leftClickWhileToggleOn;

    /// <summary>
    /// Called every frame from Update rather than from an action callback, so painting continues as
    /// long as the button stays down. Painting stops for a second touch, Alt, a pointer off the
    /// map, painting being off, or an active mask toggle.
    /// </summary>
    void OnLeftHeld()
    {
        if(!inputs.MapClicking.LeftClick.inProgress) return;

        if (!inputs.Touch.SecondTouch.inProgress && !isPressingAlt() && clickTarget == MapUtils.ClickTarget.Map && AreaPainter.Instance.IsPainting() && !DoubleToggleManager.Instance.MaskToggleIsActive())
        {
            AreaPainter.Instance.Paint(mouseWorldPosition);
        }
    }

    void OnRightClick(InputAction.CallbackContext context)
    {
        if (doubleCheckOnFocus)
        {
            doubleCheckOnFocus = false;
            GetClickTargetAndMousePosition();
        }

        if (clickTarget == MapUtils.ClickTarget.Map)
        {
            tileUnderMouse = Map.grid.GetValue(mouseWorldPosition);
            // In terrain painting mode, a right click sets the painter's terrain to the clicked
            // tile's type and clears the mask terrain. It then returns without selecting a nation.
            if (AreaPainter.Instance.IsPaintingTerrain())
            {
                AreaPainter.Instance.SetNewTerrain(tileUnderMouse.type, true);
                AreaPainter.Instance.ClearMaskTerrain();
                UISounds.Instance.PlayBrushSound();
                return;
            }
            ClickAndSwitchNation(tileUnderMouse);
        }
        else if(clickTarget == MapUtils.ClickTarget.NoTarget && !AreaPainter.Instance.IsActive())
        {
            Session.Instance.SetSelectedNation(null);
            onNonUIClick?.Invoke();
        }
    }

    void OnLeftHold(InputAction.CallbackContext context)
    {
        if (AreaPainter.Instance.IsPaintingTerrain() && clickTarget != MapUtils.ClickTarget.UI)
        {
            if (inputs.Shortcuts.LeftAlt.inProgress)
            {
                UISounds.Instance.PlaySmallButtonClick();
                return;
            }
        }

        if (AreaPainter.Instance.IsPainting() && !isPressingAlt() && clickTarget == MapUtils.ClickTarget.Map)
        {
            UISounds.Instance.PlayBrushSound();
        }
    }

    /// <summary>
    /// Follows the same flow as PerformLeftTapAndClickActions, preceded by the focus re-check of
    /// the click target.
    /// </summary>
    void OnLeftClick(InputAction.CallbackContext context)
    {
        if (doubleCheckOnFocus)
        {
            doubleCheckOnFocus = false;
            GetClickTargetAndMousePosition();
        }

        if (clickTarget == MapUtils.ClickTarget.Map)
        {
            tileUnderMouse = Map.grid.GetValue(mouseWorldPosition);
            if(leftClickPreventerToggles.AnyTogglesOn())
            {
                leftClickWhileToggleOn?.Invoke(tileUnderMouse);
            }
            else ClickAndSwitchNation(tileUnderMouse);
            onNonUIClick?.Invoke();
        }
        else if(clickTarget == MapUtils.ClickTarget.NoTarget)
        {
            Session.Instance.SetSelectedNation(null);
            onNonUIClick?.Invoke();
        }
    }

    /// <summary>
    /// A tile selects its owner only if it has one and either is land or Settings.displayCrossings
    /// is on. Only that case plays the map click sound; every other tile clears the selection.
    /// </summary>
    void ClickAndSwitchNation(LandTile t)
    {
        if (t.owner != null && (t.isLand || Settings.displayCrossings))
        {
            UISounds.Instance.PlayMapClickSound();
            Session.Instance.SetSelectedNation(t.owner);
            return;
        }
        Session.Instance.SetSelectedNation(null);
    }

    public static event Action onNonUIClick;

    #endregion

    #region escape actions

    /// <summary>
    /// Escape handles only the first match, in this order: the modal panels, the history log, the
    /// city popup, the nation selection, god mode tools, then scenario tools. If none of these is
    /// active, it opens the pause menu.
    /// </summary>
    void OnEscStarted(InputAction.CallbackContext context)
    {
        if (ModalWindowPanel.Instance.isActive)
        {
            ModalWindowPanel.Instance.Decline();
        }
        else if (ModalInputPanel.Instance.isActive)
        {
            ModalInputPanel.Instance.Decline();
        }
        else if(ModalFlagWindow.Instance.isActive)
        {
            ModalFlagWindow.Instance.Decline();
        }
        else if (ModalNationSelect.Instance.isActive)
        {
            ModalNationSelect.Instance.Cancel();
        }
        else if(HistoryLogManager.Instance.isActive)
        {
            HistoryLogManager.Instance.Close();
        }
        else if(CityPopup.Instance.gameObject.activeSelf)
        {
            CityPopup.Instance.ClosePopup();
        }
        else if (Session.Instance.selectedNation != null)
        {
            Session.Instance.SetSelectedNation(null);
        }
        else if (GodModePanel.Instance.IsActive())
        {
            GodModePanel.Instance.TurnOffAllTools();
        }
        else if (SetupUI.Instance.ScenarioToolsActive())
        {
            SetupUI.Instance.TurnOffAllScenarioTools();
        }
        else
        {
            PauseManager.Instance.HandleShowMenu();
        }
    }
    #endregion

    #region keyboard actions

    /// <summary>
    /// Alt state is pushed to AreaPainter on press and on release, not polled.
    /// </summary>
    void OnAltCanceled(InputAction.CallbackContext context)
    {
        AreaPainter.Instance.SetAlt(false);
    }

    void OnAltStarted(InputAction.CallbackContext context)
    {
        AreaPainter.Instance.SetAlt(true);
    }

    void OnScreenshotF11(InputAction.CallbackContext context)
    {
        Map.Instance.SaveMapScreenshot();
    }

    #endregion

    #region getters

    public bool isPressingShift()
    {
        return inputs.Shortcuts.Shift.IsPressed();
    }

    public bool isPressingAlt()
    {
        return inputs.Shortcuts.LeftAlt.IsPressed();
    }

    #endregion

    #region camera

    /// <summary>
    /// Uses unscaled time, so the camera still pans when Time.timeScale is 0. Full right input
    /// (1,0) at 60 fps moves about 0.33 units per frame. The result is then clamped to the map
    /// bounds from InitializeCamera.
    /// </summary>
    public void HandleCameraMoveInput()
    {
        Vector2 moveAmount = inputs.CameraControls.MoveCamera.ReadValue<Vector2>();

        cameraFollowPosition += (Vector3)moveAmount * 20 * Time.unscaledDeltaTime;

        cameraFollowPosition.x = Mathf.Clamp(cameraFollowPosition.x, moveLimitX.x, moveLimitX.y);
        cameraFollowPosition.y = Mathf.Clamp(cameraFollowPosition.y, moveLimitY.x, moveLimitY.y);
    }

    /// <summary>
    /// While dragging, the follow point is set so the world point grabbed at drag start stays under
    /// the cursor. For example, with dragOrigin.x 10, camera x 0 and the cursor now over world x
    /// 12, cameraDifference.x is 12 and the follow point x becomes -2. The drag ends when the
    /// button is released or the pointer is over UI.
    /// </summary>
    public void HandleCameraDragInput()
    {
        if (inputs.CameraControls.DragCamera.inProgress && clickTarget != MapUtils.ClickTarget.UI)
        {
            cameraDifference = mouseWorldPosition - cameraMovement.mainCamera.transform.position;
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

    /// <summary>
    /// Positive scroll values lower zoom. The result is clamped to zoomLimit and broadcast together
    /// with the limits, so listeners can relate zoom to its range.
    /// </summary>
    public void HandleCameraZoomInput()
    {
        if(clickTarget == MapUtils.ClickTarget.UI)
        {
            return;
        }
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

    #region nation focus

    void OnFocusNation(InputAction.CallbackContext context)
    {
        // The shortcut is ignored while ModalInputPanel is active, and does nothing when no nation
        // is selected.
        if (!ModalInputPanel.Instance.isActive)
        {
            if (Session.Instance.selectedNation != null)
            {
                FocusNationCamera(Session.Instance.selectedNation);
            }
        }
    }

    /// <summary>
    /// Only x and y change, so the camera keeps its depth. The camera picks up the new point
    /// through the getter passed in InitializeCamera.
    /// </summary>
    public void FocusNationCamera(Nation nation)
    {
        if (nation == null) return;
        Vector3 capCoords = Map.grid.GetWorldPosition(nation.capital);
        cameraFollowPosition.x = capCoords.x;
        cameraFollowPosition.y = capCoords.y;
    }

    /// <summary>
    /// Takes grid coordinates rather than world coordinates and converts them through Map.grid.
    /// </summary>
    public void FocusPoint(Vector2Int position)
    {
        Vector3 capCoords = Map.grid.GetWorldPosition(position.x, position.y);
        cameraFollowPosition.x = capCoords.x;
        cameraFollowPosition.y = capCoords.y;
    }

    #endregion

    #region others

    void DebugColors()
    {
    }

    #endregion
}
