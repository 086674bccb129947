/*
 * Serializable record of a name with x and y coordinates.
 */
using UnityEngine;

[System.Serializable]
public class MapObjectModel
{
    public string name;
    public float x;
    public float y;
}
