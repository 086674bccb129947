/*
 * Serializable record of a unit's job, health, creation stage and shadow name.
 */
using System;
using UnityEngine;

[Serializable]
public class AllianceModel
{
    public string job; 
    public float currentHp;
    public int madeStage;
    public string currentShadow;
}
