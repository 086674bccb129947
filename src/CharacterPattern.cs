/*
 * Runs one battle unit as a small state machine over Move, Fight and Dead, with one pattern method
 * per role that is meant to be called again and again. Setting must run first: it stores the
 * unit's root object, sprite, health bar, status and side tag, caches that side's component, and
 * puts the unit in Move. Each pattern call then steps toward a target, enters Fight and starts an
 * attack or support coroutine, or runs the Dead teardown. Effects such as heal, buff, meteo,
 * angry, gather and skulls are borrowed from GameController pools, parented to the unit, and
 * handed back after a timed wait. Attacked lowers health and can set Dead, Dead removes the unit
 * from its side's list and can end the game, and Counter scales damage for job matchups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Enum;
using DG.Tweening;


public class CharacterPattern : MonoBehaviour
{
    
    /// <summary>
    /// Current mode. The pattern methods switch on it and the coroutines check it before acting, so
    /// setting Dead here is what stops further movement, attacks and support rounds.
    /// </summary>
    [SerializeField]
    public Enum.UnitCase state;

    /// <summary>
    /// Root object of the unit, handed in by Setting. Movement, range checks and effect parenting
    /// use its transform, not the transform this component sits on.
    /// </summary>
    GameObject me;
    public GameObject target;

    SpriteRenderer spriteRenderer;
    /// <summary>
    /// On death its sprite is swapped for BatchController's shadowSprite[0], but only when this has
    /// been assigned.
    /// </summary>
    public GameObject currentShadow;
    /// <summary>
    /// Rebuilt by SetObjectList in a fixed order. Dead and ClearObject pick the return pool from
    /// each entry's index, so that order and the index checks must stay in step.
    /// </summary>
    public List<GameObject> stateGameObjectList;

    Unit status;

    /// <summary>
    /// Each effect slot is null while no effect of that kind is shown. The effect coroutines borrow
    /// a new object only when their slot is null, so the same effect never stacks on one unit.
    /// </summary>
    public GameObject dust;
    public GameObject gather;
    public GameObject buff;
    public GameObject meteo;
    public GameObject heal;
    public GameObject angry;
    public GameObject skull1;
    public GameObject skull2;
    public GameObject tomb;
    public GameObject comeon;

    Vector3 myPosition;
    string myTag;

    /// <summary>
    /// Setting fills only the field that matches myTag and leaves the other null, so every use
    /// below sits behind the same myTag check.
    /// </summary>
    Alliance a;
    Enemy e;

    /// <summary>
    /// Drive the charge cycle in WisePattern. Gather sets gatherDuring true and gatherComplete
    /// false, then sets gatherComplete true after the wait. NormalPattern clears gatherDuring when
    /// it enters Fight, and that lets the next Gather start.
    /// </summary>
    public bool gatherComplete;
    public bool gatherDuring;
    /// <summary>
    /// Set while MakeSkull is waiting, so WitchPattern does not start a second skull coroutine each
    /// tick.
    /// </summary>
    public bool duringSkull;    //Witch

    /// <summary>
    /// True while the red hit flash is running. Attacked starts no new flash until CompleteEffect
    /// clears this.
    /// </summary>
    public bool attackedEffectBool;
    /// <summary>
    /// Health bar whose x scale Attacked sets from the current share of HP.
    /// </summary>
    public GameObject hp;

    /// <summary>
    /// Base attack captured in Setting. BuffedEffect raises attack from this value and restores it,
    /// so buffs never compound: with 10 stored, attack is 15 during a buff and 10 afterwards.
    /// </summary>
    public float originalPow;

    /// <summary>
    /// Lets the body of Dead run only once, even though the pattern methods call Dead on every tick
    /// after death.
    /// </summary>
    bool dead;

    static Dictionary<string, int> aw;

    /// <summary>
    /// Must run before any pattern method, since they all read me, status, myTag and the cached
    /// side component. It also resets state to Move and stores status.attack as the base value for
    /// buffs.
    /// </summary>
    public void Setting(GameObject me, GameObject hp, SpriteRenderer s, Unit status, string myTag)
    {
        this.me = me;
        this.spriteRenderer = s;
        this.hp = hp;
        this.status = status;
        this.myTag = myTag;

        if(myTag == "Alliance")
        {
            a = me.GetComponent<Alliance>();
        }
        else
        {
            e = me.GetComponent<Enemy>();
        }

        // The list is only created here. SetObjectList clears and refills it whenever it is
        // needed.
        stateGameObjectList = new List<GameObject>();
        state = Enum.UnitCase.Move;
        originalPow = status.attack;
    }

    /// <summary>
    /// Order sets meaning: index 0 dust, 1 heal, 2 buff, 3 meteo, 4 angry, 5 gather, 6 and 7
    /// skulls, 8 tomb. The index checks in Dead and ClearObject rely on it.
    /// </summary>
    public void SetObjectList()
    {
        stateGameObjectList.Clear();
        stateGameObjectList.Add(dust);
        stateGameObjectList.Add(heal);           //Healer
        stateGameObjectList.Add(buff);           //Bard
        stateGameObjectList.Add(meteo);
        stateGameObjectList.Add(angry);
        stateGameObjectList.Add(gather);         //Wise
        stateGameObjectList.Add(skull1);         //Witch
        stateGameObjectList.Add(skull2);         //Witch
        stateGameObjectList.Add(tomb);
    }

    /// <summary>
    /// Per-tick logic for ordinary fighters. In Move the unit picks a target if it has none, steps
    /// toward it while out of range, and on reaching range enters Fight once and starts the side's
    /// Attack coroutine.
    /// </summary>
    public void NormalPattern()
    {
        switch(state)
        {
            case Enum.UnitCase.Dead:
                Dead();
                break;

            case Enum.UnitCase.Fight:
                DuringFight();
                break;

            case Enum.UnitCase.Move:
                // The dust object is turned off and dropped on the first Move tick, so later ticks
                // skip this block.
                if(dust != null)
                {
                    dust.SetActive(false);
                    dust = null;
                }

                if (target == null)
                {
                    if (myTag == "Alliance")
                    {
                        target = a.SelectEnemy();
                    }
                    else
                    {
                        target = e.SelectEnemy();
                    }
                }

                // CheckEnemyInArrange also returns true when target is null. If SelectEnemy finds
                // nothing, the unit goes straight to Fight.
                bool findEnemyNormal = CheckEnemyInArrange();

                if (!findEnemyNormal)
                {
                    // While out of range the target is picked again after every step, so the
                    // choice can change as the unit moves.
                    Move();

                    if (myTag == "Alliance")
                    {
                        target = a.SelectEnemy();
                    }
                    else
                    {
                        target = e.SelectEnemy();
                    }
                }
                else
                {                    
                    // The Fight case only calls DuringFight, which has no body. Later ticks do
                    // nothing until state is set to something else.
                    state = Enum.UnitCase.Fight;

                    // Clearing this lets WisePattern start the next Gather once this attack has
                    // begun.
                    if (status.job == "Wise") gatherDuring = false;

                    if (myTag == "Alliance")
                    {
                        StartCoroutine(a.Attack());
                    }
                    else
                    {
                        StartCoroutine(e.Attack());
                    }
                }
                break;
        }
    }
    
    /// <summary>
    /// Same Move flow as NormalPattern, but it targets allies. A tick that finds no target only
    /// selects one and does not move. In range it starts Heal, which sets Fight, so the switch does
    /// nothing until Heal puts the unit back in Move.
    /// </summary>
    public void HealerPattern()
    {
       
        switch (state)
        {
            case Enum.UnitCase.Dead:

                Dead();
                break;

            case Enum.UnitCase.Move:
                if (target == null)
                {
                    if (myTag == "Alliance")
                    {
                        target = a.SelectAlliance();
                    }
                    else
                    {
                        target = e.SelectAlliance();
                    }
                }
                else
                {

                    // Here the range check measures the distance to the ally being healed, not to
                    // an enemy.
                    bool findAlliance = CheckEnemyInArrange();

                    if (!findAlliance)
                    {
                        Move();
                        if (myTag == "Alliance")
                        {
                            target = a.SelectAlliance();
                        }
                        else
                        {
                            target = e.SelectAlliance();
                        }
                    }
                    else
                    {
                        StartCoroutine(Heal());
                    }
                }

                break;    
                    
        }
    }

    /// <summary>
    /// Same shape as HealerPattern: it selects an ally, closes distance, then starts Buff. Buff
    /// sets Fight, so the Move case is skipped until a Buff round sets Move again.
    /// </summary>
    public void BardPattern()
    {

        switch (state)
        {
            case Enum.UnitCase.Dead:

                Dead();
                break;

            case Enum.UnitCase.Move:
                if (target == null)
                {
                    if (myTag == "Alliance")
                    {
                        target = a.SelectAlliance();
                    }
                    else
                    {
                        target = e.SelectAlliance();
                    }
                }
                else
                {

                    bool findAlliance = CheckEnemyInArrange();

                    if (!findAlliance)
                    {
                        Move();
                        if (myTag == "Alliance")
                        {
                            target = a.SelectAlliance();
                        }
                        else
                        {
                            target = e.SelectAlliance();
                        }
                    }
                    else
                    {
                        StartCoroutine(Buff());
                    }
                }

                break;
        }
    }

    /// <summary>
    /// No target or range logic. Each living call sets the Attack animator flag and fires one
    /// projectile from the pool named by status.objectPath. Enum.Parse throws if that name is not
    /// an Enum.Object member.
    /// </summary>
    public void BBPattern()
    {
        if (state != Enum.UnitCase.Dead)
        {
            spriteRenderer.gameObject.GetComponent<Animator>().SetBool("Attack", true);
            GameObject tempObj;
            if (GameController.instance.objectPools[(int)System.Enum.Parse(typeof(Enum.Object), this.status.objectPath)].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out tempObj))
            {
                ObjectMove om = tempObj.GetComponent<ObjectMove>();
                // The projectile is given the attack delay scaled by gameSpeed, the same scaling
                // the coroutines use for their waits.
                om.Move(me, status.attackDelay * GameController.instance.gameSpeed);
            }
        }
        else
        {
            Dead();
        }
    }

    /// <summary>
    /// The unit first charges, then fights. Tick one starts Gather (gatherDuring true,
    /// gatherComplete false), and ticks during the wait do nothing. After attackDelay*gameSpeed
    /// seconds gatherComplete is true and NormalPattern runs. Entering Fight clears gatherDuring,
    /// so the next tick starts a new Gather, which sets gatherComplete false again.
    /// </summary>
    public void WisePattern()
    {
        if (state != Enum.UnitCase.Dead)
        {
            if (!gatherDuring) StartCoroutine(Gather());

            if (gatherComplete)  NormalPattern();
        }
        else
        {
            Dead();
        }
    }

    /// <summary>
    /// The skull cycle runs alongside ordinary fighting. The flag only stops a second MakeSkull
    /// from starting, and NormalPattern runs on every living tick.
    /// </summary>
    public void WitchPattern()
    {
        if (state != Enum.UnitCase.Dead)
        {
            if(!duringSkull)
                StartCoroutine(MakeSkull());            
            NormalPattern();
        }
        else
        {
            Dead();
        }
    }

    /// <summary>
    /// Started by Attacked on each hit to a Shield job. Speed drops to 0.8 for 0.2 seconds, then is
    /// set to 1.2 whatever it was before the hit.
    /// </summary>
    public IEnumerator ShieldPattern()
    {
        status.movingSpeed = 0.8f;
        yield return new WaitForSeconds(0.2f);
        status.movingSpeed = 1.2f;
    }


    /// <summary>
    /// Teardown runs once, guarded by dead: collider off, fade to black, death sound, shadow swap,
    /// effects returned to pools, layers changed, and the unit removed from its side's list. Any
    /// later call only repeats Fade.
    /// </summary>
    void Dead()
    {
        if(!dead)
        {
            dead = true;
            // With the collider disabled, no further physics contacts reach the dead unit.
            me.GetComponent<BoxCollider2D>().enabled = false;
            spriteRenderer.DOColor(new Color(0f, 0f, 0f), 1f);

            SoundController.instance.Die();

            if (currentShadow != null) currentShadow.GetComponent<SpriteRenderer>().sprite = BatchController.instance.shadowSprite[0];

            // The list is rebuilt from the current slot fields, so it holds exactly the effects
            // attached at the moment of death.
            SetObjectList();

            for (int i = 0; i < stateGameObjectList.Count; i++)
            {
                if (stateGameObjectList[i] != null)
                {
                    stateGameObjectList[i].SetActive(false);
                    // Index 0 (dust) is only switched off and is not moved under any pool.
                    if (i == 0)
                    {
                    }

                    else if (i == 1)
                    {
                        // The large jobs take heal objects from pool 1 and the rest from pool 0,
                        // the same split HealEffect uses. Each object therefore goes back to the
                        // pool it came from.
                        if (status.job == "Giant" || status.job == "Golem" || status.job == "Horse" || status.job == "Catapult" || status.job == "BBBoy")
                        {
                            stateGameObjectList[i].transform.parent = GameController.instance.effectPools[1].transform;
                        }
                        else
                        {
                            stateGameObjectList[i].transform.parent = GameController.instance.effectPools[0].transform;
                        }
                    }
                    else if (i == 2)
                    {
                        if (status.job == "Giant" || status.job == "Golem" || status.job == "Horse" || status.job == "Catapult" || status.job == "BBBoy")
                        {
                            stateGameObjectList[i].transform.parent = GameController.instance.effectPools[3].transform;
                        }
                        else
                        {
                            stateGameObjectList[i].transform.parent = GameController.instance.effectPools[2].transform;
                        }
                    }
                    else if (i == 3)
                    {
                        // Indexes 3, 4 and 5 go back to pools 4, 5 and 6, matching MeteoEffect,
                        // AngryEffect and Gather. Indexes 6 to 8 are only switched off.
                        stateGameObjectList[i].transform.parent = GameController.instance.effectPools[4].transform;
                    }
                    else if (i == 4)
                    {
                        stateGameObjectList[i].transform.parent = GameController.instance.effectPools[5].transform;
                    }
                    else if (i == 5)
                    {
                        stateGameObjectList[i].transform.parent = GameController.instance.effectPools[6].transform;
                    }
                    stateGameObjectList[i] = null;
                }
            }

            // The layer is set on both the root and the sprite object because a Unity layer
            // belongs to each GameObject and is not inherited by children.
            spriteRenderer.sortingOrder = -1;
            me.layer = LayerMask.NameToLayer("Dead");
            spriteRenderer.sortingLayerName = "obstacle";
            spriteRenderer.gameObject.layer = LayerMask.NameToLayer("Dead");

            if (myTag == "Alliance")
            {
                StopCoroutine(a.Attack());
                // When the last ally leaves the list, the game fails unless it is already won. If
                // enemies ran out first and the state is Win, this branch does nothing.
                UnitController.instance.allianceUnitList.Remove(me);

                if (UnitController.instance.allianceUnitList.Count == 0 && GameController.instance.gameState != Enum.Game.Win)
                {
                    GameController.instance.gameState = Enum.Game.Fail;
                    GameController.instance.Fail();
                }
            }
            else
            {
                StopCoroutine(e.Attack());
                UnitController.instance.enemyUnitList.Remove(me);
                // Counted once per enemy, because this sits inside the dead guard.
                my.DataController.instance.DefeatEnemy++;
                if (UnitController.instance.enemyUnitList.Count == 0 && GameController.instance.gameState != Enum.Game.Fail)
                {
                    GameController.instance.gameState = Enum.Game.Win;
                    GameController.instance.Win();
                }
            }
        }

        // Outside the guard, so every Dead call after death starts the fade tweens again.
        Fade();
    }

    /// <summary>
    /// Fades every direct child of this component's parent that has a SpriteRenderer to zero alpha
    /// over 5*gameSpeed seconds. The one exception is a child named exactly ComeOn(Clone).
    /// </summary>
    void Fade()
    {
        foreach(Transform child in gameObject.transform.parent)
        {
            if(child.GetComponent<SpriteRenderer>() != null)
            {
                if (child.gameObject.name != "ComeOn(Clone)")
                {
                    child.GetComponent<SpriteRenderer>().DOFade(0f, 5f * GameController.instance.gameSpeed);
                }
            }
        }
    }

    /// <summary>
    /// Borrows a Tomb from the object pool at this unit's position into the tomb slot.
    /// SetObjectList puts that slot at index 8, so Dead and ClearObject switch it off.
    /// </summary>
    void MakeTomb()
    {
       if(GameController.instance.objectPools[(int)Enum.Object.Tomb].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out tomb))
        {

        }
    }

    void DuringFight()
    {
        
    }

    /// <summary>
    /// Returns false only when a target exists and is farther than status.arrange. Equal distance
    /// counts as in range, and a null target returns true. With arrange 2, a distance of 2.5 gives
    /// false and 2.0 gives true. It also refreshes myPosition.
    /// </summary>
    public bool CheckEnemyInArrange()
    {
        myPosition = me.transform.position;

        if (target != null && status.arrange < (Vector2.Distance(myPosition, target.transform.position))) return false;

        return true;
    }

    /// <summary>
    /// Moves at most movingSpeed / moveSpeed / gameSpeed units per call. With 1.2, 60 and 1 that is
    /// 0.02 units. A larger gameSpeed shortens steps here and lengthens the coroutine waits, so it
    /// scales time the same way in both places.
    /// </summary>
    public void Move()
    {
        state = Enum.UnitCase.Move;

        if (target != null)
        {
            me.transform.position = Vector2.MoveTowards(me.transform.position, target.transform.position, status.movingSpeed / GameController.instance.moveSpeed / GameController.instance.gameSpeed);
            // The Vector2 result becomes a Vector3 with z set to 0. This line then copies y into
            // z, so depth follows the vertical position.
            me.transform.position = new Vector3(me.transform.position.x, me.transform.position.y, me.transform.position.y);
        }
    }

    /// <summary>
    /// Waits one attack delay, then attaches two pooled skulls from pool 7 at x ±0.3. They sit
    /// above the unit for Alliance and below it for Enemy, are held for 5*gameSpeed seconds, and
    /// are returned. Nothing happens if the unit died or skulls are already attached.
    /// </summary>
    IEnumerator MakeSkull()
    {
        duringSkull = true;
        yield return new WaitForSeconds(status.attackDelay * GameController.instance.gameSpeed);

        if (state != Enum.UnitCase.Dead && skull1 == null)
        {
            if(GameController.instance.effectPools[7].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out skull1))
            {
                skull1.transform.parent = me.transform;
                if (myTag == "Alliance") skull1.transform.localPosition = new Vector2(0.3f, 0.3f);
                else skull1.transform.localPosition = new Vector2(0.3f, -0.3f);

                skull1.transform.localScale = new Vector2(1, 1);
            }        
            if(GameController.instance.effectPools[7].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out skull2))
            { 
                skull2.transform.parent = me.transform;
                if (myTag == "Alliance") skull2.transform.localPosition = new Vector2(-0.3f, 0.3f);
                else skull2.transform.localPosition = new Vector2(-0.3f, -0.3f);

                skull2.transform.localScale = new Vector2(1, 1);        
            }

            // The flag is cleared before the 5-second hold, so WitchPattern can start the next
            // MakeSkull while these skulls are still shown. That next call then skips, because
            // skull1 is not null, and clears the flag for the one after it.
            duringSkull = false;
            yield return new WaitForSeconds(5f * GameController.instance.gameSpeed);
            // Both skulls go back under pool 7 and both fields are set to null, so a later
            // MakeSkull can borrow again.
            if (skull1 != null)
            {
                skull1.SetActive(false);
                skull1.transform.parent = GameController.instance.effectPools[7].transform;
                skull1 = null;
                skull2.SetActive(false);
                skull2.transform.parent = GameController.instance.effectPools[7].transform;
                skull2 = null;
            }        
        }
        else
        {
            // Clearing the flag on this path too means the next tick can start a new wait instead
            // of leaving duringSkull stuck true.
            duringSkull = false;
        }
    }

    /// <summary>
    /// Shakes the sprite for 0.1 seconds. From() makes the colour tween run from red back to the
    /// sprite's current colour over 0.2*gameSpeed seconds, and CompleteEffect then clears the flag.
    /// </summary>
    public void AttackedEffect()
    {
        attackedEffectBool = true;
        spriteRenderer.transform.DOShakePosition(0.1f, 0.05f, 1, 90f);
        spriteRenderer.DOColor(Color.red, 0.2f * GameController.instance.gameSpeed).From().OnComplete(CompleteEffect);
    }

    public void CompleteEffect()
    {
        attackedEffectBool = false;
    }

    /// <summary>
    /// One support round. If the target is dead, the target is dropped and the unit returns to
    /// Move. Otherwise the splash buff is applied at once, followed by one attack delay. If the
    /// target is still in range, a fresh Buff coroutine starts the next round. The target's death
    /// is checked only at the start of each round.
    /// </summary>
    public IEnumerator Buff()
    {
        if (state != Enum.UnitCase.Dead)
        {
            state = Enum.UnitCase.Fight;

            if (myTag == "Alliance")
            {
                // The target must carry the same side's component as this unit. The pattern
                // methods only start Buff with a target that is not null.
                Alliance targetA = target.GetComponent<Alliance>();
                if (targetA.characterPattern.state == Enum.UnitCase.Dead)
                {
                    target = null;
                    state = Enum.UnitCase.Move;
                }
                else
                {

                    CalculateSplashBuff();

                    yield return new WaitForSeconds(status.attackDelay * GameController.instance.gameSpeed);

                    bool findEnemy = CheckEnemyInArrange();
                    if (!findEnemy)
                    {
                        state = Enum.UnitCase.Move;
                    }
                    else
                    {
                        StartCoroutine(Buff());
                    }
                }
            }
            else
            {
                Enemy targetE = target.GetComponent<Enemy>();
                if (targetE.characterPattern.state == Enum.UnitCase.Dead)
                {
                    target = null;
                    state = Enum.UnitCase.Move;
                }
                else
                {

                    CalculateSplashBuff();

                    yield return new WaitForSeconds(status.attackDelay * GameController.instance.gameSpeed);

                    bool findEnemy = CheckEnemyInArrange();
                    if (!findEnemy)
                    {
                        state = Enum.UnitCase.Move;
                    }
                    else
                    {
                        StartCoroutine(Buff());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every living unit on this unit's own side within splashArrange of it gets a
    /// 3*gameSpeed-second BuffedEffect, and that includes this unit itself at distance 0. The
    /// coroutines run on this component, not on the units being buffed.
    /// </summary>
    private void CalculateSplashBuff()
    {
        if(myTag == "Alliance")
        {
            foreach (GameObject characters in UnitController.instance.allianceUnitList)
            {
                if (status.splashArrange >= Vector2.Distance(me.transform.position, characters.transform.position))
                {
                    Alliance aly = characters.GetComponent<Alliance>();
                    if (aly.characterPattern.state != Enum.UnitCase.Dead)
                    {
                        StartCoroutine(aly.characterPattern.BuffedEffect(3f * GameController.instance.gameSpeed));
                    }
                }
            }
        }
        else
        {
            foreach (GameObject characters in UnitController.instance.enemyUnitList)
            {
                if (status.splashArrange >= Vector2.Distance(me.transform.position, characters.transform.position))
                {
                    Enemy aly = characters.GetComponent<Enemy>();
                    if (aly.characterPattern.state != Enum.UnitCase.Dead)
                    {
                        StartCoroutine(aly.characterPattern.BuffedEffect(3f * GameController.instance.gameSpeed));
                    }
                }
            }
        }
    }

    /// <summary>
    /// One healing round, like Buff. A dead target sends the unit back to Move. Otherwise an
    /// optional projectile is fired and one attack delay passes, then the next step is chosen. The
    /// Alliance branch stops once the target is full. The Enemy branch keeps going while the target
    /// stays in range.
    /// </summary>
    public IEnumerator Heal()
    {
        if (state != Enum.UnitCase.Dead)
        {
            state = Enum.UnitCase.Fight;

            if (myTag == "Alliance")
            {
                Alliance targetA = target.GetComponent<Alliance>();

                if (targetA.characterPattern.state == Enum.UnitCase.Dead)
                {
                    target = null;
                    state = Enum.UnitCase.Move;
                }
                else
                {
                    GameObject tempObj;
                    // A projectile is sent only when arrange is above 1. With arrange 1 or less,
                    // this round spawns nothing here.
                    if (status.arrange > 1 && GameController.instance.objectPools[(int)System.Enum.Parse(typeof(Enum.Object), this.status.objectPath)].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out tempObj))
                    {
                        ObjectMove om = tempObj.GetComponent<ObjectMove>();
                        om.MoveHealer(me, target, status.attackDelay * GameController.instance.gameSpeed);
                    }

                    yield return new WaitForSeconds(status.attackDelay * GameController.instance.gameSpeed);

                    // Both values are cut to integers before comparing. With hp 100, a currentHp
                    // of 99.6 becomes 99 and healing continues, while 100.0 ends it.
                    if ((int)(targetA.status.currentHp) >= (int)(targetA.status.hp))
                    {
                        target = null;
                        state = Enum.UnitCase.Move;
                    }
                    else
                    {
                        bool findAlliance = CheckEnemyInArrange();
                        if (!findAlliance)
                        {
                            targetA.SelectAlliance();
                            Move();
                        }
                        else
                        {
                            StartCoroutine(Heal());
                        }
                    }
                }
            }
            else
            {
                // Unlike the Alliance branch, this one has no full-health check, so it heals the
                // same target for as long as it stays in range.
                Enemy targetE = target.GetComponent<Enemy>();
                if (targetE.characterPattern.state == Enum.UnitCase.Dead)
                {
                    target = null;
                    state = Enum.UnitCase.Move;
                }
                else
                {
                    GameObject tempObj;
                    if (status.arrange > 1 && GameController.instance.objectPools[(int)System.Enum.Parse(typeof(Enum.Object), this.status.objectPath)].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out tempObj))
                    {
                        ObjectMove om = tempObj.GetComponent<ObjectMove>();
                        om.MoveHealer(me, target, status.attackDelay * GameController.instance.gameSpeed);
                    }

                    yield return new WaitForSeconds(status.attackDelay * GameController.instance.gameSpeed);

                    bool findEnemy = CheckEnemyInArrange();
                    if (!findEnemy)
                    {
                        targetE.SelectAlliance();
                        Move();
                    }
                    else
                    {
                        StartCoroutine(Heal());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless the game is in Fight and this unit is alive. The value is subtracted, so
    /// HP only rises when a negative damage is passed, and the heal flag only picks the effect. A
    /// hit that drops HP to 0 or below sets Dead, and the teardown runs on the unit's next pattern
    /// tick.
    /// </summary>
    public void Attacked(float damage, bool heal = false, bool meteo = false)
    {
        if (GameController.instance.gameState == Enum.Game.Fight && state != Enum.UnitCase.Dead)
        {
            status.currentHp -= damage;

            if (status.job == "Shield") StartCoroutine(ShieldPattern());

            // Heals and zero-damage calls never flash red, and a flash already running is not
            // restarted.
            if (!attackedEffectBool && !heal && damage != 0) AttackedEffect();

            if (meteo) StartCoroutine(MeteoEffect());

            if (heal) StartCoroutine(HealEffect());

            // HP is capped at the maximum after the change, so over-healing is cut off at
            // status.hp.
            if (status.currentHp > status.hp) status.currentHp = status.hp;

            // The bar's x scale is 0.15 times the HP share. With hp 200 and currentHp 50, t is
            // 0.25 and the bar tweens to 0.0375 by 0.15.
            float t = (status.currentHp / status.hp);

            // Negative HP would give a negative scale and flip the bar, so t stops at 0.
            if (t <= 0) t = 0;

            hp.transform.DOScale(new Vector2(0.15f * t, 0.15f), 0.3f);

            if ((status.currentHp) <= 0)
            {
                state = Enum.UnitCase.Dead;
            }
        }
    }

    /// <summary>
    /// Shows pool 4's effect at the unit's centre for 1*gameSpeed seconds, then returns it. A call
    /// while one is already shown does nothing.
    /// </summary>
    public IEnumerator MeteoEffect()
    {
        if(meteo == null)
        {
            if(GameController.instance.effectPools[4].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out meteo))
            {
                meteo.transform.parent = me.transform;
                meteo.transform.localPosition = new Vector2(0, 0);
                meteo.transform.localScale = new Vector2(1, 1);
            }

            yield return new WaitForSeconds(1f * GameController.instance.gameSpeed);
            if (meteo !=null)
            {
                meteo.SetActive(false);
                meteo.transform.parent = GameController.instance.effectPools[4].transform;
                meteo = null;
            }
        }
    }

    /// <summary>
    /// The large jobs use pool 1 and the rest use pool 0. BBBoy gets its own offset. The same job
    /// test chooses the return pool, so the object goes back where it came from.
    /// </summary>
    public IEnumerator HealEffect()
    {
        if(heal == null)
        {      
            if (status.job == "Giant" || status.job == "Golem" || status.job == "Horse" || status.job == "Catapult" || status.job == "BBBoy")
            {
                if(GameController.instance.effectPools[1].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out heal))
                {
                    heal.transform.parent = me.transform;
                    
                    if(status.job == "BBBoy")
                    {
                        heal.transform.localPosition = new Vector2(0.0225f, -0.231f);
                        heal.transform.localScale = new Vector2(1, 1);
                    }
                    else
                    {
                        heal.transform.localPosition = new Vector2(0, 0);
                        heal.transform.localScale = new Vector2(1, 1);
                    }
                }

            }
            else
            {
                if (GameController.instance.effectPools[0].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out heal))
                {
                    heal.transform.parent = me.transform;
                    heal.transform.localPosition = new Vector2(0.0185f, 0.019f);
                    heal.transform.localScale = new Vector2(1, 1);
                }  
            }

            yield return new WaitForSeconds(1f * GameController.instance.gameSpeed);
            if (heal != null)
            {
                heal.SetActive(false);
                if (status.job == "Giant" || status.job == "Golem" || status.job == "Horse" || status.job == "Catapult" || status.job == "BBBoy")
                {
                    heal.transform.parent = GameController.instance.effectPools[1].transform;
                }
                else
                {
                    heal.transform.parent = GameController.instance.effectPools[0].transform;
                }
                heal = null;
            }
        }
    }

    /// <summary>
    /// Shows pool 5's effect at a fixed offset above the unit for 1*gameSpeed seconds. It is
    /// skipped when one is already attached.
    /// </summary>
    public IEnumerator AngryEffect()
    {
        if(angry == null)
        {
            if(GameController.instance.effectPools[5].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out angry))
            {
                angry.transform.parent = me.transform;
                angry.transform.localPosition = new Vector2(0.037f, 0.165f);
                angry.transform.localScale = new Vector2(1, 1);
            }

            yield return new WaitForSeconds(1f * GameController.instance.gameSpeed);
            if (angry != null)
            {
                angry.SetActive(false);
                angry.transform.parent = GameController.instance.effectPools[5].transform;
                angry = null;
            }
        }
    }

    /// <summary>
    /// Shows pool 8's effect above the unit for 1*gameSpeed seconds. The x scale is negative for
    /// the Enemy side, which mirrors it.
    /// </summary>
    public IEnumerator ComeOnEffect()
    {
        if (comeon == null)
        {
            if(GameController.instance.effectPools[8].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out comeon))
            {
                comeon.transform.parent = me.transform;
                comeon.transform.localPosition = new Vector2(0.06f, 0.53f);
                if (myTag == "Alliance") comeon.transform.localScale = new Vector2(0.3f, 0.3f);
                else comeon.transform.localScale = new Vector2(-0.3f, 0.3f);
            }

            yield return new WaitForSeconds(1f * GameController.instance.gameSpeed);
            if (comeon != null)
            {
                comeon.SetActive(false);
                comeon.transform.parent = GameController.instance.effectPools[8].transform;
                comeon = null;
            }
        }
    }

    /// <summary>
    /// Runs only when no gather object is attached. It shows pool 6's effect for one attack delay,
    /// then sets gatherComplete. gatherDuring stays true until NormalPattern clears it on entering
    /// Fight.
    /// </summary>
    IEnumerator Gather()
    {
        if (gather == null)
        {
            gatherComplete = false;
            gatherDuring = true;
            if (GameController.instance.effectPools[6].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out gather))
            {
                gather.transform.parent = me.transform;
                gather.transform.localPosition = new Vector2(0, 0);
                gather.transform.localScale = new Vector2(1, 1);
            }

            yield return new WaitForSeconds(status.attackDelay * GameController.instance.gameSpeed);
            if (gather != null)
            {
                gather.SetActive(false);
                gather.transform.parent = GameController.instance.effectPools[6].transform;
                gather = null;
            }

            gatherComplete = true;
        }
    }

    /// <summary>
    /// Sets attack to 1.5 times originalPow, so 8 becomes 12. If a buff object is already attached,
    /// the wait is skipped and attack goes back to originalPow at once. Only the call that borrowed
    /// the object keeps the raised value for t seconds.
    /// </summary>
    public IEnumerator BuffedEffect(float t)
    {
        status.attack = originalPow + originalPow * 0.5f;

        if (buff == null)
        {
            if (status.job == "Giant" || status.job == "Golem" || status.job == "Horse" || status.job == "Catapult" || status.job == "BBBoy")
            {
                if (GameController.instance.effectPools[3].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out buff))
                {
                    buff.transform.parent = me.transform;
                    if (status.job == "BBBoy")
                    {
                        buff.transform.localPosition = new Vector2(0.012f, -0.183f);
                    }
                    else
                    {
                        buff.transform.localPosition = new Vector2(0.006f, 0.057f);
                    }
                    buff.transform.localScale = new Vector2(1, 1);
                }
            }
            else
            {
                if (GameController.instance.effectPools[2].TryGetNextObject(this.transform.position, Quaternion.Euler(0, 0, 0), out buff))
                {
                    buff.transform.parent = me.transform;
                    buff.transform.localPosition = new Vector2(0, 0.062f);
                    buff.transform.localScale = new Vector2(1, 1);
                }
            }
            yield return new WaitForSeconds(t);

            if (buff != null)
            {
                buff.SetActive(false);
                if (status.job == "Giant" || status.job == "Golem" || status.job == "Horse" || status.job == "Catapult" || status.job == "BBBoy")
                {
                    buff.transform.parent = GameController.instance.effectPools[3].transform;
                }
                else
                {
                    buff.transform.parent = GameController.instance.effectPools[2].transform;
                }
                buff = null;
            }
        }
        status.attack = originalPow;
    }

    /// <summary>
    /// Returns attached effects to their pools the way Dead does, but with no death handling. It
    /// then sets every slot field to null so the effect coroutines can borrow again.
    /// </summary>
    public void ClearObject()
    {
        SetObjectList();

        for (int i = 0; i < stateGameObjectList.Count; i++)
        {
            if (stateGameObjectList[i] != null)
            {
                // Index 0 and indexes 6 to 8 are only switched off below. Indexes 1 to 5 go back
                // under the pool their effect came from.
                if (i == 0)
                {

                }

                else if (i == 1)
                {
                    if (status.job == "Giant" || status.job == "Golem" || status.job == "Horse" || status.job == "Catapult" || status.job == "BBBoy")
                    {
                        stateGameObjectList[i].transform.parent = GameController.instance.effectPools[1].transform;
                    }
                    else
                    {
                        stateGameObjectList[i].transform.parent = GameController.instance.effectPools[0].transform;
                    }
                }
                else if (i == 2)
                {
                    if (status.job == "Giant" || status.job == "Golem" || status.job == "Horse" || status.job == "Catapult" || status.job == "BBBoy")
                    {
                        stateGameObjectList[i].transform.parent = GameController.instance.effectPools[3].transform;
                    }
                    else
                    {
                        stateGameObjectList[i].transform.parent = GameController.instance.effectPools[2].transform;
                    }
                }
                else if (i == 3)
                {
                    stateGameObjectList[i].transform.parent = GameController.instance.effectPools[4].transform;
                }
                else if (i == 4)
                {
                    stateGameObjectList[i].transform.parent = GameController.instance.effectPools[5].transform;
                }
                else if (i == 5)
                {
                    stateGameObjectList[i].transform.parent = GameController.instance.effectPools[6].transform;
                }
                stateGameObjectList[i].SetActive(false);
            }
        }
        dust = null;
        gather = null;
        buff = null;
        meteo = null;
        heal = null;
        angry = null;
        skull1 = null;
        skull2 = null;
        tomb = null;
    }

    /// <summary>
    /// Returns attack times PlusDamage when myJob counters enemyJob in the table below, and attack
    /// unchanged otherwise. With attack 10 and PlusDamage 1.5, a Warrior hitting an Archer deals 15
    /// and hitting a Wizard deals 10.
    /// </summary>
    public float Counter(string myJob, string enemyJob, float attack)
    {
        float plusDamage = my.DataController.instance.PlusDamage;
        switch (myJob)
        {
            case "Warrior":
                if (enemyJob == "Archer")
                {
                    return attack*plusDamage;
                }
                else if (enemyJob == "Healer")
                {
                    return attack * plusDamage;
                }
                break;

            case "Archer":
                if (enemyJob == "Giant")
                {
                    return attack * plusDamage;
                }
                else if (enemyJob == "Bard")
                {
                    return attack * plusDamage;
                }
                break;

            case "Wizard":
                if (enemyJob == "Horse")
                {
                    return attack * plusDamage;
                }
                else if (enemyJob == "Warrior")
                {
                    return attack * plusDamage;
                }
                break;

            case "Giant":
                if (enemyJob == "Wizard")
                {
                    return attack * plusDamage;
                }
                else if (enemyJob == "Catapult")
                {
                    return attack * plusDamage;
                }
                break;

            // Healer, Shield, Bard and Witch have no counters, so they always deal plain attack.
            case "Healer":

                break;

            case "Horse":
                if (enemyJob == "Shield")
                {
                    return attack * plusDamage;
                }
                else if (enemyJob == "Bard")
                {
                    return attack * plusDamage;
                }
                break;

            case "Shield":

                break;

            case "Catapult":
                if (enemyJob == "Spearman")
                {
                    return attack * plusDamage;
                }
                else if (enemyJob == "Witch")
                {
                    return attack * plusDamage;
                }
                break;

            case "Spearman":
                if (enemyJob == "Musketeer")
                {
                    return attack * plusDamage;
                }
                else if (enemyJob == "Golem")
                {
                    return attack * plusDamage;
                }
                break;

            case "Bard":

                break;

            case "Witch":

                break;

            case "Wise":
                if (enemyJob == "Catapult")
                {
                    return attack * plusDamage;
                }
                else if (enemyJob == "Golem")
                {
                    return attack * plusDamage;
                }
                break;

            case "Ninja":
                if (enemyJob == "Wise")
                {
                    return attack * plusDamage;
                }
                else if (enemyJob == "BBBoy")
                {
                    return attack * plusDamage;
                }
                break;

            case "Musketeer":
                if (enemyJob == "Spearman")
                {
                    return attack * plusDamage;
                }
                else if (enemyJob == "Wise")
                {
                    return attack * plusDamage;
                }
                break;

            case "Golem":
                if (enemyJob == "Shield")
                {
                    return attack * plusDamage;
                }
                else if (enemyJob == "Ninja")
                {
                    return attack * plusDamage;
                }
                break;

            // BBBoy also counters BBBoy, so two BBBoy units both get the bonus against each other.
            case "BBBoy":
                if (enemyJob == "Musketeer")
                {
                    return attack * plusDamage;
                }
                else if (enemyJob == "BBBoy")
                {
                    return attack * plusDamage;
                }
                break;

            case "Skull":
                if (enemyJob == "Shield")
                {
                    return attack * plusDamage;
                }
                else if (enemyJob == "Ninja")
                {
                    return attack * plusDamage;
                }
                break;

            // Jobs missing from the table fall through to the unmodified attack below.
            default:
                break;
        }

        return attack;
    }
}
