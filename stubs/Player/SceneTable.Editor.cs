// The scene table, scene 2, the map editor: its components and links (see SceneTable.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class SceneTable
{
    static void MapEditorScene()
    {
        Persistent();
        Add(typeof(MapEditorHandler), typeof(MapEditorSetup), typeof(TerrainEditor), typeof(MapEditorControls),
            typeof(MapEditorCameraControl), typeof(ImageScalerEditor));
        // The camera rig is the main camera itself.
        Camera camera = Get<Camera>();
        Link(Get<MapEditorControls>(), "mainCamera", camera);
        Link(Get<MapEditorCameraControl>(), "cameraFollowZoom", camera.gameObject.AddComponent<CameraFollowZoom>());
    }

    static void MapEditorLinks()
    {
        var setup = Get<MapEditorSetup>();
        var editor = Get<TerrainEditor>();
        // Slider ranges of the scene: the smallest side holds the land minimum, the code narrows the maximum.
        foreach (Slider s in new[] { Field<Slider>(setup, "widthSlider"), Field<Slider>(setup, "heightSlider"), editor.brushSlider })
        {
            s.wholeNumbers = true;
            s.maxValue = s == editor.brushSlider ? 50 : 1500;
            s.minValue = s == editor.brushSlider ? 1 : 50;
        }
        var terrains = new GameObject("TerrainEditor.terrains").AddComponent<ToggleGroup>();
        foreach (Toggle t in new[] { editor.landTgl, editor.forestTgl, editor.hillsTgl, editor.grasslandTgl, editor.desertTgl,
            editor.tundraTgl, editor.mountainsTgl, editor.crossingTgl, editor.waterTgl }) t.group = terrains;
        var tools = new GameObject("TerrainEditor.tools").AddComponent<ToggleGroup>();
        foreach (Toggle t in new[] { editor.moveCameraTgl, editor.brushTgl, editor.bucketTgl }) t.group = tools;
        editor.landTgl.isOn = editor.brushTgl.isOn = editor.smartBrushToggle.isOn = true;
        // Each side's number field beside its slider.
        foreach (string side in new[] { "width", "height" })
        {
            var slider = Field<Slider>(setup, side + "Slider");
            var input = new GameObject("MapEditorSetup." + side + "Input").AddComponent<TMPro.TMP_InputField>();
            input.transform.SetParent(slider.transform.parent, false);
            input.contentType = TMPro.TMP_InputField.ContentType.IntegerNumber;
            Link(input.gameObject.AddComponent<SliderValueText>(), "slider", slider);
        }
        CommonLinks();
    }
}
