/*
 * Builds the world grid of LandTile values, either from saved GameData or from a map texture, and
 * writes the grid back as run-length runs. Saved data comes as runs of terrain, owner and
 * occupation for saves of version 4.0.0 or newer, and as flat per-tile arrays for older saves.
 * After building, each tile is linked to its four neighbours, and nations, wars, alliances and
 * cities are restored. Drawing uses one quad mesh whose texture has one pixel per tile. Callers
 * queue tiles or flag the whole map, and UpdateMapTexture recolours them and uploads the texture
 * once per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EditorAttributes;

public class Map : MySingleton<Map> {

	// static allows access from anywhere.
	// We can access the grid as follows:
	// Map.grid.GetXY(pos);
	public static SimpleGrid<LandTile> grid;

	/// <summary>
	/// World position of the grid's middle: half the width and height times the cell size. The
	/// camera, the mesh quad, the water and the border all use it.
	/// </summary>
	private Vector3 mapCenter;

	[Title("Editor Start Simulation")]
	public SimStartState editorStartState;
	[SerializeField] private Texture2D editorMap;
	[SerializeField] private SO_ScenarioPackage.DefaultScenario editorScenario;

	[Title("Map Objects")]
	[SerializeField] private GameObject mapBorber;
	[SerializeField] private GameObject water;

	[SerializeField] private Gradient incomeMapGradient;

	private Mesh mesh;

	private Texture2D mainTexture;
	private Color[] mainColorMap;
	/// <summary>
	/// When set, the next UpdateMapTexture recolours every tile and ignores the queue; it is
	/// cleared after the upload.
	/// </summary>
	private bool updateWholeMap;
	/// <summary>
	/// Tiles waiting for recolouring; a tile listed twice is simply coloured twice. The list is
	/// emptied after each upload.
	/// </summary>
	private List<LandTile> tilesToUpdate;
	private MapMode targetMapMode;

	private FrameDisplayConfig frameConfig;

	/// <summary>
	/// Count of ownable land tiles added while building the grid; SetupRanks derives rank
	/// thresholds from it.
	/// </summary>
	[ReadOnly] public uint landArea = 0;
	internal int totalLandValue = 0;

	public override void Awake() {
		base.Awake();

		// Created in Awake so tiles can be queued before any map exists.
		tilesToUpdate = new List<LandTile>();
	}

	// ====== Create Game Map From Data ====

	public void SaveData(GameData data) {
		// Each CompactGrid stores parallel lists of run lengths and values, walking rows from y =
		// 0 upward with x inner. For example, terrain A A B on a 3-wide map gives amounts [2,1]
		// and values [A,B].
		data.version = Application.version;

		// Save terrain
		data.height = grid.height;
		data.width = grid.width;

		// The old per-tile arrays are nulled so only the compact runs are written.
		data.terrain = null;
		data.owner = null;

		data.terrain2 = new CompactGrid<Terrain>();
		data.owner2 = new CompactGrid<int>();
		data.occupations = new CompactGrid<int>();

		// Add the first value
		Terrain currValue = grid.GetValue(0, 0).type;
		// Counters start at 0 because tile (0,0) always matches the seeded value and brings its
		// run to 1.
		int currAmount = 0;
		Nation currOwner = grid.GetValue(0, 0).owner;
		int currOwnerAmount = 0;
		bool currOccupied = grid.GetValue(0, 0).occupied;
		int currOccupaionAmount = 0;

		for (int y = 0; y < grid.height; y++) {
			for (int x = 0; x < grid.width; x++) {
				LandTile tile = grid.GetValue(x, y);
				// Terrain
				if (tile.type == currValue) {
					currAmount++;
				} else {
					// Save data
					data.terrain2.amounts.Add(currAmount);
					data.terrain2.values.Add(currValue);
					
					// Update data
					currValue = tile.type;
					currAmount = 1;
				}

				// Owner
				if (tile.owner == currOwner) {
					currOwnerAmount++;
				} else {
					// Save data
					data.owner2.amounts.Add(currOwnerAmount);
					// A missing owner is stored as id 0, which loading treats as unowned.
					data.owner2.values.Add(currOwner != null ? currOwner.id : 0);

					// Update data
					currOwner = tile.owner;
					currOwnerAmount = 1;
				}

				// Occupations
				if (tile.occupied == currOccupied) {
					currOccupaionAmount++;
				} else {
					// Save data
					data.occupations.amounts.Add(currOccupaionAmount);
					data.occupations.values.Add(currOccupied ? 1 : 0);
					
					// Update data
					currOccupied = tile.occupied;
					currOccupaionAmount = 1;
				}
			}
		}
		// Add the last value
		data.terrain2.amounts.Add(currAmount);
		data.terrain2.values.Add(currValue);
		data.owner2.amounts.Add(currOwnerAmount);
		data.owner2.values.Add(currOwner != null ? currOwner.id : 0);
		data.occupations.amounts.Add(currOccupaionAmount);
		data.occupations.values.Add(currOccupied ? 1 : 0);
	}

	/// <summary>
	/// Order matters: terrain and stepped points first, then nations, wars and alliances, then
	/// owners, which index Events.allNations. Tile delegates, time and cities come after that, then
	/// history, and mesh and texture last.
	/// </summary>
	public void CreateMapFromGameData() {
		// Check for missing game data
		PersistentDataManager dataManger = MySingletonPersistent<PersistentDataManager>.Instance;
		DataCollection dataCollection = dataManger.GetDataCollection();
		GameData gameData = dataCollection.gameData.DeepCopy();
		if (gameData == null) {
			Logger.Error("Tried to create map but no data found", Logger.Category.General);
			return;
		}
		if (string.IsNullOrWhiteSpace(dataCollection.filename)) {
			Logger.Warning("No filename given, is this a premade scenario?", Logger.Category.General);
		}

		// Create Grid
		grid = new SimpleGrid<LandTile>(
			gameData.width,
			gameData.height,
			Constants.MAP_CELL_SIZE,
			default,
			() => null
		);
		// Example: a 200 x 100 grid with cell size 1 centres at (100, 50, 0).
		mapCenter = new Vector3(grid.width / 2f * grid.cellSize, grid.height / 2f * grid.cellSize);
		Inputs.Instance.InitializeCamera(grid.width, grid.height, mapCenter, grid.cellSize);

		// Set tiles
		bool useNewDataFormat = gameData.IsVersionOrNewerThan("4.0.0");
		int gridIndex = 0, amountProcessed = 0;
		// Keep track of ownership
		int ownerIndex = 0, ownerAmountProcessed = 0, ownerId;
		int occupationIndex = 0, occupationAmountProcessed = 0;
		bool occupied = false;
		for (int y = 0; y < grid.height; y++) {
			for (int x = 0; x < grid.width; x++) {
				LandTile tile = new LandTile(x, y);
				if (useNewDataFormat) {
					// amountProcessed counts tiles taken from the current run. Once it passes the
					// run length, decoding moves to the next pair and counts this tile as its
					// first. With amounts [2,1], tiles 1 and 2 read index 0; tile 3 makes
					// processed 3 > 2, so index becomes 1 and processed 1.
					amountProcessed++;
					// Check if this pair is used up
					if (gameData.terrain2.amounts[gridIndex] < amountProcessed){
						gridIndex++;
						amountProcessed = 1;
					}
					tile.SetType(gameData.terrain2.values[gridIndex]);
				} else {
					tile.SetType(gameData.terrain[x + grid.width * y]);
				}
				if (tile.isOwnableLand()) {
					landArea++;
				}
				grid.SetValue(x, y, tile);
			}
		}

		// Do once
		grid.UpdateSteppedPoints();

		// Nations before owners, since the nation could already have nationtiles
		for (int n = 0; n < gameData.nations.Count; n++) {
			NationBase nd = gameData.nations[n];
			Nation nation = new Nation(nd);
			// flagId is 1-based, with 0 meaning no flag, and the count check keeps the index in
			// range. flagId 3 needs at least 3 flags and reads flags[2].
			if (nation.flagId > 0 && dataCollection.flags.Count >= nation.flagId) {
				nation.flag = dataCollection.flags[nation.flagId - 1];
			}
			Events.allNations.Add(nation);
			// Destroyed nations stay in allNations so ids keep matching positions, but they get no
			// map objects.
			if (!nation.destroyed) {
				Events.activeNations.Add(nation);
				Events.Instance.SpawnNationObjects(nation);
				Events.Instance.SpawnCityObject(nation.capital, "Capital", nation.id);
			}
		}
		// Update colors for puppets
		foreach (Nation n in Events.allNations) {
			// Runs only once every nation is in allNations.
			n.UpdatePuppetColor();
		}
		// Wars
		foreach (War w in gameData.wars) {
			foreach (int id in w.attackersLeft) {
				// War member ids are used directly as positions in allNations.
				Events.allNations[id].wars.Add(w);
			}
			foreach (int id in w.defendersLeft) {
				Events.allNations[id].wars.Add(w);
			}
			Events.activeWars.Add(w);
		}
		// Alliances
		foreach (Alliance a in gameData.alliances) {
			foreach (int id in a.ids) {
				if (Events.allNations[id] != null) {
					Events.allNations[id].alliance = a;
				}
			}
			Events.alliances.Add(a);

			Events.Instance.SpawnAllianceName(a);
		}

		// Tiles
		ownerIndex = 0;
		ownerAmountProcessed = 0;
		occupationIndex = 0;
		occupationAmountProcessed = 0;
		occupied = false;
		for (int y = 0; y < grid.height; y++) {
			for (int x = 0; x < grid.width; x++) {
				LandTile tile = grid.GetValue(x, y);
				// Passing true for horizontal neighbours wraps around the map's left and right
				// edges; on the top and bottom rows the missing vertical neighbour is the tile itself.
				tile.pleft = grid.GetValue(x - 1, y, true);
				tile.pdown = grid.GetValue(x, y - 1) ?? tile;
				tile.pright = grid.GetValue(x + 1, y, true);
				tile.pup = grid.GetValue(x, y + 1) ?? tile;
				// Owner and occupation runs are decoded the same way as terrain, each with its own
				// index. In the old format occupied stays false.
				if (useNewDataFormat) {
					ownerAmountProcessed++;
					// Check if this pair is used up
					if (gameData.owner2.amounts[ownerIndex] < ownerAmountProcessed){
						ownerIndex++;
						ownerAmountProcessed = 1;
					}
					ownerId = gameData.owner2.values[ownerIndex];
					
					occupationAmountProcessed++;
					// Check if this pair is used up
					if (gameData.occupations.amounts[occupationIndex] < occupationAmountProcessed){
						occupationIndex++;
						occupationAmountProcessed = 1;
					}
					occupied = gameData.occupations.values[occupationIndex] > 0;
				} else {
					ownerId = gameData.owner[x + grid.width * y];
				}
				// Only ownable tiles with an owner id above 0 are assigned.
				if (tile.isOwnable && ownerId > 0) {
					tile.SetupTile(Events.allNations[ownerId], occupied);
				}
			}
		}

		// Do once
		for (int y = 0; y < grid.height; y++) {
			for (int x = 0; x < grid.width; x++) {
				LandTile tile = grid.GetValue(x, y);
				tile.SetupInitialDelegates();
			}
		}

		// Set after nation origins
		Events.Instance.startYear = gameData.startingYear;
		Events.Instance.startMonth = gameData.startingMonth;
		Events.Instance.monthScaleStartTime = TimeFunctions.GetMonthScaleStartTime(gameData.startingYear, gameData.startingMonth);
		Events.Instance.inGameTime = gameData.currentGameTime;

		Events.Instance.achievementData = gameData.achData;

		// Do cities after
		for (int c = 0; c < gameData.cities.Count; c++) {
			LandTile capTile = grid.GetValue(gameData.cities[c].x, gameData.cities[c].y);
			// Capitals already got a city object when their nation spawned, so they are only
			// renamed. The rightful owner is restored when r is above 0 and below the nation
			// count.
			if (capTile.isTheCapital()) {
				capTile.city.name = gameData.cities[c].n;
				if (gameData.cities[c].r > 0 && Events.allNations.Count > gameData.cities[c].r) {
					capTile.city.SetRightfulOwner(Events.allNations[gameData.cities[c].r]);
				}
			} else {
				// Other cities are spawned with their saved name, rightful owner r and rp.
				Events.Instance.SpawnCityObject(capTile, gameData.cities[c].n, gameData.cities[c].r, gameData.cities[c].rp);
			}
		}

		HistoryLogManager.Instance.LoadEvents(gameData.history);

		SetupMeshAndTexture();
		SetupWaterAndBorder();
	}

	/// <summary>
	/// Builds a map with terrain only, taking each tile's type from the colour of the matching
	/// map-texture pixel; no nations or cities are created.
	/// </summary>
	public void CreateEmptyMap() {
		// Check for missing game data
		PersistentDataManager dataManger = MySingletonPersistent<PersistentDataManager>.Instance;
		DataCollection dataCollection = dataManger.GetDataCollection();

		// Create Grid
		grid = new SimpleGrid<LandTile>(
			dataCollection.mapTexture.width,
			dataCollection.mapTexture.height,
			Constants.MAP_CELL_SIZE,
			default,
			() => null
		);

		mapCenter = new Vector3(grid.width / 2f * grid.cellSize, grid.height / 2f * grid.cellSize);
		Inputs.Instance.InitializeCamera(grid.width, grid.height, mapCenter, grid.cellSize);

		// Set tiles
		for (int y = 0; y < grid.height; y++) {
			for (int x = 0; x < grid.width; x++) {
				LandTile tile = new LandTile(x, y);
				tile.SetType(dataCollection.mapTexture.GetPixel(x, y));
				if (tile.isOwnableLand()) {
					landArea++;
				}
				grid.SetValue(x, y, tile);
			}
		}

		// Links need a second pass because the tiles at x + 1 and y + 1 are not yet in the grid
		// during the first pass.
		for (int y = 0; y < grid.height; y++) {
			for (int x = 0; x < grid.width; x++) {
				LandTile tile = grid.GetValue(x, y);
				tile.pleft = grid.GetValue(x - 1, y, true);
				tile.pdown = grid.GetValue(x, y - 1) ?? tile;
				tile.pright = grid.GetValue(x + 1, y, true);
				tile.pup = grid.GetValue(x, y + 1) ?? tile;
			}
		}

		// Do once
		grid.UpdateSteppedPoints();

		SetupMeshAndTexture();
		SetupWaterAndBorder();
	}

	/// <summary>
	/// Creates the quad mesh and a texture with one pixel per tile, then fills the texture straight
	/// away by forcing a whole-map update.
	/// </summary>
	private void SetupMeshAndTexture() {
		mesh = new Mesh {
			// 32 bit indices allow more than 65535 vertices
			indexFormat = UnityEngine.Rendering.IndexFormat.UInt32
		};
		GetComponent<MeshFilter>().mesh = mesh;

		// Point filtering keeps each tile a hard square; Clamp stops the edges from sampling the
		// opposite side.
		mainTexture = new Texture2D(grid.width, grid.height) {
			filterMode = FilterMode.Point,
			wrapMode = TextureWrapMode.Clamp
		};
		GetComponent<MeshRenderer>().material.mainTexture = mainTexture;

		// Indexed y * width + x, the row order SetPixels expects.
		mainColorMap = new Color[grid.width * grid.height];

		CreateMesh();
		updateWholeMap = true;
		UpdateMapTexture();

		gameObject.AddComponent<BoxCollider2D>();
	}

	private void SetupWaterAndBorder() {
		water.transform.position = mapCenter;
		water.GetComponent<SpriteRenderer>().size = new Vector3(grid.width * grid.cellSize, grid.height * grid.cellSize);
		water.GetComponent<SpriteRenderer>().color = Constants.MAP_COLOR_WATER;

		mapBorber.transform.position = mapCenter;
		SpriteRenderer mapBorberRenderer = mapBorber.GetComponent<SpriteRenderer>();
		// The border sprite grows by its left border width, in world units, on each side. With
		// border.x 16 px and 32 pixels per unit, each dimension gains 2 * 16 / 32 = 1 unit.
		mapBorberRenderer.size = new Vector2(grid.width * grid.cellSize, grid.height * grid.cellSize) + Vector2.one * (2 * mapBorberRenderer.sprite.border.x / mapBorberRenderer.sprite.pixelsPerUnit);
	}

	public void SetupRanks() {
		// Example: a landArea of 1000 gives a kingdom rank of 30 and an empire rank of 100.
		Session.Instance.kingdomRank = Mathf.RoundToInt(landArea * 0.03f);
		Session.Instance.empireRank = Mathf.RoundToInt(landArea * 0.1f);
	}

	private void OnDrawGizmosSelected () {
		// Draws the stepped points as spheres, limited to the selected nation's tiles when a
		// nation is selected.
		if (Application.isPlaying && grid.steppedPoints.Count > 0) {
			Gizmos.color = Color.yellow;
			foreach (LandTile tile in grid.steppedPoints) {
				if (Session.Instance.selectedNation == null || Session.Instance.selectedNation == tile.owner) {
					Gizmos.DrawSphere(grid.GetWorldPosition(tile, true), 0.1f);
				}
			}
		}
	}

	// Register to update map once
	public void UpdateWholeMap() {
		updateWholeMap = true;
	}

	public void AddToUpdateTiles(LandTile tile) {
		tilesToUpdate.Add(tile);
	}

	public void UpdateNationTilesOnMap(Nation n) {
		// Add nations tiles to list for recoloring
		tilesToUpdate = tilesToUpdate.Concat(n.tiles).ToList();
	}

	public void LateUpdateMap() {
		// Update all tiles that need updating
		UpdateMapTexture();
	}

	private void CreateMesh() {
		Utils.CreateEmptyMeshArrays(1, out Vector3[] vertices, out Vector2[] uv, out int[] triangles);

		Utils.AddToMeshArrays(
			vertices, uv, triangles, 0, 
			mapCenter,
			new Vector3(grid.width, grid.height) * grid.cellSize,
			new Vector2(0,1), new Vector2(1,0),
			true
		);

		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;
	}

	private void UpdateMapTexture() {
		// Rebuilt on every call, even when nothing is drawn, so EconomiesUpdated reads the mode
		// from the latest call.
		frameConfig = new FrameDisplayConfig(
			GetTrueMapMode(),
			Session.Instance.DisplayCrossings(),
			Session.Instance.DisplayTerrain(),
			AreaPainter.Instance.IsPaintingTerritory(),
			incomeMapGradient
		);
		Nation selectedNation = Session.Instance.selectedNation;

		if (updateWholeMap) {
			LandTile[,] matrix = grid.GetMatrix();
			int endX = matrix.GetUpperBound(0);
			int endY = matrix.GetUpperBound(1);
			for (int x = matrix.GetLowerBound(0); x <= endX; x++) {
				for (int y = matrix.GetLowerBound(1); y <= endY; y++) {
					LandTile tile = matrix[x, y];
					// The colour index comes from the tile's own x and y rather than from the loop
					// variables.
					mainColorMap[tile.y * grid.width + tile.x] = MapDisplayFunctions.GetTileColor(frameConfig, tile, selectedNation);
				}
			}
		} else if (tilesToUpdate.Count > 0) {
			// Update queued tile colors
			foreach (LandTile tile in tilesToUpdate) {
				mainColorMap[tile.y * grid.width + tile.x] = MapDisplayFunctions.GetTileColor(frameConfig, tile, selectedNation);
			}
		} else {
			// Nothing changed, so the texture upload is skipped.
			return;
		}
		tilesToUpdate.Clear();

		mainTexture.SetPixels(mainColorMap);
		mainTexture.Apply();
		updateWholeMap = false;
	}

	/// <summary>
	/// Precedence: diplomatic first, then normal while painting anything but terrain or while
	/// changing colour, then terrain, else the target mode.
	/// </summary>
	private MapMode GetTrueMapMode() {
		if (DrawDiploMap()) {
			return MapMode.Diplomatic;
		}
		if ((AreaPainter.Instance.IsActive() && !AreaPainter.Instance.IsPaintingTerrain()) || Session.Instance.isChangingColor) {
			return MapMode.Normal;
		}
		if (AreaPainter.Instance.IsPaintingTerrain() || targetMapMode == MapMode.Terrain) {
			return MapMode.Terrain;
		}
		return targetMapMode;
	}

	internal void EconomiesUpdated() {
		// Refresh map when on income or puppet view
		if (frameConfig.trueMapMode == MapMode.Income || frameConfig.trueMapMode == MapMode.Puppet) {
			UpdateWholeMap();
		}
	}

	public bool isAllianceView() {
		return targetMapMode == MapMode.Alliance;
	}

	public bool isPuppetView() {
		return targetMapMode == MapMode.Puppet;
	}

	public bool isTerrainView() {
		return targetMapMode == MapMode.Terrain;
	}

	public bool isWarsView() {
		return targetMapMode == MapMode.Wars;
	}

	public void setTargetMapMode(MapMode mapMode) {
		targetMapMode = mapMode;
	}

	/// <summary>
	/// Needs a selected nation, an inactive painter and no colour change. It then follows the
	/// diploView setting when activeStateOn is set, and the diplomatic toggle otherwise.
	/// </summary>
	private static bool DrawDiploMap() {
		return Session.Instance.selectedNation != null &&
			!AreaPainter.Instance.IsActive() &&
			!Session.Instance.isChangingColor &&
			((Session.Instance.activeStateOn && Settings.diploView) ||
			(!Session.Instance.activeStateOn && DoubleToggleManager.Instance.diplomaticViewSetup.isOn));
	}

	// ==== Map Structure public helper functions ====

	public static List<LandTile> GetOwnableLandTiles() {
		// Create a list of all ownable land tiles
		List<LandTile> tiles = new List<LandTile>();
		for (int y = 0; y < grid.height; y++) {
			for (int x = 0; x < grid.width; x++) {
				if (grid.GetValue(x, y).isOwnableLand()) {
					tiles.Add(grid.GetValue(x, y));
				}
			}
		}
		return tiles;
	}

	public static Texture2D GetMapTerrainTexture() {
		// Create terrain map of current data only
		Texture2D terrainMap = new Texture2D(grid.width, grid.height);
		List<Color> terrainColorMap = new List<Color>();
		for (int y = 0; y < grid.height; y++) {
			for (int x = 0; x < grid.width; x++) {
				terrainColorMap.Add(MapUtils.GetTerrainImageColor(grid.GetValue(x, y).type));
			}
		}
		terrainMap.SetPixels(terrainColorMap.ToArray());
		return terrainMap;
	}

	internal void SaveMapScreenshot() {
		// Saves the map texture itself, one pixel per tile, not the screen.
		byte[] bytes = mainTexture.EncodeToPNG();

		// Create new dir if not exisiting
		if (!Directory.Exists(Path.Combine(Application.dataPath, "Screenshots"))){
			Directory.CreateDirectory(Path.Combine(Application.dataPath, "Screenshots"));   
		}

		string baseName = System.DateTime.Now.ToString("yyyyMMddHHmmss_");

		// Allows for 10 screenshots per second
		int addon = 0;
		// Tries suffixes 0 to 9 and picks the first one not already taken. If _0 and _1 exist, _2
		// is written; if all ten exist, the suffix 10 is used.
		while (addon < 10 && File.Exists(Path.Combine(Application.dataPath, "Screenshots", baseName + addon.ToString() + ".png"))) {
			addon++;
		}
		String addtionalName = baseName + addon.ToString() + ".png";
		File.WriteAllBytes(Path.Combine(Application.dataPath, "Screenshots", addtionalName), bytes);

		ModalAlertPanel.Instance.ShowLoc("screenshot_saved", "screenshot_folder", false);
	}
}
