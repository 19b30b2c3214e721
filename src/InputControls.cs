/*
 * Sets up the game's input actions with their default key, mouse and touch bindings, grouped into
 * four action maps. Each map lists its actions in Actions, which its Enable and Disable loop over,
 * and InputControls.Enable or Disable runs that for all four maps in turn. Each map and action is
 * created once, when its owning instance is built, so later calls always reach the same action
 * objects.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, one class per action map. Each owner makes its own instance, so
/// enabling or disabling one instance never touches another's actions.
/// </summary>
public class InputControls
{
    public ShortcutsActions Shortcuts { get; } = new ShortcutsActions();
    public MapClickingActions MapClicking { get; } = new MapClickingActions();
    public CameraControlsActions CameraControls { get; } = new CameraControlsActions();
    public TouchActions Touch { get; } = new TouchActions();

    public void Enable()
    {
        Shortcuts.Enable();
        MapClicking.Enable();
        CameraControls.Enable();
        Touch.Enable();
    }

    public void Disable()
    {
        Shortcuts.Disable();
        MapClicking.Disable();
        CameraControls.Disable();
        Touch.Disable();
    }

    public abstract class ActionMap
    {
        /// <summary>
        /// A new array is built on every read, but it holds the same action instances each time. An
        /// action added to a subclass but left out of this list is never enabled or disabled.
        /// </summary>
        protected abstract InputAction[] Actions { get; }

        public void Enable()
        {
            foreach (InputAction action in Actions) action.Enable();
        }

        public void Disable()
        {
            foreach (InputAction action in Actions) action.Disable();
        }
    }

    public class ShortcutsActions : ActionMap
    {
        public InputAction Screenshot { get; } = new InputAction("Screenshot", InputActionType.Button, "<Keyboard>/f11");
        public InputAction LeftAlt { get; } = new InputAction("LeftAlt", InputActionType.Button, "<Keyboard>/leftAlt");
        public InputAction Esc { get; } = new InputAction("Esc", InputActionType.Button, "<Keyboard>/escape");
        public InputAction Shift { get; } = new InputAction("Shift", InputActionType.Button, "<Keyboard>/shift");
        public InputAction Ctrl { get; } = new InputAction("Ctrl", InputActionType.Button, "<Keyboard>/ctrl");
        public InputAction Z { get; } = new InputAction("Z", InputActionType.Button, "<Keyboard>/z");

        protected override InputAction[] Actions => new[] { Screenshot, LeftAlt, Esc, Shift, Ctrl, Z };
    }

    public class MapClickingActions : ActionMap
    {
        public InputAction LeftClick { get; } = new InputAction("LeftClick", InputActionType.Button, "<Mouse>/leftButton");
        public InputAction RightClick { get; } = new InputAction("RightClick", InputActionType.Button, "<Mouse>/rightButton");

        protected override InputAction[] Actions => new[] { LeftClick, RightClick };
    }

    public class CameraControlsActions : ActionMap
    {
        public InputAction FocusOnNation { get; } = new InputAction("FocusOnNation", InputActionType.Button, "<Keyboard>/f");
        /// <summary>
        /// MoveCamera is declared without a binding path. The constructor gives it two 2DVector
        /// composites, so both WASD and the arrow keys produce its Vector2.
        /// </summary>
        public InputAction MoveCamera { get; } = new InputAction("MoveCamera", InputActionType.Value);
        public InputAction DragCamera { get; } = new InputAction("DragCamera", InputActionType.Button, "<Mouse>/middleButton");
        /// <summary>
        /// Besides the scroll wheel's y value, the constructor adds a 1DAxis composite on Q and E.
        /// Q alone gives -1 and E alone gives +1.
        /// </summary>
        public InputAction ZoomCamera { get; } = new InputAction("ZoomCamera", InputActionType.Value, "<Mouse>/scroll/y");

        /// <summary>
        /// Property initializers run before this body, so MoveCamera and ZoomCamera already exist
        /// when the composites are attached here.
        /// </summary>
        public CameraControlsActions()
        {
            MoveCamera.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
            MoveCamera.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/upArrow")
                .With("Down", "<Keyboard>/downArrow")
                .With("Left", "<Keyboard>/leftArrow")
                .With("Right", "<Keyboard>/rightArrow");
            ZoomCamera.AddCompositeBinding("1DAxis")
                .With("Negative", "<Keyboard>/q")
                .With("Positive", "<Keyboard>/e");
        }

        protected override InputAction[] Actions => new[] { FocusOnNation, MoveCamera, DragCamera, ZoomCamera };
    }

    public class TouchActions : ActionMap
    {
        /// <summary>
        /// Reads the press of touch index 1, the second finger on the screen.
        /// </summary>
        public InputAction SecondTouch { get; } = new InputAction("SecondTouch", InputActionType.Button, "<Touchscreen>/touch1/press");

        protected override InputAction[] Actions => new[] { SecondTouch };
    }
}
