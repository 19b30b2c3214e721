/*
 * Carries the per-frame display choices that MapDisplayFunctions reads to colour tiles: the active
 * map mode, the crossing and terrain toggles, the territory-painting flag and the income gradient.
 */
using UnityEngine;

public struct FrameDisplayConfig
{
    public MapMode trueMapMode;
    public bool displayCrossings;
    public bool displayTerrain;
    public bool isPaintingTerritory;
    public Gradient incomeGradient;

    public FrameDisplayConfig(MapMode _trueMapMode, bool crossings, bool terrain, bool paintingTerritory, Gradient _incomeGradient)
    {
        trueMapMode = _trueMapMode;
        displayCrossings = crossings;
        displayTerrain = terrain;
        isPaintingTerritory = paintingTerritory;
        incomeGradient = _incomeGradient;
    }
}
