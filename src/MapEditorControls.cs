/*
 * Handles pointer painting and undo in the terrain editor. A left press on the map while
 * TerrainEditor is active plays a brush sound, opens an undo step and applies a bucket fill at
 * that point. While the button stays down over the map, Update then paints every frame, but only
 * if the press began there. Ctrl+Z undoes. The click and Z callbacks are subscribed only once
 * EnableInputs is called.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MapEditorControls : MySingleton<MapEditorControls>
{
    InputControls inputs;
    [SerializeField] Camera mainCamera = null;
    #region others

    MapUtils.ClickTarget clickTarget;
    Vector3 mouseWorldPosition;
    /// <summary>
    /// Keeps a press that began on UI or off the map from painting once the pointer moves onto the
    /// map.
    /// </summary>
    bool clickStartedOnMap;

    #endregion

    public override void Awake()
    {
        base.Awake();
        inputs = new InputControls();
    }

    void OnEnable()
    {
        inputs.MapClicking.Enable();
        inputs.Touch.Enable();
        inputs.Shortcuts.Enable();
    }

    void OnDisable()
    {
        inputs.MapClicking.Disable();
        inputs.Touch.Disable();
        inputs.Shortcuts.Disable();
    }

    public void EnableInputs()
    {
        inputs.MapClicking.LeftClick.started += OnLeftClickStarted;
        inputs.Shortcuts.Z.performed += OnZPressed;
    }

    void Update()
    {
        GetClickTargetAndMousePosition();

        // Paints every frame while held, and stops as soon as the pointer leaves the map or the
        // button is released.
        if (inputs.MapClicking.LeftClick.inProgress && clickTarget == MapUtils.ClickTarget.Map && clickStartedOnMap)
        {
            TerrainEditor.Instance.Paint(mouseWorldPosition);
        }
    }

    void GetClickTargetAndMousePosition()
    {
        clickTarget = MapUtils.GetClickTarget(mainCamera, out Vector3 mousePos);
        mouseWorldPosition = mousePos;
    }

    void OnLeftClickStarted(InputAction.CallbackContext context)
    {
        if (clickTarget == MapUtils.ClickTarget.Map && TerrainEditor.Instance.IsActive())
        {
            UISounds.Instance.PlayBrushSound();
            // The undo step is opened before the bucket fill changes anything for this press.
            TerrainEditor.Instance.NewUndoStep();
            TerrainEditor.Instance.Bucket(mouseWorldPosition);
            clickStartedOnMap = true;
        }
        else clickStartedOnMap = false;
    }

    void OnZPressed(InputAction.CallbackContext context)
    {
        // Z alone does nothing; Ctrl must be held when Z is performed.
        if(inputs.Shortcuts.Ctrl.IsPressed())
        {
            TerrainEditor.Instance.Undo();
        }
    }
}
