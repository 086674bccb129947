/*
 * Serializable container holding an array of MapObjectModel entries.
 */
using UnityEngine;

[System.Serializable]
public class Map
{
    public MapObjectModel[] mapObject;
}
