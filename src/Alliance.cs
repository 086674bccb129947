/*
 * Runs one player-side unit. Start sets up its health bar and a snapshot of enemies, and
 * CharacterLogic then loops while the game is in Fight, calling a CharacterPattern method chosen
 * by the job string. SelectEnemy and SelectAlliance sort the shared UnitController lists around
 * this unit and pick a target. Attack hits the pattern's target directly or through a pooled
 * projectile, and restarts itself while an enemy remains in range. targetList is shared state:
 * each Select call rebuilds it and the splash methods read it. In the Wait state the physics
 * callbacks place the unit on shadow tiles, resolve two units on one tile, and flag selling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using my;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Enum;
public class Alliance : MonoBehaviour
{
    public Unit status;
    /// <summary>
    /// Position captured before each sort; SortDistanceList measures from it, so it must be
    /// refreshed before Sort is called.
    /// </summary>
    Vector2 myPosition;
    public GameObject hp;
    public string myTag = "Alliance";
    /// <summary>
    /// Set while overlapping a sell or delete trigger during Wait; leaving any trigger during Wait
    /// clears it.
    /// </summary>
    public bool sell;
    public bool dragging;
    /// <summary>
    /// Shadow tile this unit is being dropped onto; Batch makes it the current shadow, and
    /// collisions compare it with other units' current shadows.
    /// </summary>
    public GameObject targetShadow;

    public int madeStage;
    /// <summary>
    /// True for a newly made unit: it starts at full health with a green bar and uses shadow sprite
    /// 1, while other units get a red bar and sprite 2.
    /// </summary>
    public bool makeNew;
    /// <summary>
    /// Target candidates, nearest first after a Select call; splash damage reuses whatever the last
    /// Select call or Start put here.
    /// </summary>
    public GameObject[] targetList;

    public SpriteRenderer spriteRenderer;
    bool skull;
    public CharacterPattern characterPattern;
    public Sprite[] sprites;
    [System.NonSerialized]
    public bool obstacleX, obstacleY;
    void Start()
    {
        if(makeNew)
        {
            // A new unit starts at full health and records the current stage; other units keep the
            // currentHp they were given.
            status.currentHp = status.hp;
            madeStage = DataController.instance.CurrentStageNumber;
            targetShadow = null;
            hp.GetComponent<SpriteRenderer>().sprite = GameController.instance.greenHp;
        }
        else
        {
            hp.GetComponent<SpriteRenderer>().sprite = GameController.instance.redHp;
        }

        // Bar width follows the health ratio: at 0.5 the bar tweens to x scale 0.075 over 0.3
        // seconds, with y fixed at 0.15.
        float NowHp = status.currentHp / status.hp;
        hp.transform.DOScale(new Vector2(0.15f * NowHp, 0.15f), 0.3f);

        // Copies the enemy list so targetList is filled before any Select call.
        targetList = new GameObject[UnitController.instance.enemyUnitList.Count];
        for (int i = 0; i < UnitController.instance.enemyUnitList.Count; i++)
        {
            targetList[i] = UnitController.instance.enemyUnitList[i];
        }

        // Skull units keep the prefab's layer; every other job moves itself and its sprite to
        // Default.
        if(status.job != "Skull")
        {
            gameObject.layer = LayerMask.NameToLayer("Default");
            spriteRenderer.gameObject.layer = LayerMask.NameToLayer("Default");
        }
        characterPattern.Setting(gameObject, hp, spriteRenderer, status, myTag);
    }
    /// <summary>
    /// Coroutine that acts once per loop while the game is in Fight, after a 0.5 second start
    /// delay, and ends as soon as the state changes.
    /// </summary>
    public IEnumerator CharacterLogic()
    {
        yield return new WaitForSeconds(0.5f);
        while(true)
        {
            if(GameController.instance.gameState == Enum.Game.Fight)
            {
                // Only BBBoy waits attackDelay scaled by gameSpeed after its pattern; the other
                // jobs leave timing to the pattern methods and loop again after the short wait at
                // the bottom.
                switch(status.job)
                {
                    case "BBBoy" :
                        // BBBoy and Catapult turn their Animator on only once fighting starts.
                        spriteRenderer.GetComponent<Animator>().enabled = true;
                        characterPattern.BBPattern();
                    yield return new WaitForSeconds(status.attackDelay * GameController.instance.gameSpeed);
                    break;
                    case "Wise" :
                        characterPattern.WisePattern();
                    break;
                    case "Healer" :
                        characterPattern.HealerPattern();
                    break;
                    case "Bard" :
                        characterPattern.BardPattern();
                    break;
                    case "Witch" :
                        characterPattern.WitchPattern();
                    break;
                    case "Catapult" :
                        spriteRenderer.GetComponent<Animator>().enabled = true;
                        characterPattern.NormalPattern();
                    break;
                    default :
                        characterPattern.NormalPattern();
                    break;
                }
            }
            else
            {
                // Leaving Fight resets the pattern's gather and skull flags and stops every
                // coroutine running on the pattern before the loop exits.
                if(characterPattern != null)
                {
                    characterPattern.gatherComplete = false;
                    characterPattern.gatherDuring = false;
                    characterPattern.duringSkull = false;
                    characterPattern.StopAllCoroutines();
                }
                break;
            }
            // A wait this short resumes on the next frame, so the loop runs about once per frame.
            yield return new WaitForSeconds(0.0001f);
        }
    }

    /// <summary>
    /// Sorts the shared alliance list nearest first, in place, and picks a friend for Healer or
    /// Bard jobs; every other job, and a Healer or Bard with no suitable friend, gets null.
    /// </summary>
    public GameObject SelectAlliance() //아군 호출
    {
        myPosition = transform.position;
        UnitController.instance.allianceUnitList.Sort(SortDistanceList);
        targetList = new GameObject[UnitController.instance.allianceUnitList.Count];
        for (int i = 0; i < UnitController.instance.allianceUnitList.Count; i++)
        {
            targetList[i] = UnitController.instance.allianceUnitList[i];
        }
        
        //적 전멸 예외처리
        if (UnitController.instance.enemyUnitList.Count == 0)
        {
            // Sets the state to Win; callers get null and must handle it.
            GameController.instance.gameState = Enum.Game.Win;
            return null;
        }

        for (int i = 0; i < targetList.Length; i++)
        {
            if (gameObject != targetList[i])
            {
            	Alliance target = targetList[i].GetComponent<Alliance>();
                // A Healer keeps its current target until that unit is back at full health; the
                // target is then cleared and the loop moves on without checking the entry it was
                // on. With no current target it returns the nearest damaged non-Healer. If
                // everyone else is full, the last entry triggers a fallback to the nearest
                // non-Healer: sorted [self, A full, B full] returns A.
                if(status.job == "Healer")
                {
                    if(characterPattern.target != null)
                    {
                        if(characterPattern.target.GetComponent<Alliance>().status.currentHp != characterPattern.target.GetComponent<Alliance>().status.hp)
                        {
                            return characterPattern.target;
                        }
                        else
                        {
                            characterPattern.target = null;
                        }
                    }
                    else if(target.status.currentHp == target.status.hp)
                    {
                        if(i == targetList.Length - 1)
                        {
                            for(int j=0; j < targetList.Length; j++)
                            {
                                if(targetList[j].GetComponent<Alliance>().status.job == "Healer")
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
                    else if(targetList[i].GetComponent<Alliance>().status.job == "Healer")
                    {
                        continue;
                    }
                    else
                    {
                        return targetList[i];
                    }
                }
                else if(status.job == "Bard")
                {
                    if(targetList[i].GetComponent<Alliance>().status.job == "Healer")
                    {
                        continue;
                    }
                    else
                    {
                        return targetList[i];
                    }
                }
            }
        }
        return null;

    }
    /// <summary>
    /// Sorts the shared enemy list in place, by distance or, for Ninja, topmost first, and returns
    /// the first entry for most jobs.
    /// </summary>
    public GameObject SelectEnemy() //상대방 호출
    {
        myPosition = transform.position;
        if (status.job == "Ninja")
        {
            UnitController.instance.enemyUnitList.Sort(SortDistanceListNinja);
        }
        else
        {
            UnitController.instance.enemyUnitList.Sort(SortDistanceList);
        }
            targetList = new GameObject[UnitController.instance.enemyUnitList.Count];
        for (int i = 0; i < UnitController.instance.enemyUnitList.Count; i++)
        {
            targetList[i] = UnitController.instance.enemyUnitList[i];
        }
        
        //적 전멸 예외처리
        if (UnitController.instance.enemyUnitList.Count == 0)
        {
            GameController.instance.gameState = Enum.Game.Win;
            return null;
        }
        
        // Catapult skips enemies within 1 unit and takes the nearest one beyond; if all are that
        // close it returns null.
        if (status.job == "Catapult")
        {
            for(int i = 0; i < targetList.Length; i++)
            {
                if(Vector2.Distance(targetList[i].transform.position, myPosition) > 1f)
                {
                    return targetList[i];
                }
                else
                {
                    continue;
                }
            }
        }
        
        else if(status.job == "Golem")
        {
            // Golem taunts every enemy within 5 units except Ninja, Healer and Bard by setting
            // that enemy's pattern target to this Golem.
            for (int i = 0; i < targetList.Length; i++)
            {
                //5칸 이내 일 경우
                if (Vector2.Distance(targetList[i].transform.position, myPosition) < 5)
                {
                    if (targetList[i].GetComponent<Enemy>().status.job == "Ninja" || targetList[i].GetComponent<Enemy>().status.job == "Healer" || targetList[i].GetComponent<Enemy>().status.job == "Bard")
                    {
                        continue;
                    }
                    else
                    {
                        if (targetList[i].GetComponent<Enemy>().status.job == "Healer")
                        {
                            continue;
                        }
                        else if (targetList[i].GetComponent<Enemy>().status.job == "Bard")
                        {
                            continue;
                        }
                        else if (targetList[i].GetComponent<Enemy>().status.job == "Ninja")
                        {
                            continue;
                        }

                        targetList[i].GetComponent<Enemy>().characterPattern.target = gameObject;
                        if (targetList[i].GetComponent<Enemy>().status.job != "Golem")
                        {
                            // Only non-Golem enemies get the effects; both coroutines run on this
                            // unit, so they stop if its GameObject is destroyed or deactivated.
                            StartCoroutine(targetList[i].GetComponent<Enemy>().characterPattern.AngryEffect());
                            StartCoroutine(characterPattern.ComeOnEffect());
                        }
                    }
                }
            }
            // The nearest enemy is returned even if it was passed over for taunting.
            return targetList[0];
        }
        else
        {
            return targetList[0];
        }
        return null;
    }

    /// <summary>
    /// One attack cycle on characterPattern.target: a 0.5 second wind-up, the hit, then the rest of
    /// attackDelay, all scaled by gameSpeed. With attackDelay 1.2 and gameSpeed 1 that is 0.5 plus
    /// 0.7 seconds. Afterwards it restarts itself if CheckEnemyInArrange still finds an enemy, or
    /// otherwise sets the state to Move.
    /// </summary>
    public IEnumerator Attack()
    {
        // Captured once, so a target change during the wind-up is not picked up in this cycle.
        GameObject target = characterPattern.target;

        if (target != null)
        {
            if (characterPattern.state == Enum.UnitCase.Dead)
            {
                yield break;
            }
            yield return new WaitForSeconds(0.5f * GameController.instance.gameSpeed);
            //혹시나 있을 예외처리
            if (target != null)
            {
                Enemy enemyStatus = target.GetComponent<Enemy>();
                // A target that died during the wind-up is dropped, and this unit returns to Move
                // unless it is itself dead.
                if(enemyStatus.characterPattern.state == Enum.UnitCase.Dead)
                {
                    characterPattern.target = null;
                    //Move상태로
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
                    // Ranged units with positive attack fire projectiles instead of hitting
                    // directly; a Meteo unit launches a staggered volley at every listed enemy in
                    // range.
                    if (status.arrange > 1.5f && status.attack > 0)
                    {
                        //유성우기술
                        if(status.objectPath == "Meteo")
                        {
                            StartCoroutine(CalculateSplashEnemy(enemyStatus));
                        }
                        else if (GameController.instance.objectPools[(int)System.Enum.Parse(typeof(Enum.Object),status.objectPath)].TryGetNextObject(transform.position, Quaternion.Euler(0f, 0f, 0f), out GameObject outObject))
                        {
                            // Reached only when the pool, indexed by the Enum.Object member named
                            // by objectPath, had a free object; an empty pool fires nothing this
                            // cycle, but the delay below still runs.
                            ObjectMove om = outObject.GetComponent<ObjectMove>();
                            om.Move(gameObject, target, status.attackDelay * GameController.instance.gameSpeed);
                        }
                    }
                    else
                    {
                    	// Other units deal Counter-adjusted damage at once, plus half damage to
                    	// neighbours when splashArrange exceeds 0.1.
                    	enemyStatus.characterPattern.Attacked(CalculateDamage(enemyStatus), false, false);
                    	if(status.splashArrange > 0.1f)
                    	{
                    		CalculateSplashDamage(target, enemyStatus);
                    	}
                    }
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
                        // Each cycle starts a fresh coroutine instead of looping, so the chain
                        // lasts as long as enemies stay in range.
                        StartCoroutine(Attack());
                    }
                }
            }
            else
            {
                if (characterPattern.state != Enum.UnitCase.Dead)
                {
                    characterPattern.state = Enum.UnitCase.Move;
                }
            }
        }
        else
        {
            // With no target during a fight it waits a frame and restarts, polling until a target
            // is set.
            if(GameController.instance.gameState == Enum.Game.Fight)
            {
                yield return null;
                StartCoroutine(Attack());
            }
        }
    }

    /// <summary>
    /// Comparer for List.Sort: nearest to myPosition first.
    /// </summary>
    int SortDistanceList(GameObject v1, GameObject v2) //아군과 적 호출용
    {
        float v1Distance = Vector2.Distance(myPosition, v1.transform.position);
        float v2Distance = Vector2.Distance(myPosition, v2.transform.position);
        return v1Distance.CompareTo(v2Distance);
    }
    /// <summary>
    /// Orders by y descending, so the highest enemy on screen comes first regardless of distance.
    /// </summary>
    int SortDistanceListNinja(GameObject v1, GameObject v2) //닌자 및 아처
    {
        return v2.transform.position.y.CompareTo(v1.transform.position.y);
    }
    //스플래시
	void CalculateSplashDamage(GameObject target, Enemy enemyStatus)
	{
		// Hits every Enemy in targetList, other than the main target, that lies within
		// splashArrange of the main target, for half damage: a Counter result of 40 gives 20 to
		// each neighbour. Entries without an Enemy component are skipped.
		for(int i = 0; i < targetList.Length; i++)
		{
			if(targetList[i] != null && targetList[i] != target && status.splashArrange >= Vector2.Distance(enemyStatus.transform.position, targetList[i].transform.position))
			{
				Enemy e_s = targetList[i].GetComponent<Enemy>();
				if(e_s != null)
				{
					e_s.characterPattern.Attacked(CalculateDamage(e_s)/2, false, false);
				}
			}
		}
	}
	/// <summary>
	/// Launches one meteor per listed enemy within arrange of this unit and waits 0.3 seconds times
	/// gameSpeed after each launch; enemies skipped for range or an empty pool cost no wait.
	/// </summary>
	IEnumerator CalculateSplashEnemy(Enemy enemyStatus)
	{
		for(int i = 0; i < targetList.Length; i++)
		{
			if(targetList[i] != null && status.arrange >= Vector2.Distance(transform.position, targetList[i].transform.position) && GameController.instance.objectPools[(int)System.Enum.Parse(typeof(Enum.Object),status.objectPath)].TryGetNextObject(transform.position, Quaternion.Euler(0f, 0f, 0f), out GameObject outObject))	           	
			{
				ObjectMove om = outObject.GetComponent<ObjectMove>();
				om.Meteo(gameObject, targetList[i]);
				yield return new WaitForSeconds(0.3f * GameController.instance.gameSpeed);
			}
		}
	}

    /// <summary>
    /// Counter adjusts base attack for the attacker's and defender's jobs.
    /// </summary>
    float CalculateDamage(Enemy e)
    {
        return characterPattern.Counter(status.job, e.status.job, status.attack);
    }

    /// <summary>
    /// Guards OnCollisionStay2D while it runs; every path that sets it sets it back to false before
    /// the handler returns.
    /// </summary>
    bool already = false;
    /// <summary>
    /// During Wait, resolves contact with another Alliance unit on the shadow grid. If the other
    /// unit has no shadow and is aimed at this one's shadow, one of the two is destroyed and its
    /// price is added to EnemyCoin. That is this unit if it is new; otherwise it is the other unit,
    /// and this one snaps onto the tile. If this unit is not being dragged and the other is aimed
    /// at its tile, it tweens to the other's current shadow; otherwise it snaps back 0.2 above its
    /// own.
    /// </summary>
    void OnCollisionStay2D(Collision2D c)
    {
        // Only in the Wait state, and never against walls.
        if(!c.gameObject.CompareTag("wall") && GameController.instance.gameState == Enum.Game.Wait && already == false)
        {
            already = true;
            if(characterPattern.currentShadow != null)
            {
                Alliance pStatus = null;
                if(c.gameObject.GetComponent<Alliance>() != null)
                {
                    pStatus = c.gameObject.GetComponent<Alliance>();
                }
                if(pStatus != null && pStatus.characterPattern.currentShadow == null && pStatus.targetShadow == characterPattern.currentShadow)
                {
                    if(makeNew)
                    {
                        // Destroy takes effect at the end of the frame, so the lines after it
                        // still run.
                        UnitController.instance.allianceUnitList.Remove(gameObject);

                        DataController.instance.EnemyCoin += status.price;
                        Destroy(gameObject);
                        already = false;
                        // Clears the global moving and touch-blocking flags.
                        GameController.instance.currentMoving = false;
                        BatchController.instance.preventTouch = false;
                    }
                    else
                    {
                        UnitController.instance.allianceUnitList.Remove(c.gameObject);

                        DataController.instance.EnemyCoin += pStatus.status.price;
                        gameObject.transform.position = new Vector3(characterPattern.currentShadow.transform.position.x, characterPattern.currentShadow.transform.position.y + 0.2f);
                        Destroy(c.gameObject);
                        already = false;
                        GameController.instance.currentMoving = false;
                        BatchController.instance.preventTouch = false;
                    }
                }
                else if(!dragging && c.gameObject.GetComponent<Alliance>() != null)
                {
                    if(characterPattern.currentShadow == c.gameObject.GetComponent<Alliance>().targetShadow)
                    {
                        characterPattern.currentShadow = c.gameObject.GetComponent<Alliance>().characterPattern.currentShadow;
                        // The collider stays off during the 0.3 second move so contacts cannot
                        // retrigger this handler; CompleteMove turns it back on.
                        gameObject.GetComponent<BoxCollider2D>().enabled = false;
                        Vector2 dest = new Vector3(characterPattern.currentShadow.transform.position.x, characterPattern.currentShadow.transform.position.y + 0.2f);
                        gameObject.transform.DOMove(dest, 0.3f).OnComplete(() => CompleteMove());
                    }
                    else
                    {
                        gameObject.transform.position = new Vector3(characterPattern.currentShadow.transform.position.x, characterPattern.currentShadow.transform.position.y + 0.2f);
                    }
                }
            }
            already = false;
        }
    }
    /// <summary>
    /// Tween callback: re-enables the collider, marks the new tile with shadow sprite 1 or 2 by
    /// makeNew, and sets the final position 0.2 above it.
    /// </summary>
    void CompleteMove()
    {
        gameObject.GetComponent<BoxCollider2D>().enabled = true;
        if(makeNew)
        {
            characterPattern.currentShadow.GetComponent<SpriteRenderer>().sprite = BatchController.instance.shadowSprite[1];
        }
        else
        {
            characterPattern.currentShadow.GetComponent<SpriteRenderer>().sprite = BatchController.instance.shadowSprite[2];
        }
        gameObject.transform.position = new Vector3(characterPattern.currentShadow.transform.position.x, characterPattern.currentShadow.transform.position.y + 0.2f);
    }
    /// <summary>
    /// Drops the unit onto targetShadow: the old tile is reset to shadow sprite 0, the new one gets
    /// sprite 1 or 2 by makeNew, and drag state is cleared. targetShadow must be set, since the new
    /// tile's sprite is changed without a null check.
    /// </summary>
    public void Batch()
    {
        SoundController.instance.Batch();
        if(characterPattern.currentShadow != null)
        {
            characterPattern.currentShadow.GetComponent<SpriteRenderer>().sprite = BatchController.instance.shadowSprite[0];
        }

        characterPattern.currentShadow = targetShadow;
        if(makeNew)
        {
        	characterPattern.currentShadow.GetComponent<SpriteRenderer>().sprite = BatchController.instance.shadowSprite[1];
        }
        else
        {
        	characterPattern.currentShadow.GetComponent<SpriteRenderer>().sprite = BatchController.instance.shadowSprite[2];
        }

        StageController.instance.makeUnit = true;
        dragging = false;
        GameController.instance.currentMoving = false;
        BatchController.instance.gameObjectToDrag = null;
        BatchController.instance.preventTouch = false;
    }

    private void OnTriggerEnter2D(Collider2D c)
    {
        // Only during Wait; sell stays set until the unit leaves a trigger.
        if(GameController.instance.gameState == Enum.Game.Wait)
        {
            if(c.gameObject.CompareTag("sell") || c.gameObject.CompareTag("delete"))
            {
                sell = true;
            }
        }
    }
    /// <summary>
    /// Clears sell on leaving any trigger, not only sell or delete ones.
    /// </summary>
    private void OnTriggerExit2D(Collider2D c)
    {
        if(GameController.instance.gameState == Enum.Game.Wait)
        {
            sell = false;
        }
    }

    /// <summary>
    /// Replaces the unit's stats; Start reads status, so values set after Start do not reset health
    /// or the bar.
    /// </summary>
    public void SetUnit(Unit unit)
    {
        status = unit; 
    }
}
