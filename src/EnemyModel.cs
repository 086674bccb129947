/*
 * Serializable record of an x, y position and a job string.
 */
using UnityEngine;

[System.Serializable]
public class EnemyModel
{
    public float x;
    public float y;
    public string job;
}
