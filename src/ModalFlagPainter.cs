/*
 * Edits a private copy of a nation's flag texture with brush, eraser, bucket fill and eyedropper
 * tools, driven by pointer events passed to OnPointerDown, OnDrag and OnPointerUp and by
 * UpdateLoop each frame while the window is open. Initialize must run before anything else,
 * because it creates the texture and caches the rect that every coordinate conversion uses. Each
 * tool turns the pointer position into texel coordinates with GetPixelPos, writes texels, then
 * calls Apply. Before the first write to each texel, the tool records its old colour in the newest
 * undo step, so Undo can restore a whole stroke. Shift locks a stroke to a row or column, Alt
 * stamps a circle, and Ctrl+Z undoes only while ModalFlagWindow reports it is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.InputSystem;

public class ModalFlagPainter : MonoBehaviour
{
    /// <summary>
    /// Working texture, replaced on every Initialize; GetFlagColors reads it when the window
    /// confirms.
    /// </summary>
    private Texture2D flag;
    /// <summary>
    /// Cached in Initialize; its rect size scales between image-local units and texels.
    /// </summary>
    private RectTransform flagRect;

    [Header("Flag")]
    [SerializeField] Texture2D baseFlagTexture;
    [SerializeField] Image flagImage;

    [Header("Tools")][SerializeField] ColorPicker colorPicker;
    [SerializeField] Slider brushSizeSlider;
    [SerializeField] Toggle brushToggle;
    [SerializeField] Toggle eraserToggle;
    [SerializeField] Toggle bucketToggle;
    [SerializeField] Toggle pipetteToggle;
    [SerializeField] Button undoButton;
    [SerializeField] Toggle circleToggle;
    [SerializeField] Toggle vLineToggle;
    [SerializeField] Toggle hLineToggle;

    [SerializeField] RectTransform brush;
    [SerializeField] Image brushImage, brushBorder;
    [SerializeField] GameObject gridParent;
    [SerializeField] Button randomFlagButton, clearFlagButton, toggleGridButton;

    /// <summary>
    /// Side length of the square brush in texels, kept in step with the slider.
    /// </summary>
    private int brushSize = 2;
    private enum LineDirection {Undefined, Horizontal, Vertical };
    private LineDirection lineDirection;
    /// <summary>
    /// (-1,-1) means no Shift line has been started; lineDirection stays Undefined until the
    /// pointer leaves the origin texel.
    /// </summary>
    private Vector2Int lineOrigin = new Vector2Int(-1, -1);
    /// <summary>
    /// Index 0 is the newest step; each dictionary maps a texel to the colour it had before that
    /// step first touched it. NewUndoStep caps the list at 20 steps.
    /// </summary>
    private List<Dictionary<Vector2Int, Color>> undoSections = new List<Dictionary<Vector2Int, Color>>();
    private InputControls inputs;

    void Start()
    {
        randomFlagButton.onClick.AddListener(RandomFlag);
        clearFlagButton.onClick.AddListener(ClearFlag);
        toggleGridButton.onClick.AddListener(ToggleGrid);
        undoButton.onClick.AddListener(Undo);

        // The listener fires only on later changes, so the slider's starting value is read once
        // just below.
        brushSizeSlider.onValueChanged.AddListener((value) => {
            brushSize = Mathf.RoundToInt(value);
        });
        // initialize
        brushSize = (int)brushSizeSlider.value;

        // inputs
        inputs = new InputControls();
        // Ctrl is enabled only so that it can be polled with IsPressed; Z's performed event
        // triggers the check.
        inputs.Shortcuts.Ctrl.Enable();
        inputs.Shortcuts.Z.Enable();
        inputs.Shortcuts.Z.performed += OnCtrlZ;
    }

    void OnDestroy()
    {
        // Null-conditional because OnDestroy can run on an object whose Start never ran.
        inputs?.Shortcuts.Disable();
    }

    private void RandomFlag()
    {
        var randomFlag = FlagGenerator.Instance.GetRandomFlag();
        flag.SetPixels(randomFlag.GetPixels());
        flag.Apply();
        // Undo entries hold colours from the previous image, so replaying them would patch old
        // texels into the new flag.
        ClearUndoSteps();
    }

    private void OnCtrlZ(InputAction.CallbackContext context)
    {
        // Z is bound regardless of window state, so presses made while the window is closed are
        // dropped here.
        if (!ModalFlagWindow.Instance.isActive)
            return;

        if (inputs.Shortcuts.Ctrl.IsPressed())
            Undo();
    }

    private void Undo()
    {
        if (undoSections.Count <= 0)
            return;
        // Pops the most recent step: for example, a stroke that recorded {(3,4): red} writes red
        // back to (3,4), and the step is removed.
        foreach (var item in undoSections[0])
            flag.SetPixel(item.Key.x, item.Key.y, item.Value);
        flag.Apply();
        undoSections.RemoveAt(0);
        if (undoSections.Count == 0)
            undoButton.interactable = false;
    }

    public void Initialize(Nation n)
    {
        // A fresh texture each time, so edits never write into the nation's own flag until Confirm
        // copies them back; the last one and its sprite are released first.
        if (flag) { Destroy(flagImage.sprite); Destroy(flag); }
        // Point filtering keeps each texel a crisp square when the small texture is scaled up in
        // the image.
        flag = new Texture2D(Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT);
        flag.filterMode = FilterMode.Point;
        flag.wrapMode = TextureWrapMode.Clamp;
        // set flag
        if (n?.flag)
        {
            // Copies the nation's texels so that painting never touches n.flag; the array is
            // written whole, so the source must match the flag dimensions.
            flag.SetPixels(n.flag.GetPixels());
        }
        else
        {
            flag.SetPixels(baseFlagTexture.GetPixels());
        }
        flag.Apply();
        ClearUndoSteps();
        // apply flag to image
        flagImage.sprite = Sprite.Create(flag, new Rect(0, 0, flag.width, flag.height), Vector2.zero);
        flagRect = flagImage.GetComponent<RectTransform>();

        // overhaul color
        colorPicker.OverhaulColor(new Color32(187, 19, 62, 255));
    }

    public void UpdateLoop()
    {
        // brush
        brushImage.enabled = brushToggle.isOn || eraserToggle.isOn;
        brushBorder.enabled = brushImage.enabled;
        // Converts brush texels to canvas units. For example, an image 320 units wide over an
        // 80-texel texture gives 4 units per texel, so brushSize 3 draws a 12-unit square.
        brush.sizeDelta = Vector2.one * brushSize * flagRect.rect.size.x / flag.width;
        brush.position = Utils.GetMousePosition();
        // With an even size, Paint's loop covers one more texel below and left of the cursor texel
        // than above and right of it, so the outline is shifted down-left to match.
        if (brushSize % 2 == 0)
            brush.position -= (new Vector3(1, 1)) * 4;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Only the left button paints during a drag; other buttons do nothing while dragging.
        if (eventData.button == PointerEventData.InputButton.Left)
            Draw(eventData, true);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Any non-left button picks a colour, whichever tool is selected.
        if (eventData.button == PointerEventData.InputButton.Left)
            Draw(eventData);
        else
            PickColor(eventData);
    }

    internal void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
            EndDraw(eventData);
    }

    void EndDraw(PointerEventData eventData)
    {
        // Clears the Shift lock so the next stroke starts a new line from its own first texel.
        lineOrigin = new Vector2Int(-1, -1);
        lineDirection = LineDirection.Undefined;
    }

    private void Draw(PointerEventData eventData, bool drag = false)
    {
        // The eraser shares Paint, which chooses a transparent colour whenever the brush toggle is
        // off.
        if (brushToggle.isOn)
            Paint(eventData, drag);
        else if (eraserToggle.isOn)
            Paint(eventData, drag);
        else if (pipetteToggle.isOn)
        {
            // The pipette and bucket act only on press, so dragging does not repeat them every
            // frame.
            if (!drag)
                PickColor(eventData);
        }
        else if (bucketToggle.isOn && !drag)
            Bucket(eventData);
    }

    Vector2Int GetPixelPos(PointerEventData eventData)
    {
        var mousePos = flagRect.InverseTransformPoint(eventData.position);
        return ImagePosToTexturePos(mousePos);
    }

    Vector2Int ImagePosToTexturePos(Vector3 pos)
    {
        // Floors the fraction of the rect's size. For example, local (50,10) on a 200×100 rect
        // over a 40×20 texture gives texel (10,2); points left of or below the image give negative
        // values.
        return new Vector2Int(Mathf.FloorToInt(pos.x / flagRect.rect.size.x * flag.width), Mathf.FloorToInt(pos.y / flagRect.rect.size.y * flag.height));
    }

    // brushes

    private void Paint(PointerEventData eventData, bool drag)
    {
        // One undo step per press; later drag frames add to the same step.
        if (!drag)
            NewUndoStep();
        Vector2Int pixelPos = GetPixelPos(eventData);

        // line tool
        if (Keyboard.current?.shiftKey.isPressed == true && lineOrigin.x < 0)
            lineOrigin = pixelPos;
        else if (Keyboard.current?.shiftKey.isPressed == true)
        {
            if (lineDirection == LineDirection.Undefined)
                lineDirection = (pixelPos.y == lineOrigin.y) ? pixelPos.x == lineOrigin.x ? LineDirection.Undefined : LineDirection.Horizontal : LineDirection.Vertical;
            if (lineDirection == LineDirection.Vertical)
                pixelPos.x = lineOrigin.x;
            else if (lineDirection == LineDirection.Horizontal)
                pixelPos.y = lineOrigin.y;
        }
        else
        {
            // Releasing Shift drops the lock, even in the middle of a stroke.
            lineOrigin = new Vector2Int(-1, -1);
            lineDirection = LineDirection.Undefined;
        }

        // circle tool
        if (Keyboard.current?.altKey.isPressed == true && brushToggle.isOn)
        {
            if (!drag)
                DrawCircle(pixelPos);
            return;
        }
        Color paintColor = brushToggle.isOn ? colorPicker.GetColor() : new Color(0, 0, 0, 0);
        // Offsets run from -floor(n/2) to ceil(n/2)-1: size 3 gives -1..1, size 4 gives -2..1,
        // size 1 paints only the cursor texel, and size 0 paints nothing.
        for (int x = -Mathf.FloorToInt(brushSize / 2f); x <= Mathf.CeilToInt(brushSize / 2f) - 1; x++)
        {
            for (int y = -Mathf.FloorToInt(brushSize / 2f); y <= Mathf.CeilToInt(brushSize / 2f) - 1; y++)
            {
                Vector2Int newPos = pixelPos + new Vector2Int(x, y);
                // ignore if outside flag
                if (!(newPos.x >= 0 && newPos.x < flag.width && newPos.y >= 0 && newPos.y < flag.height))
                    continue;
                // save undo
                if (undoSections.Count > 0 && !undoSections[0].ContainsKey(newPos))
                    undoSections[0].Add(newPos, flag.GetPixel(newPos.x, newPos.y));
                // set pixel color
                flag.SetPixel(newPos.x, newPos.y, paintColor);
            }
        }
        flag.Apply();
    }

    private void DrawCircle(Vector2Int pos)
    {
        Color paintColor = brushToggle.isOn ? colorPicker.GetColor() : new Color(0, 0, 0, 0);
        // center
        int center_x = pos.x;
        int center_y = pos.y;
        // For an even size, the centre is the corner between four texels; texels left of or below
        // it measure from center-1. For example, size 4 gives radius 1 over a 4×4 block, and the
        // test drops each quadrant's outer corner, leaving 12 texels.
        if (brushSize % 2 == 0)
        {
            int radius = brushSize / 2 - 1;
            for (int x = center_x - radius - 1; x <= center_x + radius; x++)
            {
                for (int y = center_y - radius - 1; y <= center_y + radius; y++)
                {
                    int dx = (x < center_x) ? center_x - 1 : center_x;
                    int dy = (y < center_y) ? center_y - 1 : center_y;
                    // ignore if outside flag: Clamp would paint its edge pixel before undo records it
                    if (!(x >= 0 && x < flag.width && y >= 0 && y < flag.height))
                        continue;
                    if ((x - dx) * (x - dx) + (y - dy) * (y - dy) <= radius * radius)
                    {
                        // save undo
                        if (undoSections.Count > 0 && !undoSections[0].ContainsKey(new Vector2Int(x, y)))
                            undoSections[0].Add(new Vector2Int(x, y), flag.GetPixel(x, y));
                        flag.SetPixel(x, y, paintColor);
                    }
                }
            }
        }
        else
        {
            // For an odd size, the circle is centred on the texel: size 3 gives radius 1 and a
            // five-texel plus shape, and size 1 gives a single texel.
            int radius = brushSize / 2;
            for (int x = center_x - radius; x <= center_x + radius; x++)
            {
                for (int y = center_y - radius; y <= center_y + radius; y++)
                {
                    if (!(x >= 0 && x < flag.width && y >= 0 && y < flag.height))
                        continue;
                    if ((x - center_x) * (x - center_x) + (y - center_y) * (y - center_y) <= radius * radius)
                    {
                        // save undo
                        if (undoSections.Count > 0 && !undoSections[0].ContainsKey(new Vector2Int(x, y)))
                            undoSections[0].Add(new Vector2Int(x, y), flag.GetPixel(x, y));
                        flag.SetPixel(x, y, paintColor);
                    }
                }
            }
        }
        flag.Apply();
    }

    private void Bucket(PointerEventData eventData)
    {
        Vector2Int pixelPos = GetPixelPos(eventData);
        // Both colours are compared as 8-bit values; if the fill colour already matches, the
        // method returns before creating an undo step.
        Color32 targetColor = flag.GetPixel(pixelPos.x, pixelPos.y);
        Color32 replacedColor = colorPicker.GetColor();
        if (targetColor.Equals(replacedColor))
            return;
        NewUndoStep();
        // Used as a FIFO queue, since items are taken from index 0.
        List<Vector2Int> queue = new List<Vector2Int>() { pixelPos };
        // iterative BFS
        int failsafe = 1;
        while (queue.Count > 0)
        {
            failsafe++;
            if (failsafe > 4000)
            {
                Debug.LogError("Too many loops in flag painter");
                break;
            }
            Vector2Int pos = queue[0];
            int x = pos.x;
            int y = pos.y;
            queue.RemoveAt(0);
            // ignore if outside flag
            if (!(x >= 0 && x < flag.width && y >= 0 && y < flag.height))
                continue;
            // Texels already filled no longer match the target, which also discards duplicate
            // queue entries.
            if (flag.GetPixel(x, y) != targetColor)
                continue;
            // save undo
            if (undoSections.Count > 0 && !undoSections[0].ContainsKey(new Vector2Int(x, y)))
                undoSections[0].Add(new Vector2Int(x, y), targetColor);
            // set pixel color
            flag.SetPixel(x, y, replacedColor);
            // add neighbours to queue
            queue.Add(new Vector2Int(x + 1, y));
            queue.Add(new Vector2Int(x - 1, y));
            queue.Add(new Vector2Int(x, y + 1));
            queue.Add(new Vector2Int(x, y - 1));
        }
        flag.Apply();
    }

    private void PickColor(PointerEventData eventData)
    {
        // A texel with alpha below 0.5 switches to the eraser instead of picking a colour;
        // otherwise the eraser is swapped for the brush and its colour is set.
        Vector2Int pixelPos = GetPixelPos(eventData);
        Color pixelColor = flag.GetPixel(pixelPos.x, pixelPos.y);
        // ignore if transparent
        if (pixelColor.a < .5f)
        {
            eraserToggle.isOn = true;
            return;
        }
        // turn off eraser
        if (eraserToggle.isOn)
            brushToggle.isOn = true;
        colorPicker.OverhaulColor(pixelColor);
    }

    public void OverrideFlag(Texture2D defaultFlag)
    {
        // Replaces the whole image, so undo history is dropped for the same reason as in
        // RandomFlag.
        flag.SetPixels(defaultFlag.GetPixels());
        flag.Apply();
        ClearUndoSteps();
    }

    void ClearFlag()
    {
        // A fully transparent image makes Confirm store no flag for the nation.
        Color trans = new Color(0, 0, 0, 0);
        Color[] flagColors = flag.GetPixels();
        for (int i = 0; i < flagColors.Length; i++)
            flagColors[i] = trans;
        flag.SetPixels(flagColors);
        flag.Apply();
        ClearUndoSteps();
    }

    private void ClearUndoSteps()
    {
        undoSections.Clear();
        undoButton.interactable = false;
    }

    private void NewUndoStep()
    {
        // Newest first: once there are 21 entries, the oldest, at index 20, is removed, so at most
        // 20 steps can be undone.
        undoSections.Insert(0, new Dictionary<Vector2Int, Color>());
        if (undoSections.Count > 20)
            undoSections.RemoveAt(20);
        undoButton.interactable = true;
    }

    void ToggleGrid()
    {
        gridParent.SetActive(!gridParent.activeSelf);
    }

    internal Color[] GetFlagColors()
    {
        // Returns a fresh array on each call.
        return flag.GetPixels();
    }
}
