using System;
using UnityEngine;

/// <summary>
/// A city on one tile. It lists itself in Events.allCities, on its tile and in its owner's cities,
/// follows the tile when it changes hands, and takes itself out of all three in DestroyCity. Its
/// save form is SaveCity.
/// </summary>
public class City
{
    public LandTile tile;
    public string name;
    public Nation owner { get; private set; }
    public Nation rightfulOwner { get; private set; }

    public float revoltProgress;
    /// <summary>
    /// Revolt progress in percent, kept within 0..100; a city revolts at 100.
    /// </summary>
    public float RevoltProgress
    {
        get => revoltProgress;
        set => revoltProgress = Mathf.Clamp(value, 0f, 100f);
    }

    public event Action onCityDestroyed;

    public City(LandTile tile, Nation rightfulOwner, string name, int revoltProgress)
    {
        this.tile = tile;
        this.rightfulOwner = rightfulOwner;
        this.name = name ?? "";
        RevoltProgress = revoltProgress;

        tile.city = this;
        tile.onOwnerChanged += OnTileOwnerChanged;
        Events.allCities.Add(this);
        OnTileOwnerChanged();
    }

    private void OnTileOwnerChanged()
    {
        if (ReferenceEquals(owner, tile.owner))
            return;

        owner?.cities.Remove(this);
        owner = tile.owner;
        owner?.cities.Add(this);
    }

    public void SetRightfulOwner(Nation n = null)
    {
        rightfulOwner = n;
    }

    /// <summary>
    /// A core is a city held by its rightful owner.
    /// </summary>
    public bool isCore()
    {
        return owner != null && rightfulOwner == owner;
    }

    /// <summary>
    /// A city in the narrow sense: neither a capital nor a core. Only these gather revolt progress
    /// and can revolt.
    /// </summary>
    public bool isCity()
    {
        return !tile.isTheCapital() && !isCore();
    }

    public void DestroyCity()
    {
        tile.onOwnerChanged -= OnTileOwnerChanged;
        if (tile.city == this)
            tile.city = null;

        owner?.cities.Remove(this);
        owner = null;
        Events.allCities.Remove(this);

        onCityDestroyed?.Invoke();
    }
}
