/*
 * Steers units around an obstacle. From the second enable on, a 0.1 second polling coroutine keeps
 * the circle collider in step with the game state. On first contact, a unit's obstacleX and
 * obstacleY flags are set from the quadrant its target lies in, and an Enemy is also nudged 0.05
 * units at once. While contact lasts, a unit in Move is shifted diagonally each step according to
 * those flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pushes units that collide with it around the obstacle toward their target. The collider is
/// enabled only outside the Wait state.
/// </summary>
public class Obstacle : MonoBehaviour
{
    /// <summary>
    /// Assigned only in OnEnable after the first enable; CheckStart depends on it.
    /// </summary>
    CircleCollider2D bc;
    /// <summary>
    /// The very first enable is skipped, so polling starts only when the object is enabled again,
    /// and until then the collider keeps its initial setting.
    /// </summary>
    bool first = true;
    /// <summary>
    /// Per-step shift, recomputed from gameSpeed on every contact step.
    /// </summary>
    float moveX = 0.03f;
    float moveY = 0.03f;
    void OnEnable()
    {
        if (!first)
        {
            bc = GetComponent<CircleCollider2D>();
            bc.enabled = false;
            StartCoroutine(CheckStart());
        }
        first = false;
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Each run sets the collider, waits 0.1 seconds and starts a new copy of itself, so one copy
    /// is pending at a time until OnDisable stops the chain.
    /// </summary>
    IEnumerator CheckStart()
    {
        if(GameController.instance.gameState != Enum.Game.Wait)
        {
            bc.enabled = true;
        }
        else
        {
            bc.enabled = false;
        }
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(CheckStart());
    }

    void OnCollisionEnter2D(Collision2D c) //막히면 X Y축 방향벡터 계산
    {
        if (c.gameObject.CompareTag("alliance"))
        {
            Alliance a = c.gameObject.GetComponent<Alliance>();
            GameObject enemy = a.characterPattern.target;
            // Dead units are ignored, so their flags keep their previous values.
            if (a.characterPattern.state != Enum.UnitCase.Dead)
            {
                CalculateVector(c, enemy, a);
            }
        }
        else if (c.gameObject.CompareTag("enemy"))
        {
            Enemy e = c.gameObject.GetComponent<Enemy>();
            GameObject enemy = e.characterPattern.target;
            if (e.characterPattern.state != Enum.UnitCase.Dead)
            {
                CalculateVector(c, enemy, e);
            }
        }
    }

    void OnCollisionStay2D(Collision2D c)
    {
        // The shift is 0.03 divided by gameSpeed: 0.03 at gameSpeed 1, and 0.015 at gameSpeed 2.
        moveX = 0.03f / GameController.instance.gameSpeed;
        moveY = 0.03f / GameController.instance.gameSpeed;
        if (c.gameObject.CompareTag("alliance"))
        {
            Alliance a = c.gameObject.GetComponent<Alliance>();
            // Only units in Move are shifted, by writing the transform directly. obstacleX true
            // moves +x and obstacleY true moves +y.
            if (a.characterPattern.state == Enum.UnitCase.Move)
            {
                if(a.obstacleX && a.obstacleY)
                {
                    c.transform.position = new Vector2(c.transform.position.x + moveX, c.transform.position.y + moveY);
                }
                else if(a.obstacleX && !a.obstacleY)
                {
                    c.transform.position = new Vector2(c.transform.position.x + moveX, c.transform.position.y - moveY);
                }
                else if(!a.obstacleX && a.obstacleY)
                {
                    c.transform.position = new Vector2(c.transform.position.x - moveX, c.transform.position.y + moveY);
                }
                else if(!a.obstacleX && !a.obstacleY)
                {
                    c.transform.position = new Vector2(c.transform.position.x - moveX, c.transform.position.y - moveY);
                }
            }
        }
        else if (c.gameObject.CompareTag("enemy"))
        {
            Enemy e = c.gameObject.GetComponent<Enemy>();
            if (e.characterPattern.state == Enum.UnitCase.Move)
            {
                if(e.obstacleX && e.obstacleY)
                {
                    c.transform.position = new Vector2(c.transform.position.x + moveX, c.transform.position.y + moveY);
                }
                else if(e.obstacleX && !e.obstacleY)
                {
                    c.transform.position = new Vector2(c.transform.position.x + moveX, c.transform.position.y - moveY);
                }
                else if(!e.obstacleX && e.obstacleY)
                {
                    c.transform.position = new Vector2(c.transform.position.x - moveX, c.transform.position.y + moveY);
                }
                else if(!e.obstacleX && !e.obstacleY)
                {
                    c.transform.position = new Vector2(c.transform.position.x - moveX, c.transform.position.y - moveY);
                }
            }
        }
    }

    /// <summary>
    /// The flags follow the sign of the target's position minus the unit's: a target up and to the
    /// right sets both to true. If either difference is exactly 0, no branch matches and the old
    /// flags stay; a null target changes nothing.
    /// </summary>
    void CalculateVector(Collision2D c, GameObject enemy, Alliance a)
    {
        if(enemy != null)
        {
            Vector2 dif = enemy.transform.position - c.transform.position;
            if (dif.x > 0 && dif.y > 0)
            {
                a.obstacleX = true;
                a.obstacleY = true;
            }
            else if (dif.x > 0 && dif.y < 0)
            {
                a.obstacleX = true;
                a.obstacleY = false;
            }
            else if (dif.x < 0 && dif.y > 0)
            {
                a.obstacleX = false;
                a.obstacleY = true;
            }
            else if (dif.x < 0 && dif.y < 0)
            {
                a.obstacleX = false;
                a.obstacleY = false;
            }
        }
    }

    /// <summary>
    /// Same quadrant rule as the Alliance version, but the enemy is also moved 0.05 units in each
    /// axis toward that quadrant right away.
    /// </summary>
    void CalculateVector(Collision2D c, GameObject enemy, Enemy e)
    {
        if(enemy != null)
        {
            Vector2 dif = enemy.transform.position - c.transform.position;
            if (dif.x > 0 && dif.y > 0)
            {
                c.transform.position = new Vector2(c.transform.position.x + 0.05f, c.transform.position.y + 0.05f);
                e.obstacleX = true;
                e.obstacleY = true;
            }
            else if (dif.x > 0 && dif.y < 0)
            {
                c.transform.position = new Vector2(c.transform.position.x + 0.05f, c.transform.position.y - 0.05f);
                e.obstacleX = true;
                e.obstacleY = false;
            }
            else if (dif.x < 0 && dif.y > 0)
            {
                c.transform.position = new Vector2(c.transform.position.x - 0.05f, c.transform.position.y + 0.05f);
                e.obstacleX = false;
                e.obstacleY = true;
            }
            else if (dif.x < 0 && dif.y < 0)
            {
                c.transform.position = new Vector2(c.transform.position.x - 0.05f, c.transform.position.y - 0.05f);
                e.obstacleX = false;
                e.obstacleY = false;
            }
        }
    }
}
