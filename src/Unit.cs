using System;

/// <summary>
/// Stats of one unit as loaded from Unit.json; each unit owns its own copy.
/// </summary>
[Serializable]
public class Unit
{
    public string job;
    public float hp;
    public float currentHp;
    public float attack;
    public float attackDelay;
    public float arrange;
    public float splashArrange;
    public float movingSpeed;
    public int price;
    public string objectPath;
}
