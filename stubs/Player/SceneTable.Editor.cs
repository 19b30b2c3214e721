// The scene table, scene 2, the map editor: its components and links (see SceneTable.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class SceneTable
{
    static void MapEditorScene()
    {
        Persistent();
        Add(typeof(MapEditorHandler), typeof(MapEditorSetup), typeof(TerrainEditor), typeof(MapEditorControls),
            typeof(MapEditorCameraControl), typeof(ImageScalerEditor), typeof(CameraFollowZoom));
    }
}
