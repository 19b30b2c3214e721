/*
 * Map editing tool that turns mouse input into map changes: it spawns nations or cities on a
 * clicked tile, brushes territory or terrain over a square of tiles, and flood-fills territory
 * outward from a tile. The current paint type drives all of it: PerformClick handles single
 * clicks, Paint applies the brush under a world position, and BucketAsync runs a fill as a
 * coroutine spread over frames. A nation mask and a terrain mask, shared by these paths, limit
 * which tiles may change, and AllowTerritoryPainting decides every territory change.
 * UpdateBrushMesh keeps the on-screen brush outline sized and offset to match the tiles Paint will
 * touch.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AreaPainter : MySingleton<AreaPainter>
{
    public enum PaintType { None, Nation, City, Terrain, Territory };
    PaintType _paintType;
    /// <summary>
    /// Every assignment, even of the value already held, notifies ActionService of the tool change.
    /// </summary>
    public PaintType paintType { get => _paintType;
        private set {
            _paintType = value;
            ActionService.PaintTypeChanged(value);
        }
    }

    /// <summary>
    /// When true, territory painting skips owned tiles unless they belong to the mask nation or the
    /// selected nation; see AllowTerritoryPainting.
    /// </summary>
    public bool ignoreOwnedTiles;
    [SerializeField] Transform brush;
    public bool spawnCitiesAsCores = true;
    public int spawnSize = 2;
    /// <summary>
    /// Side length in tiles of the square Paint covers; UpdateBrushMesh overwrites it in every mode
    /// except bucket territory mode.
    /// </summary>
    public int brushSize = 5;

    /// <summary>
    /// While set, only this nation's tiles may be repainted; null means no nation mask.
    /// SelectedNationChanged clears it.
    /// </summary>
    public Nation mask;
    public Terrain terrainMask;
    public Terrain selectedTerrain = Terrain.Land;
    /// <summary>
    /// When true, terrain painting only changes tiles whose type equals terrainMask.
    /// </summary>
    public bool terrainMaskActive;
    [SerializeField] Transform terrainMaskSprite;
    [SerializeField] Transform terrainColorSprite;
    public System.Action<Terrain> onTerrainRightCLicked;

    public bool usingBucket = false;
    /// <summary>
    /// Records whether the fill started on a Crossing tile, so AllowTerritoryPainting keeps the
    /// fill on the same kind of tile.
    /// </summary>
    bool bucketOnCrossing;
    /// <summary>
    /// Blocks a second fill from starting while one is still spreading across frames.
    /// </summary>
    bool bucketInProgress = false;
    [SerializeField] GameObject loadingScreen;

    void Start()
    {
        brush.gameObject.SetActive(false);
        Session.Instance.selectedNationChanged += SelectedNationChanged;
        Inputs.leftClickWhileToggleOn += LeftClickOverrideCheck;
    }

    private void OnDisable()
    {
        Session.Instance.selectedNationChanged -= SelectedNationChanged;
        Inputs.leftClickWhileToggleOn -= LeftClickOverrideCheck;
    }

    void Update()
    {
        brush.position = Utils.GetMouseWorldPosition();
    }

    void LeftClickOverrideCheck(LandTile tile)
    {
        // An active paint tool takes priority; only with no tool selected does the click pick a
        // mask nation through the mask toggle.
        if (IsActive())
        {
            PerformClick(tile);
        }
        else if (DoubleToggleManager.Instance.MaskToggleIsActive())
        {
            SetMaskNation(tile);
        }
    }

    public void PerformClick(LandTile t)
    {
        switch (paintType)
        {
            case PaintType.Nation:
                // Nations spawn only on ownable land that is not a capital; a manual edit during
                // an active session clears the ironman achievement flag.
                if (t.isOwnableLand() && !t.isTheCapital())
                {
                    if (Session.Instance.activeStateOn)
                        DisableIronman();
                    DoManualSpawn(t);
                }
                break;
            case PaintType.City:
                if (t.isOwnableLand() && t.city == null)
                {
                    if (Session.Instance.activeStateOn)
                        DisableIronman();
                    // The last argument is the owner's id when the tile is owned and
                    // spawnCitiesAsCores is on, otherwise 0.
                    Events.Instance.SpawnCityObject(t, RandomNamesV2.Instance.GenerateAnyCityName(), t.owner != null && spawnCitiesAsCores ? t.owner.id : 0);
                    GameSounds.Instance.PlaySpawnSound();
                }
                break;
            case PaintType.Territory:
                // Alt-click takes the clicked tile's owner as the mask; a plain click starts a
                // fill, which does nothing unless usingBucket is on.
                if (Inputs.Instance.isPressingAlt())
                    SetMaskNation(t);
                else
                    StartCoroutine(BucketAsync(t));
                break;
            case PaintType.Terrain:
                // Only Alt-click acts here, sampling the tile's terrain as the mask; brushing
                // terrain goes through Paint.
                if(Inputs.Instance.isPressingAlt())
                    SetMaskTerrain(t);
                break;
        }
    }
    /// <summary>
    /// Applies the brush to the square of tiles around worldPosition, for territory when not in
    /// bucket mode, or for terrain; other paint types leave tiles untouched.
    /// </summary>
    public void Paint(Vector3 worldPosition)
    {
        List<LandTile> territoryPaintedTiles = new List<LandTile>();

        Map.grid.GetXY(worldPosition, out int x, out int y);

        if (Session.Instance.activeStateOn)
            Events.Instance.achievementData.ironMan = false;

        // Offsets run from -floor(n/2) to ceil(n/2)-1, so each axis covers exactly brushSize
        // tiles: size 5 gives -2..2, size 4 gives -2..1. Even brushes therefore reach one tile
        // further on the negative side, matching the outline shift in UpdateBrushMesh.
        for (int xOffset = -Mathf.FloorToInt(brushSize / 2f); xOffset <= Mathf.CeilToInt(brushSize / 2f) - 1; xOffset++)
        {
            for (int yOffset = -Mathf.FloorToInt(brushSize / 2f); yOffset <= Mathf.CeilToInt(brushSize / 2f) - 1; yOffset++)
            {
                LandTile t = Map.grid.GetValue(x + xOffset, y + yOffset);
                // Tiles outside the grid come back null and are skipped.
                if (t == null) continue;
                if (paintType == PaintType.Territory && !usingBucket)
                {
                    // Only tiles for which PaintTile reports true are collected for the safety
                    // update.
                    if (AllowTerritoryPainting(t) && t.PaintTile(Session.Instance.selectedNation))
                        territoryPaintedTiles.Add(t);
                }
                else if (paintType == PaintType.Terrain)
                {
                    // Three gates: the terrain mask if active; Crossing may only be placed on
                    // tiles of the default terrain value; unclaimable terrain and Crossing may
                    // only be placed where there is no city.
                    if ((!terrainMaskActive || t.type == terrainMask) && (selectedTerrain != Terrain.Crossing || t.type == default(Terrain)) &&
                         (!Constants.LANDTYPES_UNCLAIMABLE.Contains(selectedTerrain) && selectedTerrain != Terrain.Crossing || t.city == null))
                    {
                        // Keeps the map's land count in step: land turned into editor non-land
                        // subtracts one, the reverse adds one, and land to land or non-land to
                        // non-land leaves it unchanged.
                        if (Constants.LANDTYPES_EDITOR_NON_LAND.Contains(selectedTerrain) && !Constants.LANDTYPES_EDITOR_NON_LAND.Contains(t.type))
                        {
                            Map.Instance.landArea--;
                        }
                        else if (Constants.LANDTYPES_EDITOR_NON_LAND.Contains(t.type) && !Constants.LANDTYPES_EDITOR_NON_LAND.Contains(selectedTerrain))
                        {
                            Map.Instance.landArea++;
                        }

                        if (t.owner != null)
                        {
                            // Unclaimable terrain strips the owner, while an owned Crossing turned
                            // into other terrain adds one to that owner's area.
                            if (Constants.LANDTYPES_UNCLAIMABLE.Contains(selectedTerrain))
                            {
                                t.PaintTile(null);
                            }
                            else if (t.type == Terrain.Crossing && selectedTerrain != Terrain.Crossing)
                            {
                                t.owner.area++;
                            }
                        }

                        t.SetType(selectedTerrain);
                        Map.Instance.AddToUpdateTiles(t);
                    }
                }
            }
        }

        // Safety updates run after the whole square is painted, so each one sees every tile of the
        // stroke already changed.
        foreach (LandTile t in territoryPaintedTiles)
            t.UpdateSafetyAndAlertEnemies();
    }
    void SelectedNationChanged(Nation nation)
    {
        ClearMaskNation();
    }
    /// <summary>
    /// While a brush tool is active, holding Alt hides the outline, since Alt-clicks sample a mask
    /// instead of painting; releasing Alt shows it again and rebuilds it at brushSize.
    /// </summary>
    public void SetAlt(bool pressed)
    {
        if(IsPainting())
        {
            if (pressed)
            {
                brush.gameObject.SetActive(false);
                return;
            }
            else
            {
                brush.gameObject.SetActive(true);
                UpdateBrushMesh(brushSize);
            }
        }
    }
    void DisableIronman()
    {
        Events.Instance.achievementData.ironMan = false;
    }
    public void SetMaskNation(LandTile t)
    {
        // The mask is set only to a tile owner other than the selected nation; clicking an unowned
        // tile, the selected nation's own tile or nothing clears it. The whole map is redrawn
        // either way.
        if (t != null && t.owner != null && t.owner != Session.Instance.selectedNation)
        {
            mask = t.owner;
        }
        else
        {
            mask = null;
        }
        UISounds.Instance.PlaySmallButtonClick();
        Map.Instance.UpdateWholeMap();
    }
    public void ClearMaskNation()
    {
        mask = null;
        Map.Instance.UpdateWholeMap();
    }
    public void SetNewTerrain(Terrain terrain, bool rightClicked = false)
    {
        selectedTerrain = terrain;
        // The first child of the colour preview sprite is tinted with the chosen terrain's colour.
        terrainColorSprite.GetChild(0).GetComponent<SpriteRenderer>().color = MapUtils.GetBeautifulTerrainColor(terrain);
        if (rightClicked)
            onTerrainRightCLicked?.Invoke(selectedTerrain);
    }
    void SetMaskTerrain(LandTile t)
    {
        terrainMask = t.type;
        terrainMaskActive = true;
        terrainMaskSprite.GetChild(0).GetComponent<SpriteRenderer>().color = MapUtils.GetBeautifulTerrainColor(t.type);
        terrainMaskSprite.gameObject.SetActive(true);
    }

    internal void ClearMaskTerrain()
    {
        terrainMaskActive = false;
        terrainMaskSprite.gameObject.SetActive(false);
    }

    public bool IsPainting()
    {
        return IsPaintingTerrain() || IsPaintingTerritory();
    }
    public bool IsPaintingTerritory()
    {
        return paintType == PaintType.Territory;
    }
    public bool IsPaintingTerrain()
    {
        return paintType == PaintType.Terrain;
    }
    public bool IsSpawningNations()
    {
        return paintType == PaintType.Nation;
    }
    public bool IsSpawningCities()
    {
        return paintType == PaintType.City;
    }
    public bool IsActive()
    {
        return paintType != PaintType.None;
    }
    void DoManualSpawn(LandTile location)
    {
        // CreateNewNation may return null, and then nothing else happens; the camera moves to the
        // new capital only outside an active session.
        Nation newNation = Events.Instance.CreateNewNation(location.x, location.y, spawnSize);
        if (newNation != null)
        {
            GameSounds.Instance.PlaySpawnSound();
            Session.Instance.SetSelectedNation(newNation);
            if(!Session.Instance.activeStateOn)
                SetupCityView.Instance.TargetNationCapital(newNation);
        }
    }
    /// <summary>
    /// Breadth-first flood fill run as a coroutine, spreading from t across tiles that share t's
    /// owner (null for unowned) and handing them to the selected nation. It does nothing when
    /// usingBucket is off, when another fill is running, or when t already belongs to the selected
    /// nation.
    /// </summary>
    public IEnumerator BucketAsync(LandTile t)
    {
        if (usingBucket)
        {
            if (bucketInProgress)
                yield break;

            Nation targetNation = t.owner;

            if (targetNation == Session.Instance.selectedNation)
                yield break;

            bucketOnCrossing = t.type == Terrain.Crossing;
            bucketInProgress = true;
            // pixelList works as a queue: entries are taken from the front and neighbours appended
            // at the back.
            List<LandTile> pixelList = new List<LandTile>() { t };
            List<LandTile> territoryPaintedTiles = new List<LandTile>();

            int processedCount = 0;
            while (pixelList.Count > 0)
            {
                LandTile pixelTile = pixelList[0];
                pixelList.RemoveAt(0);
                // A tile spreads the fill only if it has the target owner, passes
                // AllowTerritoryPainting and BucketTile reports success; any other entry is
                // dropped without queueing neighbours.
                if (pixelTile.owner == targetNation && AllowTerritoryPainting(pixelTile) && pixelTile.BucketTile(Session.Instance.selectedNation))
                {
                    territoryPaintedTiles.Add(pixelTile);

                    pixelList.Add(pixelTile.pup);
                    pixelList.Add(pixelTile.pdown);

                    // The left neighbour is queued only when the tile's x is above 0, and the
                    // right one only when that neighbour's x is above 0.
                    if (pixelTile.x > 0) 
                        pixelList.Add(pixelTile.pleft);
                    if (pixelTile.pright.x > 0)
                        pixelList.Add(pixelTile.pright);
                }

                // Every 2000 dequeued entries the loading screen is shown and the coroutine waits
                // a frame, so large fills spread over several frames; a fill under 2000 entries
                // never shows it.
                if (++processedCount % 2000 == 0) 
                { 
                    loadingScreen.SetActive(true);
                    yield return null; 
                }
            }

            // The counter carries on from the fill and yields every 5000 steps while safety is
            // recomputed for each painted tile.
            foreach (var t2 in territoryPaintedTiles)
            {
                if (++processedCount % 5000 == 0)
                    yield return null;

                t2.UpdateSafetyAndAlertEnemies();
            }

            // The former owner's capital recalculates revolt safety once, after the whole fill.
            if (targetNation != null)
                targetNation.capital.UpdateRevoltSafety();

            bucketInProgress = false;
            loadingScreen.SetActive(false);
        }
    }

    /// <summary>
    /// True only when the selected nation is null or not destroyed, the tile is ownable and not a
    /// capital, in bucket mode the tile's Crossing status matches the start tile, and the mask rule
    /// passes. Under that rule, with a mask set, or with ignoreOwnedTiles on an owned tile, the
    /// tile must belong to the mask unless it already belongs to the selected nation. Example: mask
    /// A, tile owned by B, selected C gives false; with no mask and ignoreOwnedTiles off it gives
    /// true.
    /// </summary>
    bool AllowTerritoryPainting(LandTile t)
    {
        if ((Session.Instance.selectedNation == null || !Session.Instance.selectedNation.destroyed) && t.isOwnable && !t.isTheCapital() && 
            (!usingBucket || (bucketOnCrossing && t.type == Terrain.Crossing) || (!bucketOnCrossing && t.type != Terrain.Crossing)) &&
            (!((mask != null || (t.owner != null && ignoreOwnedTiles)) && mask != t.owner) || t.owner == Session.Instance.selectedNation) )
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Switching tools redraws the map, and the terrain tool also deselects any nation. brushSize
    /// here is the float parameter, not the field, truncated to int when passed on, so a call
    /// without it passes 0.
    /// </summary>
    public void SelectPaintTool(PaintType paintType, float brushSize = 0)
    {
        this.paintType = paintType;
        Map.Instance.UpdateWholeMap();

        if (paintType == PaintType.Terrain)
        {
            Session.Instance.SetSelectedNation(null);
            terrainColorSprite.gameObject.SetActive(true);
        }
        else
        {
            terrainColorSprite.gameObject.SetActive(false);
        }

        if (paintType == PaintType.Terrain || paintType == PaintType.Territory)
        {
            brush.gameObject.SetActive(true);
            UpdateBrushMesh((int)brushSize);
        }
        else
        {
            brush.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Bucket territory mode shows a one-tile brush and leaves brushSize unchanged; every other
    /// mode stores size as the new brushSize.
    /// </summary>
    public void UpdateBrushMesh(int size)
    {
        if (paintType != PaintType.Territory || !usingBucket)
            brushSize = size;
        else
            size = 1;

        brush.localScale = Constants.MAP_CELL_SIZE * Vector3.one;

        // Square corners for the LineRenderer, scaled to plus or minus size/2 cells.
        Vector3[] positions = new Vector3[4] { new Vector3(-1, -1), new Vector3(-1, 1), new Vector3(1, 1), new Vector3(1, -1) };
        for (int i = 0; i < positions.Length; i++)
            positions[i] *= size / 2f;

        // Even sizes shift the outline half a cell down and left: size 4 gives corners from -2.5
        // to 1.5, covering tile offsets -2..1 as Paint does, while size 5 stays centred at plus or
        // minus 2.5 for offsets -2..2.
        if (size % 2 == 0)
        {
            for (int i = 0; i < positions.Length; i++)
                positions[i] += new Vector3(-0.5f, -0.5f);
            brush.GetChild(0).localPosition = new Vector3(-0.5f, -0.5f);
            // The mask and colour swatches sit just past the brush's top-right corner.
            terrainMaskSprite.localPosition = new Vector2(size / 2f, size / 2f);
            terrainColorSprite.localPosition = new Vector2(size / 2f, size / 2f);
        }
        else
        {
            brush.GetChild(0).localPosition = Vector3.zero;
            terrainMaskSprite.localPosition = new Vector2(size / 2f + 0.5f, size / 2f + 0.5f);
            terrainColorSprite.localPosition = new Vector2(size / 2f + 0.5f, size / 2f + 0.5f);
        }

        brush.GetComponent<LineRenderer>().SetPositions(positions);
        brush.GetChild(0).localScale = Vector3.one * size;

        // The terrain mask swatch is visible only while the terrain tool is active and a terrain
        // mask is set.
        terrainMaskSprite.gameObject.SetActive(terrainMaskActive && IsPaintingTerrain());
    }
}
