/*
 * Drives one unit on the Enemy side. Start scales its stats by stage, takes the allied units as
 * its first candidates and hands its parts to a CharacterPattern. The CharacterLogic coroutine
 * then calls the job's pattern about once a frame while the game is in Fight. SelectEnemy picks an
 * allied unit to fight, and SelectAlliance picks a same-side unit for Healer and Bard; both sort a
 * shared UnitController list in place and rebuild targetList, which the splash code reads later.
 * Attack is a self-restarting coroutine that hits the pattern's current target in melee, by pooled
 * projectile or by meteors, and sets the unit back to Move when nothing is left in range.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Stat block read throughout this class. Start changes it in place, so attack and hp already
    /// include the stage scaling by the time any pattern runs.
    /// </summary>
    public Unit status;
    /// <summary>
    /// Position used by SortDistanceList, which cannot take it as a parameter, so it must be set
    /// before each Sort call.
    /// </summary>
    Vector2 myPosition;
    public GameObject hp;
    /// <summary>
    /// The last candidate list built by Start, SelectEnemy or SelectAlliance.
    /// CalculateSplashDamage, CalculateSplashEnemy and ObjectMove's splash all read whatever it
    /// holds at the moment they run.
    /// </summary>
    public GameObject[] targetList;
    public SpriteRenderer spriteRenderer;
    public CharacterPattern characterPattern;
    /// <summary>
    /// Set by Obstacle on contact from the target's direction. obstacleX true means the target lies
    /// to the right; obstacleY true means it lies above.
    /// </summary>
    [System.NonSerialized]
    public bool obstacleX;
    [System.NonSerialized]
    public bool obstacleY;
    public string myTag = "Enemy";
    void Start()
    {
        // From stage 45 on, attack and hp are multiplied by stage/45 + 0.5. Stage 45 gives 1.5 and
        // stage 90 gives 2.5; stages below 45 keep the base values.
        if (my.DataController.instance.CurrentStageNumber >= 45)
        {
            status.attack *= my.DataController.instance.CurrentStageNumber / 45 + 0.5f;
            status.hp *= my.DataController.instance.CurrentStageNumber / 45 + 0.5f;
        }
        // Runs after the scaling, so the unit starts at its full scaled health.
        status.currentHp = status.hp;
        // The collider stays off until CharacterLogic turns it on after its first half-second
        // wait.
        GetComponent<BoxCollider2D>().enabled = false;
        // The first candidates are the allied units, in their current list order.
        targetList = new GameObject[UnitController.instance.allianceUnitList.Count];
        for (int i = 0; i < UnitController.instance.allianceUnitList.Count; i++)
        {
            targetList[i] = UnitController.instance.allianceUnitList[i];
        }
        // Every job except Skull is moved to the Default layer along with its sprite object; Skull
        // keeps the layers it was created with.
        if (status.job != "Skull")
        {
            this.gameObject.layer = LayerMask.NameToLayer("Default");
            spriteRenderer.gameObject.layer = LayerMask.NameToLayer("Default");
        }
        // Setting comes last, so the pattern receives the already scaled status.
        characterPattern.Setting(gameObject, hp, spriteRenderer, status, myTag);
    }

    /// <summary>
    /// Runs until the game state leaves Fight. Each pass calls the job's pattern and then waits
    /// 0.0001 seconds, which in practice ends on the next frame.
    /// </summary>
    public IEnumerator CharacterLogic()
    {
        yield return new WaitForSeconds(0.5f);
        if (this.GetComponent<BoxCollider2D>().enabled == false)
        {
            this.GetComponent<BoxCollider2D>().enabled = true;
        }
        while (true)
        {
            if (GameController.instance.gameState == Enum.Game.Fight)
            {
                switch (status.job)
                {
                    // BBBoy is the only job that waits between pattern calls here: attackDelay
                    // scaled by gameSpeed, so attackDelay 2 at gameSpeed 1 waits 2 seconds.
                    case "BBBoy":
                        spriteRenderer.GetComponent<Animator>().enabled = true;
                        characterPattern.BBPattern();
                        yield return new WaitForSeconds(status.attackDelay * GameController.instance.gameSpeed);
                        break;
                    case "Wise":
                        characterPattern.WisePattern();
                        break;
                    case "Healer":
                        characterPattern.HealerPattern();
                        break;
                    case "Bard":
                        characterPattern.BardPattern();
                        break;
                    case "Catapult":
                        spriteRenderer.GetComponent<Animator>().enabled = true;
                        characterPattern.NormalPattern();
                        break;
                    case "Witch":
                        characterPattern.WitchPattern();
                        break;
                    // Jobs not named above use NormalPattern; Catapult does the same, after first
                    // enabling its Animator.
                    default:
                        characterPattern.NormalPattern();
                        break;
                }
            }
            else
            {
                // Leaving Fight clears the gather flags and stops the pattern's coroutines before
                // the loop exits, so nothing from this fight keeps running on the pattern.
                if(characterPattern != null)
                {
                    characterPattern.gatherComplete = false;
                    characterPattern.gatherDuring = false;
                    characterPattern.StopAllCoroutines();
                }
                break;
            }
            yield return new WaitForSeconds(0.0001f);
        }
    }

    /// <summary>
    /// Compares distances from myPosition in ascending order. Equal distances compare as 0, and
    /// List.Sort is unstable, so such units may end up in any order.
    /// </summary>
    int SortDistanceList(GameObject v1, GameObject v2)
    {
        float d1 = Vector2.Distance(myPosition, v1.transform.position);
        float d2 = Vector2.Distance(myPosition, v2.transform.position);
        return d1.CompareTo(d2);
    }

    /// <summary>
    /// Negating v2 compared with v1 gives the same sign as v1 compared with v2. The result orders
    /// units by ascending y, lowest first, and ignores x.
    /// </summary>
    int SortDistanceListNinja(GameObject v1, GameObject v2)
    {
        return -v2.transform.position.y.CompareTo(v1.transform.position.y);
    }

    /// <summary>
    /// Picks from enemyUnitList, nearest first. Only the Healer and Bard jobs can get a non-null
    /// result; every other job falls through to null.
    /// </summary>
    public GameObject SelectAlliance()
    {
        myPosition = this.gameObject.transform.position;
        // This reorders the shared UnitController list itself, so every other reader sees the new
        // order.
        UnitController.instance.enemyUnitList.Sort(SortDistanceList);
        targetList = new GameObject[UnitController.instance.enemyUnitList.Count];
        for (int i = 0; i < UnitController.instance.enemyUnitList.Count; i++)
        {
            targetList[i] = UnitController.instance.enemyUnitList[i];
        }
        // With no allied units left, the game state is set to Fail and no target is returned.
        if (UnitController.instance.allianceUnitList.Count == 0)
        {
            GameController.instance.gameState = Enum.Game.Fail;
            return null;
        }

        for (int i = 0; i < targetList.Length; i++)
        {
            if (this.gameObject != targetList[i])
            {
                Enemy e = targetList[i].GetComponent<Enemy>();
                // A Healer keeps its current target while that target is below full health. Once
                // the target is full, it is cleared and the loop goes on to the next candidate.
                if (status.job == "Healer")
                {
                    if (characterPattern.target != null)
                    {
                        if (characterPattern.target.GetComponent<Enemy>().status.currentHp != characterPattern.target.GetComponent<Enemy>().status.hp)
                        {
                            return characterPattern.target;
                        }
                        else
                        {
                            characterPattern.target = null;
                        }
                    }
                    else
                    {
                        // With no target, the Healer takes the nearest damaged unit that is not a
                        // Healer. If the farthest candidate is at full health, the list is scanned
                        // again and the nearest non-Healer is returned even at full health; the
                        // Healer itself is skipped there because its own job is Healer.
                        if(e.status.currentHp == e.status.hp)
                        {
                            if(i == targetList.Length -1) 
                            {
                                for (int j = 0; j < targetList.Length; j++)
                                {
                                    if(targetList[j].GetComponent<Enemy>().status.job == "Healer")
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        return targetList[j];
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (targetList[i].GetComponent<Enemy>().status.job == "Healer")
                            {
                                continue;
                            }
                            return targetList[i];
                        }
                    }
                }
                else if(status.job == "Bard")
                {
                    // A Bard returns the nearest same-side unit that is neither itself nor a
                    // Healer.
                    if (targetList[i].GetComponent<Enemy>().status.job == "Healer")
                    {
                        continue;
                    }
                    return targetList[i];
                }
            }
        }
        // Reached by every other job, and when no candidate qualifies.
        return null;
    }

    /// <summary>
    /// Picks an allied unit to fight. A Ninja orders candidates by lowest y; every other job orders
    /// them by distance. Either way the shared list is sorted in place.
    /// </summary>
    public GameObject SelectEnemy()
    {
        myPosition = this.gameObject.transform.position;
        if (status.job == "Ninja")
        {
            UnitController.instance.allianceUnitList.Sort(SortDistanceListNinja);
        }
        else
        {
            UnitController.instance.allianceUnitList.Sort(SortDistanceList);
        }
        targetList = new GameObject[UnitController.instance.allianceUnitList.Count];
        for (int i = 0; i < UnitController.instance.allianceUnitList.Count; i++)
        {
            targetList[i] = UnitController.instance.allianceUnitList[i];
        }
        if (UnitController.instance.allianceUnitList.Count == 0)
        {
            GameController.instance.gameState = Enum.Game.Fail;
            return null;
        }
        // A Catapult takes the nearest ally farther than 1 unit away. If every ally is within 1
        // unit, it falls through to the final null.
        if (status.job == "Catapult")
        {
            for (int i = 0; i < targetList.Length; i++)
            {
                if (1f < Vector2.Distance(targetList[i].transform.position, myPosition))
                {
                    return targetList[i];
                }
            }
        }
        else if (status.job == "Golem")
        {
            // A Golem taunts. Each ally within 5 units that is not a Healer, Bard or Ninja gets
            // its target set to this Golem. Non-Golem allies also start AngryEffect, and this unit
            // starts ComeOnEffect once per taunted ally; both coroutines run on this component.
            // The Golem's own target is still the nearest ally.
            for (int i = 0; i < targetList.Length; i++)
            {
                if (5f > Vector2.Distance(targetList[i].transform.position, myPosition))
                {
                    if (targetList[i].GetComponent<Alliance>().status.job != "Ninja"|| targetList[i].GetComponent<Alliance>().status.job != "Healer"
                        || targetList[i].GetComponent<Alliance>().status.job != "Bard")
                    {
                        if (targetList[i].GetComponent<Alliance>().status.job == "Healer")
                        {
                            continue;
                        }
                        if (targetList[i].GetComponent<Alliance>().status.job == "Bard")
                        {
                            continue;
                        }
                        if (targetList[i].GetComponent<Alliance>().status.job == "Ninja")
                        {
                            continue;
                        }
                        targetList[i].GetComponent<Alliance>().characterPattern.target = this.gameObject;
                        if (targetList[i].GetComponent<Alliance>().status.job != "Golem")
                        {
                            StartCoroutine(targetList[i].GetComponent<Alliance>().characterPattern.AngryEffect());
                            StartCoroutine(characterPattern.ComeOnEffect());
                        }
                    }
                }
            }
            return targetList[0];
        }
        else
        {
            // Every other job targets the first entry: the nearest ally, or the lowest one for a
            // Ninja.
            return targetList[0];
        }

        return null;
    }

    /// <summary>
    /// One attack cycle: wait half a second, land the hit or launch the shot, wait out the rest of
    /// attackDelay, then either start a new Attack coroutine or switch back to Move. Both waits
    /// scale by gameSpeed, so attackDelay 1.5 at gameSpeed 1 takes 0.5 + 1.0 = 1.5 seconds per
    /// cycle.
    /// </summary>
    public IEnumerator Attack()
    {
        // The target is read once, so a change of target during the waits does not change who this
        // cycle hits.
        GameObject target = characterPattern.target;
        if (target != null)
        {
            // If the attacker is dead, the cycle ends without restarting.
            if (characterPattern.state == Enum.UnitCase.Dead)
            {
                yield break;
            }
            yield return new WaitForSeconds(0.5f * GameController.instance.gameSpeed);
            // Checked again after the wait because Unity reports a destroyed object as null.
            if (target != null)
            {
                Alliance allianceStatus = target.GetComponent<Alliance>();
                // A dead target is dropped, and the unit goes back to Move unless it has died
                // itself in the meantime.
                if (allianceStatus.characterPattern.state == Enum.UnitCase.Dead)
                {
                    characterPattern.target = null;
                    if (characterPattern.state != Enum.UnitCase.Dead)
                    {
                        characterPattern.state = Enum.UnitCase.Move;
                    }
                }
                else
                {
                    if(status.job == "Catapult")
                    {
                        spriteRenderer.gameObject.GetComponent<Animator>().SetBool("Attack", true);
                    }
                    // Range above 1.5 with positive attack counts as ranged. Everything else,
                    // including zero attack, is a direct hit.
                    if (status.arrange > 1.5f && status.attack > 0)
                    {
                        if (status.objectPath == "Meteo")
                        {
                            StartCoroutine(CalculateSplashEnemy(allianceStatus));
                        }
                        else
                        {
                            GameObject ball;
                            // objectPath names an Enum.Object member whose integer value indexes
                            // objectPools. When TryGetNextObject returns false, no projectile is
                            // launched this cycle.
                            if (GameController.instance.objectPools[(int)System.Enum.Parse(typeof(Enum.Object), status.objectPath)].TryGetNextObject(this.transform.position, Quaternion.Euler(0f, 0f, 0f), out ball))
                            {
                                ObjectMove om = ball.GetComponent<ObjectMove>();
                                // The projectile's flight time equals the attack delay scaled by
                                // gameSpeed, and ObjectMove works out the shot's damage at launch.
                                om.Move(this.gameObject, target, status.attackDelay * GameController.instance.gameSpeed);
                            }
                        }
                    }
                    else
                    {
                        // Melee damage goes straight to the target through Counter; splash then
                        // hits other allies near it.
                        allianceStatus.characterPattern.Attacked(CalculateDamage(allianceStatus));
                        if (status.splashArrange > 0.1f)
                        {
                            CalculateSplashDamage(target, allianceStatus);
                        }
                    }
                    // Waits out the rest of attackDelay after the opening 0.5 seconds, so the
                    // whole cycle lasts attackDelay scaled by gameSpeed.
                    yield return new WaitForSeconds((status.attackDelay - 0.5f) * GameController.instance.gameSpeed);
                    bool findEnemy = characterPattern.CheckEnemyInArrange();
                    if (!findEnemy)
                    {
                        if (characterPattern.state != Enum.UnitCase.Dead)
                        {
                            characterPattern.state = Enum.UnitCase.Move;
                        }
                    }
                    else
                    {
                        // A new coroutine carries on the chain and this one ends, so each cycle
                        // runs as its own coroutine instead of as a loop.
                        StartCoroutine(Attack());
                    }
                }
            }
            else
            {
                // The target was lost during the wait, so the unit goes back to Move unless it is
                // dead.
                if(characterPattern.state != Enum.UnitCase.Dead)
                {
                    characterPattern.state = Enum.UnitCase.Move;
                }
            }
        }
        else
        {
            // With no target this waits a frame and restarts while fighting.
            if(GameController.instance.gameState == Enum.Game.Fight)
            {
                yield return null;
                StartCoroutine(Attack());
            }
        }
    }

    /// <summary>
    /// Melee splash: every other unit in targetList within splashArrange of the struck ally takes
    /// full Counter damage. The primary target is left out because it was already hit.
    /// </summary>
    private void CalculateSplashDamage(GameObject target, Alliance allianceStatus)
    {
        for (int i = 0; i < targetList.Length; i++)
        {
            if (targetList[i] != null && targetList[i] != target && status.splashArrange >= Vector2.Distance(allianceStatus.transform.position, targetList[i].transform.position))
            {
                Alliance a = targetList[i].GetComponent<Alliance>();
                // Entries without an Alliance component are skipped, such as same-side units left
                // in targetList by SelectAlliance.
                if (a != null)
                {
                    a.characterPattern.Attacked(CalculateDamage(a));
                }
            }
        }
    }

    /// <summary>
    /// Launches one meteor per target within splashArrange of the attacked ally, spaced 0.3s apart
    /// scaled by gameSpeed. It stops spawning when the pool runs dry.
    /// </summary>
    IEnumerator CalculateSplashEnemy(Alliance allianceStatus)
    {
        // The struck ally is within range of itself at distance 0, so it gets its own meteor. The
        // 0.3 second gap follows only a meteor that was actually launched.
        for (int i = 0; i < targetList.Length; i++)
        {
            GameObject speMeteo;
            if (targetList[i] != null && allianceStatus != null && status.splashArrange >= Vector2.Distance(allianceStatus.transform.position, targetList[i].transform.position)
                && GameController.instance.objectPools[(int)System.Enum.Parse(typeof(Enum.Object), status.objectPath)].TryGetNextObject(this.transform.position, Quaternion.Euler(0f, 0f, 0f), out speMeteo))
            {
                ObjectMove om = speMeteo.GetComponent<ObjectMove>();
                om.Meteo(this.gameObject, targetList[i]);
                yield return new WaitForSeconds(0.3f * GameController.instance.gameSpeed);
            }
        }
    }

    private float CalculateDamage(Alliance a)
    {
        // Damage is whatever Counter makes of the attacker's job, the defender's job and the base
        // attack.
        return characterPattern.Counter(status.job, a.status.job, status.attack);
    }

    /// <summary>
    /// Replaces the status reference. Start scales and resets whatever status holds when it runs,
    /// so a Unit set after Start keeps unscaled values and its own currentHp.
    /// </summary>
    public void SetUnit(Unit unit)
    {
        status = unit;
    }
}
