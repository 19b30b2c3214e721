/*
 * Editor-created asset grouping TextMeshPro font assets with their materials for four text styles:
 * basic, pixel, title and bold.
 */
using UnityEngine;
using TMPro;
[CreateAssetMenu(fileName = "New Language Font Library", menuName = "Library Font Library")]
public class SO_LanguageFontLibrary : ScriptableObject
{
    /// <summary>
    /// Basic and pixel text each carry plain, underlay, black-outline and white-outline materials,
    /// while title and bold have one material each.
    /// </summary>
    public TMP_FontAsset basicTextAsset;
    public Material basicTextMaterial;
    public Material basicTextMaterialUnderlay;
    public Material basicTextMaterialOutlineBlack;
    public Material basicTextMaterialOutlineWhite;
    [Space]
    public TMP_FontAsset pixelTextAsset;
    public Material pixelTextMaterial;
    public Material pixelTextMaterialUnderlay;
    public Material pixelTextMaterialOutlineBlack;
    public Material pixelTextMaterialOutlineWhite;
    [Space]
    public TMP_FontAsset titleTextAsset;
    public Material titleTextMaterial;
    [Space]
    public TMP_FontAsset boldTextAsset;
    public Material boldTextMaterial;
}
