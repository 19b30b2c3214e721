/*
 * Works out the colour of each map tile for the current frame. GetTileColor picks one mode
 * function from config.trueMapMode. Unowned tiles get a plain terrain colour. For owned tiles,
 * each mode starts from a colour set by the owner's relations, then darkens tiles whose safe flag
 * is false and lightens occupied land. Most modes then apply terrain shading, and all of them
 * finish with ApplyCrossingFade, which sets alpha. Besides the tile and config, the code reads
 * static Settings flags and the AreaPainter and EconomyManager singletons.
 */
using UnityEngine;

public static class MapDisplayFunctions
{
    #region Color Setting
    /// <summary>
    /// The six explicit modes are checked first, so isPaintingTerritory only takes effect when the
    /// mode is none of them; anything else falls through to BaseMapMode.
    /// </summary>
    public static Color GetTileColor(FrameDisplayConfig config, LandTile t, Nation selectedNation)
    {
        Nation owner = t.owner;

        if(config.trueMapMode == MapMode.Terrain)
        {
            return TerrainMapMode(config, t);
        }
        if (config.trueMapMode == MapMode.Income)
        {
            return IncomeMapMode(config, t);
        }
        if (config.trueMapMode == MapMode.Wars)
        {
            return WarsMapMode(config, t);
        }
        if (config.trueMapMode == MapMode.Diplomatic)
        {
            return DiplomaticMapMode(config, t, selectedNation);
        }
        if (config.trueMapMode == MapMode.Alliance)
        {
            return AllianceMapMode(config, t);
        }
        if (config.trueMapMode == MapMode.Puppet)
        {
            return PuppetMapMode(config, t);
        }
        if (config.isPaintingTerritory)
        {
            return TerritoryPaintMode(config, t, selectedNation);
        }

        return BaseMapMode(config, t, selectedNation);
    }
    /// <summary>
    /// Each owned tile shows its owner's DisplayColor. Every nation other than the selected one and
    /// the painter's mask is desaturated, so the nations being edited stand out.
    /// </summary>
    private static Color TerritoryPaintMode(FrameDisplayConfig config, LandTile t, Nation selectedNation)
    {
        if (!t.HasOwner())
        {
            return EmptyTile(config, t);
        }

        Nation owner = t.owner;
        Color returnColor = owner.DisplayColor;

        if (t.occupied && t.isLand)
        {
            returnColor = Color.Lerp(returnColor, Color.white, HasStripe(t) ? 0.1f : 0.2f);
        }

        // Only saturation is scaled and hue and value are kept; for example, s = 0.5 becomes 0.2,
        // while a grey with s = 0 stays unchanged.
        if (selectedNation != owner && MySingleton<AreaPainter>.Instance.mask != owner)
        {
            Color.RGBToHSV(returnColor, out float h, out float s, out float v);

            returnColor = Color.HSVToRGB(h, s * 0.4f, v);
        }

        returnColor = ApplyTerrainShading(config, t, returnColor);
        returnColor = ApplyCrossingFade(config, returnColor, t);

        return returnColor;
    }
    /// <summary>
    /// Default political view. Nations in a union, or puppets of one, share the union colour. All
    /// other nations use their own DisplayColor, except on unsafe tiles of puppets, which take the
    /// liege's colour unless Settings.displayPuppetColors is set.
    /// </summary>
    private static Color BaseMapMode(FrameDisplayConfig config, LandTile t, Nation selectedNation)
    {
        if (!t.HasOwner())
        {
            return EmptyTile(config, t);
        }

        Color returnColor;
        Nation owner = t.owner;

        if (owner.IsInUnion() || owner.IsPuppetOfUnion())
        {
            returnColor = owner.GetUnionColor();

            if (!t.safe)
            {
                if (owner.IsAtWar())
                {
                    returnColor = ApplyWarBorder(returnColor);
                }
                else
                {
                    returnColor = ApplyFaintBorder(returnColor);
                }
            }
            else
            {
                // Puppets of a union show their own colour only on stripe tiles. Inside a safe
                // area this gives a hatch of puppet colour over the union colour.
                if(owner.IsPuppetOfUnion() && HasStripe(t))
                {
                    returnColor = owner.DisplayColor;
                }    

                // Occupied Land overlay
                if (t.occupied && t.isLand)
                {
                    returnColor = Color.Lerp(returnColor, Color.white, HasStripe(t) ? 0.1f : 0.2f);
                }
            }
        }    
        else
        {
            returnColor = owner.DisplayColor;

            if (!t.safe)
            {
                // This swap happens only on tiles that are not safe. Safe interior tiles of a
                // puppet keep its own DisplayColor.
                if (owner.IsPuppet() && !Settings.displayPuppetColors)
                {
                    returnColor = owner.GetLiege().color;
                }

                if (owner.IsAtWar())
                {
                    returnColor = ApplyWarBorder(returnColor);
                }
                else
                {
                    returnColor = ApplyFaintBorder(returnColor);
                }
            }
            else if (t.occupied && t.isLand)
            {
                returnColor = Color.Lerp(returnColor, Color.white, HasStripe(t) ? 0.1f : 0.2f);
            }
        }

        returnColor = ApplyTerrainShading(config, t, returnColor);
        returnColor = ApplyCrossingFade(config, returnColor, t);

        return returnColor;
    }
    /// <summary>
    /// Colours tiles by their owner's relation to selectedNation. The checks run in order and the
    /// first match wins: self, allies, war enemies, liege, own puppet, fellow puppets, alliance
    /// links through lieges, revolt origin, and neutral. selectedNation is dereferenced in every
    /// branch after the first, so it must not be null.
    /// </summary>
    private static Color DiplomaticMapMode(FrameDisplayConfig config, LandTile t, Nation selectedNation)
    {
        if (!t.HasOwner())
        {
            return EmptyTile(config, t);
        }

        Color returnColor;
        Nation owner = t.owner;

        // The _C constants are used for safe tiles and the _B constants for unsafe ones. The
        // occupied-land lightening is only applied in the self, ally-at-war and enemy branches.
        if(owner == selectedNation)
        {
            returnColor = t.safe ? Constants.HOME_C : Constants.HOME_B;

            if (t.safe && t.occupied && t.isLand)
            {
                returnColor = Color.Lerp(returnColor, Color.white, HasStripe(t) ? 0.1f : 0.2f);
            }
        }
        else if (selectedNation.IsAlliedTo(owner))
        {
            // An ally that is also fighting alongside the selected nation gets the ALLY colours.
            // Any other ally gets FRIEND colours, with no occupied overlay.
            if (owner.IsAlliedAndInWarWith(selectedNation))
            {
                returnColor = t.safe ? Constants.ALLY_C : Constants.ALLY_B;

                if (t.safe && t.occupied && t.isLand)
                {
                    returnColor = Color.Lerp(returnColor, Color.white, HasStripe(t) ? 0.1f : 0.2f);
                }
            }
            else
            {
                returnColor = t.safe ? Constants.FRIEND_C : Constants.FRIEND_B;
            }
        }
        else if (selectedNation.wars.Count > 0 && owner.IsWarEnemyOf(selectedNation))
        {
            // The wars.Count > 0 test runs before IsWarEnemyOf, so a nation that is not at war
            // skips that call entirely.
            returnColor = t.safe ? Constants.ENEMY_C : Constants.ENEMY_B;

            if (t.safe && t.occupied && t.isLand)
            {
                returnColor = Color.Lerp(returnColor, Color.white, HasStripe(t) ? 0.1f : 0.2f);
            }
        }
        else if(selectedNation.liegeId == owner.id)
        {
            returnColor = t.safe ? Constants.LIEGE_C : Constants.LIEGE_B;
        }
        else if(selectedNation.id == owner.liegeId)
        {
            returnColor = t.safe ? Constants.PUPPET_C : Constants.PUPPET_B;
        }
        else if (selectedNation.IsPuppet() && selectedNation.liegeId == owner.liegeId)
        {
            returnColor = t.safe ? Constants.PUPPET_C : Constants.LIEGE_B;
        }
        else if (owner.IsPuppet() && selectedNation.IsAllied() && selectedNation.alliance.ids.Contains(owner.liegeId))
        {
            // For these indirect alliance links, safe tiles alternate between the relation colour
            // on stripe tiles and NEUTRAL_C elsewhere. The hatch marks a weaker tie than a direct
            // alliance.
            returnColor = !t.safe ? Constants.FRIEND_B : (HasStripe(t) ? Constants.FRIEND_C : Constants.NEUTRAL_C);
        }
        else if (selectedNation.IsPuppet() && owner.IsAllied() && owner.alliance.ids.Contains(selectedNation.liegeId))
        {
            returnColor = !t.safe ? Constants.LIEGE_B : (HasStripe(t) ? Constants.LIEGE_C : Constants.NEUTRAL_C);
        }
        else if(selectedNation.IsPuppet() && owner.IsPuppet() &&  selectedNation.GetLiege().IsAllied() && selectedNation.GetLiege().alliance.ids.Contains(owner.liegeId))
        {
            returnColor = !t.safe ? Constants.NEUTRAL_B : (HasStripe(t) ? Constants.PUPPET_C : Constants.NEUTRAL_C);
        }
        else if(selectedNation.id == owner.originId)
        {
            returnColor = t.safe ? Constants.REVOLT_C : Constants.REVOLT_B;
        }
        else if(selectedNation.originId == owner.id)
        {
            returnColor = t.safe ? Constants.ORIGIN_C : Constants.ORIGIN_B;
        }
        else
        {
            returnColor = t.safe ? Constants.NEUTRAL_C : Constants.NEUTRAL_B;
        }
        // This mode skips terrain shading, so relation colours stay flat across terrain types.
        returnColor = ApplyCrossingFade(config, returnColor, t);

        return returnColor;
    }
    private static Color AllianceMapMode(FrameDisplayConfig config, LandTile t)
    {
        if (!t.HasOwner())
        {
            return EmptyTile(config, t);
        }

        Color returnColor;
        Nation owner = t.owner;

        if (owner.IsAllied() || owner.IsPuppetInAlliance())
        {
            returnColor = owner.IsPuppet() ? owner.GetLiege().alliance.GetColor() : owner.alliance.GetColor();

            if (!t.safe)
            {
                if (owner.IsAtWar())
                {
                    returnColor = ApplyWarBorder(returnColor);
                }
                else
                {
                    returnColor = ApplyFaintBorderDark(returnColor);
                }
            }
        }
        else
        {
            returnColor = t.safe ? Constants.NEUTRAL_C : Constants.NEUTRAL_B2;
        }

        returnColor = ApplyTerrainShading(config, t, returnColor);
        returnColor = ApplyCrossingFade(config, returnColor, t);

        return returnColor;
    }
    /// <summary>
    /// Shows liege and puppet structure. A liege shows its own colour. A puppet shows its liege's
    /// colour on stripe tiles and darkened on unsafe tiles, with neutral elsewhere. Every other
    /// nation is neutral.
    /// </summary>
    private static Color PuppetMapMode(FrameDisplayConfig config, LandTile t)
    {
        if (!t.HasOwner())
        {
            return EmptyTile(config, t);
        }

        Color returnColor;
        Nation owner = t.owner;

        if (owner.IsLiege())
        {
            returnColor = owner.color;

            if (!t.safe)
            {
                if (owner.IsAtWar())
                {
                    returnColor = ApplyWarBorder(returnColor);
                }
                else
                {
                    returnColor = ApplyFaintBorderDark(returnColor);
                }
            }
        }
        else if(owner.IsPuppet())
        {
            if (!t.safe)
            {
                returnColor = owner.GetLiege().color;
                returnColor = ApplyFaintBorderDark(returnColor);
            }
            else
            {
                returnColor = HasStripe(t) ? owner.GetLiege().color : Constants.NEUTRAL_C;
            }
        }
        else
        {
            returnColor = t.safe ? Constants.NEUTRAL_C : Constants.NEUTRAL_B2;
        }

        returnColor = ApplyTerrainShading(config, t, returnColor);
        returnColor = ApplyCrossingFade(config, returnColor, t);

        return returnColor;
    }
    /// <summary>
    /// Colours each nation at war by the first remaining attacker in its first war, so all parties
    /// to the same war share one colour.
    /// </summary>
    private static Color WarsMapMode(FrameDisplayConfig config, LandTile t)
    {
        if (!t.HasOwner())
        {
            return EmptyTile(config, t);
        }

        Color returnColor;

        if (!t.owner.IsAtWar())
        {
            returnColor = t.safe ? Constants.NEUTRAL_C : Constants.NEUTRAL_B2;
        }
        else
        {
            // This indexes [0] on both wars and attackersLeft, so an owner for which IsAtWar is
            // true needs at least one war with at least one remaining attacker.
            returnColor = Events.GetN(t.owner.wars[0].attackersLeft[0]).color;

            if (!t.safe)
            {
                // This is the same cubing as ApplyWarBorder, written inline.
                returnColor = new Color(Mathf.Pow(returnColor.r, 3), Mathf.Pow(returnColor.g, 3), Mathf.Pow(returnColor.b, 3));
            }
            else if (t.occupied && t.isLand)
            {
                returnColor = Color.Lerp(returnColor, Color.white, HasStripe(t) ? 0.1f : 0.2f);
            }
        }

        returnColor = ApplyTerrainShading(config, t, returnColor);
        returnColor = ApplyCrossingFade(config, returnColor, t);

        return returnColor;
    }
    /// <summary>
    /// Colours owners by scaled income along the configured gradient. Unsafe tiles are pulled 30%
    /// toward black, and no terrain shading is applied.
    /// </summary>
    private static Color IncomeMapMode(FrameDisplayConfig config, LandTile t)
    {
        if (!t.HasOwner())
        {
            return EmptyTile(config, t);
        }

        Color returnColor = GetIncome(config.incomeGradient, t);

        if (!t.safe)
        {
            returnColor = Color.Lerp(returnColor, Color.black, 0.3f);
        }
        returnColor = ApplyCrossingFade(config, returnColor, t);

        return returnColor;
    }
    private static Color TerrainMapMode(FrameDisplayConfig config, LandTile t)
    {
        if (!t.HasOwner())
        {
            // Unowned tiles return here before ApplyCrossingFade and before the unsafe darkening.
            // fadeCrossings is true, so crossings use MAP_COLOR_CROSSING instead of white.
            return GetBeautifulTerrain(config, t, true);
        }

        Color returnColor = GetBeautifulTerrain(config, t);

        if (!t.safe)
        {
            returnColor = Color.Lerp(returnColor, Color.black, 0.3f);
        }

        returnColor = ApplyCrossingFade(config, returnColor, t);

        return returnColor;
    }
    /// <summary>
    /// Flat colour for unowned tiles, chosen by terrain type. A crossing returns fully transparent
    /// when crossings are hidden, as does any type not listed here.
    /// </summary>
    private static Color EmptyTile(FrameDisplayConfig config, LandTile t)
    {
        switch(t.type)
        {
            case Terrain.Land:
                return Constants.MAP_COLOR_LAND;
            case Terrain.Forest:
                return Constants.MAP_COLOR_FOREST;
            case Terrain.Grassland:
                return Constants.MAP_COLOR_GRASSLAND;
            case Terrain.Desert:
                return Constants.MAP_COLOR_DESERT;
            case Terrain.Tundra:
                return Constants.MAP_COLOR_TUNDRA;
            case Terrain.Hill:
                return Constants.MAP_COLOR_HILL;
            case Terrain.Mountain:
                return Constants.MAP_COLOR_MOUNTAIN;
            case Terrain.Crossing:
                return config.displayCrossings ? Constants.MAP_COLOR_CROSSING : new Color(0, 0, 0, 0);
        }

        return new Color(0, 0, 0, 0);
    }
    /// <summary>
    /// Must run last. Color * float in ApplyTerrainShading and the faint-border helpers also scales
    /// alpha, and this step overwrites it. Land is opaque; other tiles get 0.4 when crossings are
    /// shown and are invisible otherwise.
    /// </summary>
    private static Color ApplyCrossingFade(FrameDisplayConfig config, Color returnColor, LandTile t)
    {
        returnColor.a = (t.isLand ? 1 : (!t.isLand && config.displayCrossings ? 0.4f : 0));

        return returnColor;
    }
    /// <summary>
    /// Cubing each channel in 0–1 darkens mid-tones strongly and leaves white unchanged. For
    /// example, 0.8 becomes 0.512 and 0.5 becomes 0.125.
    /// </summary>
    private static Color ApplyWarBorder(Color returnColor)
    {
        return new Color(Mathf.Pow(returnColor.r, 3), Mathf.Pow(returnColor.g, 3), Mathf.Pow(returnColor.b, 3));
    }
    /// <summary>
    /// Darkens by 12% only when Settings.displayFaintBorders is on; otherwise the colour passes
    /// through unchanged.
    /// </summary>
    private static Color ApplyFaintBorder(Color returnColor)
    {
        if(!Settings.displayFaintBorders)
        {
            return returnColor;
        }

        return returnColor * 0.88f;
    }
    /// <summary>
    /// Same toggle as ApplyFaintBorder with a stronger 30% darkening, used by the alliance and
    /// puppet modes.
    /// </summary>
    private static Color ApplyFaintBorderDark(Color returnColor)
    {
        if (!Settings.displayFaintBorders)
        {
            return returnColor;
        }

        return returnColor * 0.7f;
    }
    /// <summary>
    /// Marks every fourth diagonal. For example, (5,1) gives 4, a stripe, and (2,1) gives 1, not a
    /// stripe. Negative differences such as -4 still give 0, so the pattern continues across the x
    /// &lt; y side.
    /// </summary>
    private static bool HasStripe(LandTile t)
    {
        return (t.x - t.y) % 4 == 0;
    }
    /// <summary>
    /// Unlike EmptyTile, this uses the BT_ palette. The fadeCrossings flag decides whether a
    /// visible crossing is tinted with MAP_COLOR_CROSSING or shown white.
    /// </summary>
    private static Color GetBeautifulTerrain(FrameDisplayConfig config, LandTile t, bool fadeCrossings = false)
    {
        switch (t.type)
        {
            case Terrain.Land:
                return Constants.BT_LAND_COLOR;
            case Terrain.Forest:
                return Constants.BT_FOREST_COLOR;
            case Terrain.Grassland:
                return Constants.BT_GRASSLAND_COLOR;
            case Terrain.Desert:
                return Constants.BT_DESERT_COLOR;
            case Terrain.Hill:
                return Constants.BT_HILL_COLOR;
            case Terrain.Mountain:
                return Constants.BT_MOUNTAIN_COLOR;
            case Terrain.Tundra:
                return Constants.BT_TUNDRA_COLOR;
            case Terrain.Crossing:
                return config.displayCrossings ? (fadeCrossings ? Constants.MAP_COLOR_CROSSING : Color.white) : new Color(0, 0, 0, 0);
        }

        return new Color(0, 0, 0, 0);
    }
    /// <summary>
    /// Brightens tundra, desert and grassland and darkens forest and hill; land, mountain and
    /// crossing tiles are unchanged. For example, a forest channel of 0.5 becomes 0.47. Nothing is
    /// done when displayTerrain is off.
    /// </summary>
    private static Color ApplyTerrainShading(FrameDisplayConfig config, LandTile t, Color color)
    {
        if(!config.displayTerrain)
        {
            return color;
        }

        switch(t.type)
        {
            case Terrain.Tundra:
                return color * 1.15f;
            case Terrain.Desert:
                return color * 1.1f;
            case Terrain.Grassland:
                return color * 1.04f;
            case Terrain.Forest:
                return color * 0.94f;
            case Terrain.Hill:
                return color * 0.88f;
        }

        return color;
    }
    /// <summary>
    /// The gradient position comes from EconomyManager's scaled income for the tile's owner.
    /// </summary>
    private static Color GetIncome(Gradient gradient, LandTile t)
    {
        return gradient.Evaluate(MySingleton<EconomyManager>.Instance.GetNationIncomeScaled(t.owner));
    }
    #endregion
}
