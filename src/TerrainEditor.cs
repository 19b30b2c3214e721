/*
 * A Unity map painter that keeps a grid of Terrain values alongside a row-major colour buffer,
 * colorMap, which LateUpdate copies into drawTexture whenever the static updateNeeded flag is set.
 * EditExistingMap or CreateEmptyMap must run first: each builds the grid and buffer, then
 * InitializeMapMeshAndTexture creates the quad, texture, border and brush outline. Paint and
 * Bucket change cells, record each cell's earlier value in undoSections[0] and keep LandCount
 * current. NewUndoStep must run before them, because they write into undoSections[0]; Undo rolls
 * back the newest step. Start connects the UI toggles that pick the terrain type and the tool.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TerrainEditor : MySingleton<TerrainEditor>
{
  /// <summary>
  /// Static, so the grid is shared by every instance and stays set for the life of the domain.
  /// </summary>
  public static SimpleGrid<Terrain> grid;
  /// <summary>
  /// World-space centre of the map quad. It is half the grid size in cells times cellSize, set in
  /// InitializeMapMeshAndTexture.
  /// </summary>
  public static Vector3 mapCenter;
  [SerializeField] private GameObject map;
  [SerializeField] private GameObject mapBorber;
  /// <summary>
  /// One pixel per grid cell, point-filtered so cells show as hard-edged squares.
  /// </summary>
  [HideInInspector] public Texture2D drawTexture;
  /// <summary>
  /// Any change sets this flag and UpdateMapTexture clears it, so many edits in one frame cost one
  /// texture upload.
  /// </summary>
  private static bool updateNeeded;
  
  [Header("Paint")]
  public Toggle landTgl;
  public Toggle forestTgl;
  public Toggle hillsTgl;
  public Toggle grasslandTgl;
  public Toggle desertTgl;
  public Toggle tundraTgl;
  public Toggle mountainsTgl;
  public Toggle crossingTgl;
  public Toggle waterTgl;
  public Toggle beautifulColorsTgl;
  [Space]
  public Toggle moveCameraTgl;
  public Toggle brushTgl;
  public Toggle bucketTgl;
  public Button undoButton;
  public Toggle smartBrushToggle;
  public Slider brushSlider;
  public Transform brush;
  /// <summary>
  /// Side length of the square brush in cells, truncated from the slider value.
  /// </summary>
  private int brushSize;
  private Terrain chosenTerrain = Terrain.Land;
  /// <summary>
  /// Indexed y * grid.width + x, so on a 100-wide grid cell (3, 2) is entry 203.
  /// </summary>
  private Color[] colorMap;

  /// <summary>
  /// Every terrain toggle gets the same wiring. Its outer swatch shows the file colour and its
  /// inner swatch shows the alternate colour, which UpdateBeautifulColors shows or hides. Its
  /// tooltip ends with the file colour in hex.
  /// </summary>
  private void Start()
  {
    // IsActive reads this toggle, and hiding it here keeps it off.
    moveCameraTgl.gameObject.SetActive(false);
    brushTgl.onValueChanged.AddListener(UseBrush);
    brushSlider.onValueChanged.AddListener(SetBrushSize);
    bucketTgl.onValueChanged.AddListener(UseBucket);
    undoButton.onClick.AddListener(Undo);
    // Undo stays disabled until NewUndoStep opens a step.
    undoButton.interactable = false;

    landTgl.onValueChanged.AddListener(isOn => UseColor(isOn, Terrain.Land));
    landTgl.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.FILE_COLOR_LAND;
    landTgl.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.BT_LAND_COLOR;
    landTgl.GetComponent<TooltipTrigger>().content = LocalizationSystem.Localize("terrain_land_tooltip") + "\n#" + ColorUtility.ToHtmlStringRGB(Constants.FILE_COLOR_LAND);
    
    forestTgl.onValueChanged.AddListener(isOn => UseColor(isOn, Terrain.Forest));
    forestTgl.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.FILE_COLOR_FOREST;
    forestTgl.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.BT_FOREST_COLOR;
    forestTgl.GetComponent<TooltipTrigger>().content = LocalizationSystem.Localize("terrain_forest_tooltip") + "\n#" + ColorUtility.ToHtmlStringRGB(Constants.FILE_COLOR_FOREST);

    hillsTgl.onValueChanged.AddListener(isOn => UseColor(isOn, Terrain.Hill));
    hillsTgl.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.FILE_COLOR_HILL;
    hillsTgl.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.BT_HILL_COLOR;
    hillsTgl.GetComponent<TooltipTrigger>().content = LocalizationSystem.Localize("terrain_hills_tooltip") + "\n#" + ColorUtility.ToHtmlStringRGB(Constants.FILE_COLOR_HILL);

    grasslandTgl.onValueChanged.AddListener(isOn => UseColor(isOn, Terrain.Grassland));
    grasslandTgl.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.FILE_COLOR_GRASSLAND;
    grasslandTgl.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.BT_GRASSLAND_COLOR;
    grasslandTgl.GetComponent<TooltipTrigger>().content = LocalizationSystem.Localize("terrain_grassland_tooltip") + "\n#" + ColorUtility.ToHtmlStringRGB(Constants.FILE_COLOR_GRASSLAND);

    desertTgl.onValueChanged.AddListener(isOn => UseColor(isOn, Terrain.Desert));
    desertTgl.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.FILE_COLOR_DESERT;
    desertTgl.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.BT_DESERT_COLOR;
    desertTgl.GetComponent<TooltipTrigger>().content = LocalizationSystem.Localize("terrain_desert_tooltip") + "\n#" + ColorUtility.ToHtmlStringRGB(Constants.FILE_COLOR_DESERT);

    tundraTgl.onValueChanged.AddListener(isOn => UseColor(isOn, Terrain.Tundra));
    tundraTgl.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.FILE_COLOR_TUNDRA;
    tundraTgl.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.BT_TUNDRA_COLOR;
    tundraTgl.GetComponent<TooltipTrigger>().content = LocalizationSystem.Localize("terrain_tundra_tooltip") + "\n#" + ColorUtility.ToHtmlStringRGB(Constants.FILE_COLOR_TUNDRA);

    mountainsTgl.onValueChanged.AddListener(isOn => UseColor(isOn, Terrain.Mountain));
    mountainsTgl.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.FILE_COLOR_MOUNTAIN;
    mountainsTgl.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.BT_MOUNTAIN_COLOR;
    mountainsTgl.GetComponent<TooltipTrigger>().content =
      LocalizationSystem.Localize("terrain_mountains_tooltip") + "\n#" + ColorUtility.ToHtmlStringRGB(Constants.FILE_COLOR_MOUNTAIN);

    crossingTgl.onValueChanged.AddListener(isOn => UseColor(isOn, Terrain.Crossing));
    crossingTgl.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.FILE_COLOR_CROSSING;
    crossingTgl.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.BT_CROSSING_COLOR_PAINTER;
    crossingTgl.GetComponent<TooltipTrigger>().content = LocalizationSystem.Localize("terrain_crossing_tooltip") + "\n#" + ColorUtility.ToHtmlStringRGB(Constants.FILE_COLOR_CROSSING);

    waterTgl.onValueChanged.AddListener(isOn => UseColor(isOn, Terrain.Water));
    waterTgl.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.FILE_COLOR_WATER;
    waterTgl.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Constants.MAP_COLOR_WATER;
    waterTgl.GetComponent<TooltipTrigger>().content = LocalizationSystem.Localize("terrain_water_tooltip") + "\n#" + ColorUtility.ToHtmlStringRGB(Constants.FILE_COLOR_WATER);

    beautifulColorsTgl.onValueChanged.AddListener(UpdateBeautifulColors);
  }

  /// <summary>
  /// Recolours the whole buffer through GetTileColor, which reads this toggle's state when the
  /// listener runs, so the grid must already exist.
  /// </summary>
  private void UpdateBeautifulColors(bool isOn)
  {
    for (int x = 0; x < grid.width; x++)
    {
      for (int y = 0; y < grid.height; y++)
      {
        colorMap[y * grid.width + x] = GetTileColor(grid.GetValue(x, y));
      }
    }

    updateNeeded = true;
    
    landTgl.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(isOn);
    forestTgl.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(isOn);
    hillsTgl.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(isOn);
    grasslandTgl.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(isOn);
    desertTgl.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(isOn);
    tundraTgl.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(isOn);
    mountainsTgl.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(isOn);
    crossingTgl.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(isOn);
    waterTgl.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(isOn);
  }

  /// <summary>
  /// Builds a new texture from the grid using the file palette only, whatever the beautiful-colours
  /// toggle says. The local colorMap hides the field, so the editor's display buffer is left alone.
  /// </summary>
  public Texture2D GetFinalImage()
  {
    Texture2D tex = new Texture2D(grid.width, grid.height, drawTexture.format, false);
    Color[] colorMap = tex.GetPixels();
    for (int x = 0; x < grid.width; x++)
    {
      for (int y = 0; y < grid.height; y++)
      {
        colorMap[y * grid.width + x] = MapUtils.GetTerrainImageColor(grid.GetValue(x, y));
      }
    }

    tex.SetPixels(colorMap);
    tex.Apply();
    return tex;
  }

  /// <summary>
  /// Off events are ignored, so chosenTerrain changes only when a toggle turns on. The brush toggle
  /// is switched without firing its listener, and UseBrush is then called directly to resize the
  /// outline.
  /// </summary>
  private void UseColor(bool isOn, Terrain type)
  {
    if (!isOn)
    {
      return;
    }

    chosenTerrain = type;
    brushTgl.SetIsOnWithoutNotify(true);
    UseBrush(true);
  }

  /// <summary>
  /// Newest step first. Each dictionary maps a cell to the value it held before its first change in
  /// that step, and NewUndoStep caps the list at 20 steps.
  /// </summary>
  List<Dictionary<Vector2Int, Terrain>> undoSections = new List<Dictionary<Vector2Int, Terrain>>();
  /// <summary>
  /// Runs parallel to undoSections and holds LandCount as it was when each step was opened.
  /// </summary>
  List<int> undoLandCounts = new List<int>();
  
  /// <summary>
  /// Running count of cells whose type is not in LANDTYPES_EDITOR_NON_LAND, updated step by step.
  /// GetLandCount recounts it from scratch.
  /// </summary>
  public int LandCount = 0;

  /// <summary>
  /// Loads the stored map texture and turns each pixel into a Terrain through MapUtils.GetLandType.
  /// It fills the grid, the land count and the colour buffer in one pass, using the file palette.
  /// </summary>
  public void EditExistingMap()
  {
    smartBrushToggle.isOn = true;
    brush.gameObject.SetActive(true);
    Texture2D tex = MySingletonPersistent<PersistentDataManager>.Instance.GetDataCollection().mapTexture;
    // Cell size 0.2, and the factory fills every cell with Water before the loop overwrites them.
    grid = new SimpleGrid<Terrain>(tex.width, tex.height, .2f, default, () => Terrain.Water, false);
    
    colorMap = new Color[grid.width * grid.height];
    for (int x = 0; x < tex.width; x++)
    {
      for (int y = 0; y < tex.height; y++)
      {
        Terrain landtype = MapUtils.GetLandType(tex.GetPixel(x, y));
        if (!Constants.LANDTYPES_EDITOR_NON_LAND.Contains(landtype))
        {
          LandCount++;
        }
        grid.SetValue(x, y, landtype);
        colorMap[y * grid.width + x] = MapUtils.GetTerrainImageColor(landtype);
      }
    }
    
    InitializeMapMeshAndTexture(tex.width, tex.height);
  }
  
  /// <summary>
  /// The factory makes the new map all Water, so the buffer is filled from those default values.
  /// </summary>
  public void CreateEmptyMap(int width, int height)
  {
    brush.gameObject.SetActive(true);
    grid = new SimpleGrid<Terrain>(width, height, .2f, default, () => Terrain.Water, false);

    colorMap = new Color[grid.width * grid.height];
    for (int y = 0; y < grid.height; y++)
    {
      for (int x = 0; x < grid.width; x++)
      {
        colorMap[y * grid.width + x] = MapUtils.GetTerrainImageColor(grid.GetValue(x, y));
      }
    }

    InitializeMapMeshAndTexture(width, height);
  }

  /// <summary>
  /// The arguments match the grid's size. On a 100x50 grid with cell size 0.2, mapCenter is (10,
  /// 5).
  /// </summary>
  private void InitializeMapMeshAndTexture(int _width, int _height)
  {
    mapCenter = new Vector3(_width / 2f * grid.cellSize, _height / 2f * grid.cellSize);
    MapEditorCameraControl.Instance.InitializeCamera(grid.width, grid.height, mapCenter, grid.cellSize);
    MapEditorCameraControl.Instance.EnableInputs();
    MapEditorControls.Instance.EnableInputs();
    
    Vector3[] vertices;
    Vector2[] uv;
    int[] triangles;

    Utils.CreateEmptyMeshArrays(1, out vertices, out uv, out triangles);

    Utils.AddToMeshArrays(vertices, uv, triangles, 0, mapCenter, new Vector3(_width, _height) * grid.cellSize, new Vector2(0f, 1f), new Vector2(1f, 0f),
      true);

    Mesh mesh = new Mesh();
    mesh.vertices = vertices;
    mesh.uv = uv;
    mesh.triangles = triangles;

    map.GetComponent<MeshFilter>().mesh = mesh;
    drawTexture = new Texture2D(_width, _height);
    drawTexture.filterMode = FilterMode.Point;
    map.GetComponent<MeshRenderer>().material.mainTexture = drawTexture;
    map.AddComponent<BoxCollider2D>();
    
    mapBorber.transform.position = mapCenter;
    // Four world units larger on each axis than the map, which gives a margin of two units per
    // side around the centred map.
    mapBorber.GetComponent<SpriteRenderer>().size = new Vector3(grid.width * grid.cellSize, grid.height * grid.cellSize) + new Vector3(4, 4);

    // Must come after the grid exists, because UpdateBrushMesh reads grid.cellSize.
    SetBrushSize(5);

    updateNeeded = true;
  }
  
  /// <summary>
  /// Runs after Update, so everything painted during the frame goes up in one SetPixels and Apply.
  /// </summary>
  private void LateUpdate()
  {
    if (updateNeeded)
    {
      UpdateMapTexture();
    }
  }

  private void UpdateMapTexture()
  {
    updateNeeded = false;

    drawTexture.SetPixels(colorMap);
    drawTexture.Apply();
  }

  private void Update()
  {
    brush.position = Utils.GetMouseWorldPosition();
  }
  
  public bool IsActive()
  {
    return !moveCameraTgl.isOn;
  }

  /// <summary>
  /// Changes a square of cells around the cell under worldPosition. Size 5 covers offsets -2..2.
  /// Size 4 covers -2..1, so even sizes reach one cell further left and down, matching the outline
  /// shift in UpdateBrushMesh.
  /// </summary>
  public void Paint(Vector3 worldPosition)
  {
    if (!brushTgl.isOn)
    {
      return;
    }
    
    grid.GetXY(worldPosition, out int x, out int y);
    
    // FloorToInt and CeilToInt split an odd size evenly: size 3 gives -1..1.
    for (int xx = -Mathf.FloorToInt(brushSize / 2f); xx <= Mathf.CeilToInt(brushSize / 2f) - 1; xx++)
    {
      for (int yy = -Mathf.FloorToInt(brushSize / 2f); yy <= Mathf.CeilToInt(brushSize / 2f) - 1; yy++)
      {
        Vector2Int pos = new Vector2Int(x + xx, y + yy);
        if (grid.IsOutsideGrid(pos.x, pos.y))
        {
          continue;
        }

        Terrain before = grid.GetValue(pos.x, pos.y);
        if(before == chosenTerrain)
        {
          continue;
        }

        // With the smart brush on, crossings are only placed on tiles that are still Terrain.Water.
        if (smartBrushToggle.isOn && chosenTerrain == Terrain.Crossing && before is not Terrain.Water)
        {
          continue;
        }
        
        // With the smart brush on, types in LANDTYPES_TERRAIN never replace cells whose type is in
        // LANDTYPES_WATER.
        if(smartBrushToggle.isOn && Constants.LANDTYPES_TERRAIN.Contains(chosenTerrain) && Constants.LANDTYPES_WATER.Contains(before))
        {
          continue;
        }

        // LandCount moves only when a cell crosses between land and non-land. Changes within one
        // group leave it unchanged.
        if (Constants.LANDTYPES_EDITOR_NON_LAND.Contains(chosenTerrain) && !Constants.LANDTYPES_EDITOR_NON_LAND.Contains(before))
        {
          LandCount--;
        }
        else if (!Constants.LANDTYPES_EDITOR_NON_LAND.Contains(chosenTerrain) && Constants.LANDTYPES_EDITOR_NON_LAND.Contains(before))
        {
          LandCount++;
        }

        // Only the first earlier value per cell is kept, so undoing a step with overlapping
        // strokes returns each cell to its state when the step opened.
        if (!undoSections[0].ContainsKey(pos))
        {
          undoSections[0].Add(pos, before);
        }
        
        grid.SetValue(x + xx, y + yy, chosenTerrain);
        int index = (y + yy) * grid.width + (x + xx);
        if (y + yy > -1 && y + yy < grid.height && x + xx > -1 && x + xx < grid.width)
        {
          colorMap[index] = GetTileColor();
        }
      }
    }

    undoButton.interactable = true;
    
    updateNeeded = true;
  }

  private Color GetTileColor()
  {
    return GetTileColor(chosenTerrain);
  }
  
  /// <summary>
  /// Picks the palette from the beautiful-colours toggle, so the display and UpdateBeautifulColors
  /// agree.
  /// </summary>
  private Color GetTileColor(Terrain terrain)
  {
    if (!beautifulColorsTgl.isOn)
    {
      return MapUtils.GetTerrainImageColor(terrain);
    }
    
    return MapUtils.GetBeautifulTerrainColor(terrain);
  }

  /// <summary>
  /// Flood fill with four neighbours. It replaces every cell connected to the clicked one that
  /// shares its type, and the smart-brush rules are not applied.
  /// </summary>
  public void Bucket(Vector3 worldPosition)
  {
    if (!bucketTgl.isOn)
    {
      return;
    }

    grid.GetXY(worldPosition, out int x, out int y);
    
    Terrain before = grid.GetValue(x, y);
    // This early return also keeps the fill finite. A cell that has been changed no longer equals
    // before, so it is never queued again.
    if (before == chosenTerrain)
    {
      return;
    }

    // Used as a FIFO queue through RemoveAt(0), so the fill spreads outward breadth-first.
    var toChange = new List<Vector2Int> { new(x, y) };
    int count = 0;
    while (toChange.Count > 0)
    {
      Vector2Int pos = toChange[0];
      int xx = pos.x, yy = pos.y;
      toChange.RemoveAt(0);
       
      // Out-of-grid neighbours are queued as well and skipped here, so the colour index below
      // stays inside the buffer.
      if (!grid.IsOutsideGrid(xx, yy) && grid.GetValue(xx, yy) == before)
      {
        count++;
        if (!undoSections[0].ContainsKey(pos))
        {
          undoSections[0].Add(pos, before);
        }
        grid.SetValue(xx, yy, chosenTerrain);
        colorMap[yy * grid.width + xx] = GetTileColor();

        toChange.Add(new Vector2Int(xx - 1, yy));
        toChange.Add(new Vector2Int(xx + 1, yy));
        toChange.Add(new Vector2Int(xx, yy - 1));
        toChange.Add(new Vector2Int(xx, yy + 1));
      }
    }

    // All filled cells started as before, so one check with the total count keeps LandCount right.
    // For example, 30 water cells filled with forest add 30.
    if (Constants.LANDTYPES_EDITOR_NON_LAND.Contains(before) && !Constants.LANDTYPES_EDITOR_NON_LAND.Contains(chosenTerrain))
    {
      LandCount += count;
    }
    else if (!Constants.LANDTYPES_EDITOR_NON_LAND.Contains(before) && Constants.LANDTYPES_EDITOR_NON_LAND.Contains(chosenTerrain))
    {
      LandCount -= count;
    }
    
    undoButton.interactable = true;

    updateNeeded = true;
  }
  
  /// <summary>
  /// Opens a new empty undo step at the front and drops the oldest once there are more than 20,
  /// trimming the land-count list the same way. The button is enabled even if the step ends up
  /// empty.
  /// </summary>
  public void NewUndoStep()
  {
    undoSections.Insert(0, new Dictionary<Vector2Int, Terrain>());
    if (undoSections.Count > 20)
    {
      undoSections.RemoveAt(undoSections.Count - 1);
    }
    
    undoLandCounts.Insert(0, LandCount);
    if (undoLandCounts.Count > 20)
    {
      undoLandCounts.RemoveAt(undoLandCounts.Count - 1);
    }
    
    undoButton.interactable = true;
  }

  /// <summary>
  /// Writes the stored values of the newest step back into the grid and buffer. It then restores
  /// LandCount from the matching entry and removes both entries.
  /// </summary>
  public void Undo()
  {
    if (!undoButton.interactable)
    {
      return;
    }
    
    if (undoSections.Count > 0)
    {
      foreach (var keyValuePair in undoSections[0])
      {
        grid.SetValue(keyValuePair.Key.x, keyValuePair.Key.y, keyValuePair.Value);
        try
        {
          colorMap[keyValuePair.Key.y * grid.width + keyValuePair.Key.x] = GetTileColor(keyValuePair.Value);
        }
        catch
        {
          Debug.Log(keyValuePair.Key.y + " " + keyValuePair.Key.x);
        }
      }

      undoSections.RemoveAt(0);
      LandCount = undoLandCounts[0];
      undoLandCounts.RemoveAt(0);
      
      // Turns the button off once no steps remain, and the guard above then makes further calls do
      // nothing.
      if (undoSections.Count == 0)
      {
        undoButton.interactable = false;
      }
      
      updateNeeded = true;
    }
  }

  /// <summary>
  /// Paint uses the truncated integer, while the outline is drawn from the float value passed in.
  /// </summary>
  public void SetBrushSize(float size)
  {
    brushSlider.value = size;
    brushSize = (int)size;
    UpdateBrushMesh(size);
  }

  /// <summary>
  /// Scaling the brush by cellSize makes its local units one cell each. The corners start at
  /// ±size/2, so size 3 gives ±1.5.
  /// </summary>
  private void UpdateBrushMesh(float size)
  {
    brush.gameObject.SetActive(true);
    brush.localScale = grid.cellSize * Vector3.one;
    Vector3[] positions = new Vector3[4]
    {
      new Vector3(-1, -1),
      new Vector3(-1, +1),
      new Vector3(+1, +1),
      new Vector3(+1, -1)
    };

    for (int i = 0; i < positions.Length; i++)
    {
      positions[i] *= (size / 2);
    }

    // For even sizes the outline and child move half a cell left and down. Size 4 then spans
    // -2.5..1.5, matching Paint's uneven offsets -2..1.
    if (size % 2 == 0f)
    {
      for (int i = 0; i < positions.Length; i++)
      {
        positions[i] += new Vector3(-.5f, -.5f);
      }
      brush.GetChild(0).localPosition = new Vector3(-.5f, -.5f);
    }
    else
    {
      brush.GetChild(0).localPosition = Vector3.zero;
    }

    brush.GetComponent<LineRenderer>().SetPositions(positions);
    brush.GetChild(0).localScale = Vector3.one * size;
  }

  private void UseBrush(bool use)
  {
    if (use)
    {
      UpdateBrushMesh(brushSize);
    }
  }

  /// <summary>
  /// The bucket starts from one cell, so the outline shrinks to a single cell.
  /// </summary>
  private void UseBucket(bool use)
  {
    if (use)
    {
      UpdateBrushMesh(1);
    }
  }

  /// <summary>
  /// Scans every cell, which costs width times height lookups, and works separately from the
  /// LandCount field.
  /// </summary>
  public int GetLandCount()
  {
    int count = 0;
    for (int x = 0; x < grid.width; x++)
    {
      for (int y = 0; y < grid.height; y++)
      {
        if (!Constants.LANDTYPES_EDITOR_NON_LAND.Contains(grid.GetValue(x, y)))
        {
          count++;
        }
      }
    }

    return count;
  }
}
