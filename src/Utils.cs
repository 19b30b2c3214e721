/*
 * Collects static helpers used across the game: logging, random picks and directions, text object
 * creation, quad mesh arrays, mouse-to-world conversion, weighted percentage arrays and flag
 * texture copies. The methods share no state; the percentage helpers expect an int array whose
 * entries sum to 100 and restore that sum after each change, and GetRandomIndex draws from such an
 * array by weight.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Utils
{
    /// <summary>
    /// Joins each object's ToString with the separator into one Debug.Log line; nothing is logged
    /// for no objects.
    /// </summary>
    public static void Log(string separator, params object[] objects)
    {
        if (objects.Length == 0) return;

        var text = objects[0].ToString();
        for (var i = 1; i < objects.Length; i++)
        {
            text += separator + objects[i].ToString();
        }

        Debug.Log(text);
    }

    public static void DoNothing() { }

    /// <summary>
    /// Wraps past max back to min, with max itself still allowed, e.g. current 3 with max 3 returns
    /// 0.
    /// </summary>
    public static int IncreaseIndexLoop(int currentIndex, int max, int min = 0)
    {
        currentIndex++;
        if (currentIndex > max) return min;
        return currentIndex;
    }

    /// <summary>
    /// return either -1 or 1
    /// </summary>
    public static int RandomOne()
    {
        return Random.Range(0, 2) == 0 ? -1 : 1;
    }

    public static Vector3 GetRandomDir()
    {
        return new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized;
    }

    /// <summary>
    /// Works in the XY plane: each component of a random direction is rounded, e.g. (0.9, 0.44)
    /// becomes (1, 0).
    /// </summary>
    public static Vector3 GetRandom4Dir()
    {
        var dir = (Vector3)Random.insideUnitCircle.normalized;
        dir.x = Mathf.RoundToInt(dir.x);
        dir.y = Mathf.RoundToInt(dir.y);
        return dir;
    }

    /// <summary>
    /// Position is world space without a parent and local space with one; the default fontColor is
    /// default(Color), fully transparent black.
    /// </summary>
    public static TextMesh CreateTextObject(string text, float fontSize, Color fontColor = default(Color), TextAnchor anchor = TextAnchor.LowerLeft, Transform parent = null, Vector3 position = default(Vector3))
    {
        var gameObject = new GameObject("Text", typeof(TextMesh));
        gameObject.transform.parent = parent;
        if (parent == null)
        {
            gameObject.transform.position = position;
        }
        else
        {
            gameObject.transform.localPosition = position;
        }

        var textMesh = gameObject.GetComponent<TextMesh>();
        textMesh.text = text;
        textMesh.anchor = anchor;
        textMesh.color = fontColor;
        textMesh.characterSize = fontSize;

        return textMesh;
    }

    public static TextMeshPro CreateTextMeshProObject(string text, float fontSize, Color fontColor, TextAlignmentOptions alignment, Vector3 position, Transform parent = null)
    {
        var gameObject = new GameObject("TMPro", typeof(TextMeshPro));
        gameObject.transform.SetParent(parent);
        if (parent == null) { gameObject.transform.position = position; }
        else { gameObject.transform.localPosition = position; }

        var textMeshPro = gameObject.GetComponent<TextMeshPro>();
        textMeshPro.text = text;
        textMeshPro.alignment = alignment;
        textMeshPro.color = fontColor;
        textMeshPro.fontSize = fontSize;

        return textMeshPro;
    }

    public static TextMeshProUGUI CreateTextMeshProUIObject(string text, float fontSize, Color fontColor, TextAlignmentOptions alignment, Vector3 position, Transform parent = null)
    {
        var gameObject = new GameObject("TMPro", typeof(TextMeshProUGUI));
        gameObject.transform.SetParent(parent);
        if (parent == null) { gameObject.transform.position = position; }
        else { gameObject.transform.localPosition = position; }

        var textMeshPro = gameObject.GetComponent<TextMeshProUGUI>();
        textMeshPro.text = text;
        textMeshPro.alignment = alignment;
        textMeshPro.color = fontColor;
        textMeshPro.fontSize = fontSize;

        return textMeshPro;
    }

    /// <summary>
    /// Each quad takes 4 vertices, 4 UVs and 6 triangle indices, so 3 quads give arrays of 12, 12
    /// and 18.
    /// </summary>
    public static void CreateEmptyMeshArrays(int quadCount, out Vector3[] vertices, out Vector2[] uvs, out int[] triangles)
    {
        vertices = new Vector3[4 * quadCount];
        uvs = new Vector2[4 * quadCount];
        triangles = new int[6 * quadCount];
    }

    /// <summary>
    /// Writes quad number index: its vertices start at index*4 and its triangle indices at index*6,
    /// so index 2 fills vertices 8 to 11 and triangle slots 12 to 17. With updateVertices false
    /// only the UVs change.
    /// </summary>
    public static void AddToMeshArrays(Vector3[] vertices, Vector2[] uvs, int[] triangles, int index, Vector3 position, Vector3 quadSize, Vector2 uv00, Vector2 uv11, bool updateVertices = true)
    {
        int vIndex = index * 4;
        int vIndex0 = vIndex;
        int vIndex1 = vIndex + 1;
        int vIndex2 = vIndex + 2;
        int vIndex3 = vIndex + 3;

        if (updateVertices)
        {
            //Quad
            quadSize *= .5f;
            // Corners go bottom-left, top-left, top-right, bottom-right around the centre using
            // half the size; the triangles 0-1-2 and 0-2-3 share the diagonal from bottom-left to
            // top-right.
            vertices[vIndex0] = position + new Vector3(-quadSize.x, -quadSize.y);
            vertices[vIndex1] = position + new Vector3(-quadSize.x, +quadSize.y);
            vertices[vIndex2] = position + new Vector3(+quadSize.x, +quadSize.y);
            vertices[vIndex3] = position + new Vector3(+quadSize.x, -quadSize.y);

            int tIndex = index * 6;
            triangles[tIndex + 0] = vIndex0;
            triangles[tIndex + 1] = vIndex1;
            triangles[tIndex + 2] = vIndex2;

            triangles[tIndex + 3] = vIndex0;
            triangles[tIndex + 4] = vIndex2;
            triangles[tIndex + 5] = vIndex3;
        }

        //UVs
        uvs[vIndex0] = new Vector2(uv00.x, uv11.y);
        uvs[vIndex1] = new Vector2(uv00.x, uv00.y);
        uvs[vIndex2] = new Vector2(uv11.x, uv00.y);
        uvs[vIndex3] = new Vector2(uv11.x, uv11.y);
    }

    /// <summary>
    /// 2D mouse position
    /// </summary>
    public static Vector2 GetMousePosition()
    {
        return Mouse.current.position.ReadValue();
    }


    public static Vector3 GetMouseWorldPosition()
    {
        var vec = GetMouseWorldPositionWithZ(GetMousePosition(), Camera.main);
        //clean z position to be 0
        vec.z = 0;
        return vec;
    }

    /// <summary>
    /// 3D mouse position
    /// </summary>
    public static Vector3 GetMouseWorldPositionWithZ()
    {
        return GetMouseWorldPositionWithZ(GetMousePosition(), Camera.main);
    }

    public static Vector3 GetMouseWorldPositionWithZ(Camera worldCamera)
    {
        return GetMouseWorldPositionWithZ(GetMousePosition(), worldCamera);
    }

    public static Vector3 GetMouseWorldPositionWithZ(Vector3 screenPosition, Camera worldCamera)
    {
        // The Vector2 mouse position arrives with z 0; with a perspective camera that z is the
        // distance from the camera, so the result sits at the camera's depth.
        var worldPosition = worldCamera.ScreenToWorldPoint(screenPosition);
        return worldPosition;
    }

    internal static float DistanceSimple(Vector2Int a, Vector2Int b)
    {
        // Returns the squared distance without a square root, which still orders distances
        // correctly; (0,0) to (3,4) gives 25.
        return Mathf.Pow(a.x - b.x, 2) + Mathf.Pow(a.y - b.y, 2);
    }

    public static T GetRandom<T>(this List<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }

    public static T GetRandom<T>(this T[] array)
    {
        return array[Random.Range(0, array.Length)];
    }

    public static T GetRandom<T>() where T : System.Enum
    {
        var values = System.Enum.GetValues(typeof(T));
        return (T)values.GetValue(Random.Range(0, values.Length));
    }

    public static List<T> Randomize<T>(this List<T> list) where T : class
    {
        // Returns a new list ordered by a random key per element; the source list is left as it
        // is.
        return list.OrderBy(_ => Random.value).ToList();
    }

    public static List<T> GetXRandoms<T>(this List<T> list, int amount) where T : class
    {
        return list.Randomize().Take(amount).ToList();
    }

    /// <summary>
    /// Raises one entry by at most enough to reach 100 and takes the same total off the others as
    /// an even integer share. Example: [50,30,20], index 0, amount 25 gives a share of 12, so
    /// [75,18,8] with sum 101.
    /// </summary>
    public static void IncreaseValue(this int[] array, int index, int amount)
    {
        if (index < 0 || index >= array.Length) return;
        var maxIncrease = 100 - array[index];
        var actualIncrease = Mathf.Min(amount, maxIncrease);
        var decreaseAmount = actualIncrease / (array.Length - 1);
        array[index] += actualIncrease;

        for (int i = 0; i < array.Length; i++)
        {
            if (i != index)
            {
                array[i] -= decreaseAmount;
            }
        }

        var totalSum = 0;
        foreach (var value in array)
        {
            totalSum += value;
        }

        // The remainder from integer division goes onto the first entry other than index; in the
        // example -1 lands on entry 1, giving [75,17,8].
        var excess = 100 - totalSum; //adjust for rounding errors

        if (excess != 0)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (i != index)
                {
                    array[i] += excess;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Mirror of IncreaseValue: lowers the entry by at most its current value and shares that among
    /// the others. Example: [50,30,20], index 0, amount 25 gives [25,42,32], then the remainder of
    /// 1 goes to entry 1 for [25,43,32].
    /// </summary>
    public static void DecreaseValue(this int[] array, int index, int amount)
    {
        if (index < 0 || index >= array.Length) return;
        var currentValue = array[index];
        var actualDecrease = Mathf.Min(amount, currentValue);
        var increaseAmount = actualDecrease / (array.Length - 1);
        array[index] -= actualDecrease;

        for (int i = 0; i < array.Length; i++)
        {
            if (i != index)
            {
                array[i] += increaseAmount;
            }
        }

        var totalSum = 0;
        foreach (var value in array)
        {
            totalSum += value;
        }

        var excess = 100 - totalSum; //adjust for rounding errors
        if (excess != 0)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (i != index)
                {
                    array[i] += excess;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Weighted pick over percentages: a roll from 0 to 99 is compared with running sums, e.g.
    /// [50,30,20] with roll 65 passes 50, then 80 exceeds 65, giving 1. If the sums never exceed
    /// the roll, the last index is returned.
    /// </summary>
    public static int GetRandomIndex(this int[] array)
    {
        var random = Random.Range(0, 100);
        var currentSum = 0;
        for (int i = 0; i < array.Length; i++)
        {
            currentSum += array[i];
            if (currentSum > random)
            {
                return i;
            }
        }
        return array.Length - 1;
    }

    public static Texture2D CopyFlag(this Texture2D flag)
    {
        // Makes a separate texture at the fixed flag size with point filtering and clamping; the
        // source must hold FLAG_WIDTH times FLAG_HEIGHT pixels for SetPixels to accept them, and
        // Apply uploads the pixels.
        var texture = new Texture2D(Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT);
        texture.filterMode = FilterMode.Point;
        texture.wrapMode = TextureWrapMode.Clamp;
        texture.SetPixels(flag.GetPixels());
        texture.Apply();
        return texture;
    }
}
