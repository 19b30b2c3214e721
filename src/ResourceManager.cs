using UnityEngine;

/// <summary>
/// Handles resource logic
/// </summary>
public class ResourceManager : MonoBehaviour
{
    /// <summary>
    /// Kinds of resource the simulation tracks.
    /// </summary>
    public enum Resource
    {
        Minerals,
        Crops,
        Commerce
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
