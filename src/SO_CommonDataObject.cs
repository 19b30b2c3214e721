/*
 * Editor-created asset that holds a single DataCollection reference for shared use.
 */
using UnityEngine;

[CreateAssetMenu]
public class SO_CommonDataObject : ScriptableObject
{
    public DataCollection dataCollection;
}
