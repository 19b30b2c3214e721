/*
 * Lets the player choose map width and height with two sliders. Each slider's maximum is derived
 * from the other's value, so width times height stays within 360000 and neither side exceeds 1500.
 * An overall slider shows the fraction of that area in use, and the preview is redrawn on each
 * change. Start creates an empty map of that size and switches the editor on.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapEditorSetup : MySingleton<MapEditorSetup>
{
    [SerializeField] private Slider widthSlider;
    [SerializeField] private Slider heightSlider;
    [SerializeField] private Slider overallSizeSlider;
    [SerializeField] private ImageScalerEditor previewImage;
    [SerializeField] private Button startMapButton;

    private int width = 450, height = 450;
    private const int MAX_MAP_SIZE = 360000;

    void Start()
    {
        // Values are set before the listeners are added, so these assignments do not run
        // UpdateWidth or UpdateHeight.
        widthSlider.value = width;
        heightSlider.value = height;
        // With the default 450×450, 360000/450 = 800, so both sliders start capped at 800, and the
        // overall slider starts at 202500/360000 = 0.5625.
        widthSlider.maxValue = Mathf.Min(Mathf.FloorToInt(MAX_MAP_SIZE / (float)height), 1500);
        heightSlider.maxValue = Mathf.Min(Mathf.FloorToInt(MAX_MAP_SIZE / (float)width), 1500);
        overallSizeSlider.value = width * height / (float)MAX_MAP_SIZE;
        widthSlider.onValueChanged.AddListener(UpdateWidth);
        heightSlider.onValueChanged.AddListener(UpdateHeight);

        startMapButton.onClick.AddListener(CreateEmptyMap);

        ActionService.SteamRichPresence("#Status_PaintingMap");
        ActionService.DiscordRichPresence("Painting a Map",  "");

    }

    private void CreateEmptyMap()
    {
        TerrainEditor.Instance.CreateEmptyMap(width, height);
        MapEditorHandler.Instance.TurnOnEditor();
    }

    private void UpdateWidth(float _width)
    {
        width = (int)_width;
        // A width of 600 caps height at floor(360000/600) = 600, while a width of 200 gives 1800,
        // which is clipped to 1500.
        heightSlider.maxValue = Mathf.Min(Mathf.FloorToInt(MAX_MAP_SIZE / (float)_width), 1500);
        overallSizeSlider.value = _width * height / MAX_MAP_SIZE;

        previewImage.UpdateMap(width, height);

    }

    private void UpdateHeight(float _height)
    {
        height = (int)_height;
        widthSlider.maxValue = Mathf.Min(Mathf.FloorToInt(MAX_MAP_SIZE / (float)_height), 1500);
        overallSizeSlider.value = width * _height / MAX_MAP_SIZE;

        previewImage.UpdateMap(width, height);
    }
}
