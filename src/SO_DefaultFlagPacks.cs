/*
 * Editor-created asset listing flag packs, each pairing a name, a text asset of flag names and a
 * texture.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Default Flag Packs", menuName = "Flag Packs")]
public class SO_DefaultFlagPacks : ScriptableObject
{
    public List<DefaultFlagPack> flagPacks;

    [System.Serializable]
    public struct DefaultFlagPack
    {
        public string packName;
        public TextAsset flagNames;
        public Texture2D flagCanvas;
    }
}
