using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Live 2-D grid of cells laid out in world space from origin, cellSize units per cell, cell (0,0)
/// at the lower left. Reads outside the grid give default(T).
/// </summary>
public class SimpleGrid<T>
{
    /// <summary>
    /// Cells apart of two sampled points; the name labels join samples this far apart into chunks.
    /// </summary>
    public const int STEP = 10;

    public int width { get; private set; }
    public int height { get; private set; }
    public float cellSize { get; private set; }
    public List<T> steppedPoints { get; private set; }

    private Vector3 origin;
    private T[,] gridArray;
    private bool useSteppedPoints;

    public SimpleGrid(int width, int height, float cellSize, Vector3 origin, Func<T> createGridObject, bool useSteppedPoints = true)
    {
        this.width = width;
        this.height = height;
        this.cellSize = cellSize;
        this.origin = origin;
        this.useSteppedPoints = useSteppedPoints;

        gridArray = new T[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                gridArray[x, y] = createGridObject();
            }
        }

        steppedPoints = new List<T>();
    }

    public bool IsOutsideGrid(int x, int y)
    {
        return x < 0 || y < 0 || x >= width || y >= height;
    }

    public Vector3 GetWorldPosition(int x, int y, bool centered = false)
    {
        Vector3 position = new Vector3(x, y) * cellSize + origin;
        if (centered)
        {
            position += new Vector3(cellSize, cellSize) * 0.5f;
        }
        return position;
    }

    public Vector3 GetWorldPosition(LandTile tile, bool centered = false)
    {
        return GetWorldPosition(tile.x, tile.y, centered);
    }

    public void GetXY(Vector3 worldPosition, out int x, out int y)
    {
        x = Mathf.FloorToInt((worldPosition - origin).x / cellSize);
        y = Mathf.FloorToInt((worldPosition - origin).y / cellSize);
    }

    public void SetValue(int x, int y, T value)
    {
        if (IsOutsideGrid(x, y))
        {
            return;
        }
        gridArray[x, y] = value;
    }

    public T GetValue(int x, int y)
    {
        if (IsOutsideGrid(x, y))
        {
            return default;
        }
        return gridArray[x, y];
    }

    /// <summary>
    /// With wrapX the map's left and right edges meet: x -1 reads the last column and x width the
    /// first.
    /// </summary>
    public T GetValue(int x, int y, bool wrapX)
    {
        if (wrapX && width > 0)
        {
            x = ((x % width) + width) % width;
        }
        return GetValue(x, y);
    }

    public T GetValue(Vector3 worldPosition)
    {
        GetXY(worldPosition, out int x, out int y);
        return GetValue(x, y);
    }

    public T[,] GetMatrix()
    {
        return gridArray;
    }

    /// <summary>
    /// Samples one cell in the middle of every STEP x STEP block; a grid made without stepped points
    /// keeps the list empty.
    /// </summary>
    public void UpdateSteppedPoints()
    {
        steppedPoints.Clear();
        if (!useSteppedPoints)
        {
            return;
        }

        for (int y = STEP / 2; y < height; y += STEP)
        {
            for (int x = STEP / 2; x < width; x += STEP)
            {
                steppedPoints.Add(gridArray[x, y]);
            }
        }
    }
}
