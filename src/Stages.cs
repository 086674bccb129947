using System;

/// <summary>
/// One stage of Stage.json: the enemies it places.
/// </summary>
[Serializable]
public class Stages
{
    public EnemyModel[] enemy;
}
