using System;
using UnityEngine;

/// <summary>
/// Maps one map-pixel colour to the prefab placed there and its tile type. Every opaque colour used
/// in a map needs an entry.
/// </summary>
[Serializable]
public class ObjectData
{
    // The color the object prefab had on the map.
    public Color color;
    // The object prefab.
    public GameObject prefab;
    // Makes looking up the tile type easier.
    public TileType tileType;
}
