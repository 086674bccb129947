/*
 * Moves one pooled projectile and applies its hit. A launch method (MoveHealer, either Move
 * overload or Meteo) stores the shooter in my and usually the target in enemy; aimed shots also
 * store damage, job and splashArrange. The trigger handler and the tween completion later read
 * those fields, so a launch has to come first. Aimed shots and meteors are tweened to the target
 * with DOTween, while balls are thrown with a random velocity. The projectile deactivates itself
 * after a hit or when its tween ends.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DG.Tweening.Core.Easing;

public class ObjectMove : MonoBehaviour
{
    /// <summary>
    /// The shooter. Whether it has an Alliance or an Enemy component decides which side's formulas
    /// and target lists are used.
    /// </summary>
    GameObject my;
    GameObject enemy;
    /// <summary>
    /// For aimed shots this is fixed at launch, so later stat changes on the shooter do not affect
    /// a shot already in flight.
    /// </summary>
    float damage;
    string job;
    float splashArrange;
    /// <summary>
    /// Set to true when a meteor lands, and cleared only in SetCamera.
    /// </summary>
    bool shake = false;

    /// <summary>
    /// A Healer shot carries the shooter's raw attack rather than a Counter result. A shooter
    /// without an Alliance component is treated as an Enemy.
    /// </summary>
    public void MoveHealer(GameObject my, GameObject enemy, float time)
    {
        this.my = my;
        this.enemy = enemy;
        if (my.GetComponent<Alliance>() != null)
        {
            damage = my.GetComponent<Alliance>().status.attack;
            job = my.GetComponent<Alliance>().status.job;
            splashArrange = my.GetComponent<Alliance>().status.splashArrange;
            this.gameObject.layer = LayerMask.NameToLayer("EnemyObject");
        }
        else
        {
            damage = my.GetComponent<Enemy>().status.attack;
            job = my.GetComponent<Enemy>().status.job;
            splashArrange = my.GetComponent<Enemy>().status.splashArrange;
            this.gameObject.layer = LayerMask.NameToLayer("AllianceObject");
        }
        this.gameObject.transform.position = my.transform.position;
        Vector3 dif = enemy.transform.position - my.transform.position;
        // Atan2 gives the direction in radians. Subtracting 90 degrees turns the sprite's up axis
        // toward the target, so a target straight to the right gives -90 degrees.
        float rotate = Mathf.Atan2(dif.y, dif.x);
        transform.rotation = Quaternion.Euler(0f, 0f, rotate * Mathf.Rad2Deg - 90f);
        // The tween ends where the target stood at launch. SetActiveFale runs on completion unless
        // a trigger hit kills the tween first.
        transform.DOMove(enemy.transform.position, time).OnComplete(SetActiveFale);
    }

    public void Move(GameObject my, GameObject enemy, float time)
    {
        this.my = my;
        this.enemy = enemy;
        // Here the side is decided by the target, not the shooter: an Alliance target means an
        // Enemy shooter, whose Counter result becomes the damage.
        if (enemy.GetComponent<Alliance>() != null)
        {
            damage = CalculateDamageAlliance(enemy.GetComponent<Alliance>());
            splashArrange = my.GetComponent<Enemy>().status.splashArrange;
            this.gameObject.layer = LayerMask.NameToLayer("EnemyObject");
        }
        else
        {
            damage = CalculateDamageEnemy(enemy.GetComponent<Enemy>()); 
            splashArrange = my.GetComponent<Alliance>().status.splashArrange;
            this.gameObject.layer = LayerMask.NameToLayer("AllianceObject");
        }
        this.gameObject.transform.position = my.transform.position;
        Vector3 dif = enemy.transform.position - my.transform.position;
        float rotate = Mathf.Atan2(dif.y, dif.x);
        transform.rotation = Quaternion.Euler(0f, 0f, rotate * Mathf.Rad2Deg - 90f);
        transform.DOMove(enemy.transform.position, time).OnComplete(SetActiveFale);
    }

    /// <summary>
    /// Ball launch at speed 10. The x direction is between -1 and 1.1; y is 1 for an Alliance
    /// shooter and -1 otherwise, so x = 0 gives a velocity of (0, 10). enemy is not set, so balls
    /// hit by tag in OnTriggerEnter2D rather than by identity.
    /// </summary>
    public void Move(GameObject my, float time)
    {
        this.my = my;
        // This layer is replaced in both branches below; only the Enemy branch ends on a different
        // layer.
        this.gameObject.layer = LayerMask.NameToLayer("AllianceObject");
        if (my.GetComponent<Alliance>() != null)
        {
            this.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-1f, 1.1f), 1) * 10f;
            this.gameObject.layer = LayerMask.NameToLayer("AllianceObject");
        }
        else
        {
            this.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-1f, 1.1f), -1) * 10f;
            this.gameObject.layer = LayerMask.NameToLayer("EnemyObject");
        }
    }

    /// <summary>
    /// A meteor starts 35 units right and 15 up from an Alliance shooter's target, or 35 left and
    /// 15 down for any other shooter, then falls onto it over one second. The +90 and -270 offsets
    /// are the same angle modulo 360.
    /// </summary>
    public void Meteo(GameObject my, GameObject enemy)
    {
        this.my = my;
        this.enemy = enemy;
        if (my.GetComponent<Alliance>() != null)
        {
            gameObject.transform.position = new Vector2(enemy.transform.position.x + 35, enemy.transform.position.y + 15);
            Vector3 dif = enemy.transform.position - gameObject.transform.position;
            float rotate = Mathf.Atan2(dif.y, dif.x);
            transform.rotation = Quaternion.Euler(0f, 0f, rotate * Mathf.Rad2Deg + 90f);
        }
        else
        {
            gameObject.transform.position = new Vector2(enemy.transform.position.x - 35, enemy.transform.position.y - 15);
            Vector3 dif = enemy.transform.position - gameObject.transform.position;
            float rotate = Mathf.Atan2(dif.y, dif.x);
            transform.rotation = Quaternion.Euler(0f, 0f, rotate * Mathf.Rad2Deg - 270f);
        }
        MoveMeteo();
    }

    void MoveMeteo()
    {
        gameObject.transform.DOMove(enemy.transform.position, 1f).OnComplete(SetActiveFale);
    }

    /// <summary>
    /// Runs when a tween ends. A meteor that lands during Fight deals full damage to its target
    /// plus splash; other projectiles only clear the Animator's Collider flag. Every projectile is
    /// deactivated at the end, even outside Fight.
    /// </summary>
    void SetActiveFale()
    {
        if (this.gameObject.name == "Meteo(Clone)")
        {
            if (GameController.instance.gameState == Enum.Game.Fight)
            {
                if (!shake)
                {
                    shake = true;
                }
                // The target may have been destroyed during the one-second fall; the meteor then
                // lands without dealing damage.
                if (enemy != null)
                {
                    if (this.my.GetComponent<Alliance>() != null)
                    {
                        if (enemy.GetComponent<Enemy>() != null)
                        {
                            Enemy e = enemy.GetComponent<Enemy>();
                            e.characterPattern.Attacked(CalculateDamageEnemy(e), false, true);
                            SplashDamageEnemy(true);
                        }
                    }
                    else if (enemy.GetComponent<Alliance>() != null)
                    {
                        Alliance a = enemy.GetComponent<Alliance>();
                        a.characterPattern.Attacked(CalculateDamageAlliance(a), false, true);
                        SplashDamageAlliance(true);
                    }

                }
            }
        }
        else
        {
            if(this.GetComponent<Animator>() != null)
            {
                this.GetComponent<Animator>().SetBool("Collider", false);
            }
        }
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the shake flag and moves the main camera back to (0, 0, -30).
    /// </summary>
    void SetCamera()
    {
        shake = false;
        Camera.main.transform.position = new Vector3(0f, 0f, -30f);
    }

    /// <summary>
    /// A ball damages any opposite-tagged unit it touches and keeps flying. Other projectiles react
    /// only to their own target, and any contact with an object named Meteo(Clone) is ignored.
    /// </summary>
    void OnTriggerEnter2D(Collider2D c)
    {
        if (this.gameObject.name == "Ball(Clone)" && this.my.gameObject.CompareTag("alliance") && c.gameObject.CompareTag("enemy"))
        {
            SoundController.instance.BBTan();
            Enemy e = c.gameObject.GetComponent<Enemy>();
            e.characterPattern.Attacked(CalculateDamageEnemy(e));
        }
        else if (this.gameObject.name == "Ball(Clone)" && this.my.gameObject.CompareTag("enemy") && c.gameObject.CompareTag("alliance"))
        {
            SoundController.instance.BBTan();
            Alliance a = c.gameObject.GetComponent<Alliance>();
            a.characterPattern.Attacked(CalculateDamageAlliance(a));
        }
        else if (c.gameObject.name != "Meteo(Clone)")
        {
            if (c.gameObject == enemy)
            {
                if (c.gameObject.CompareTag("alliance"))
                {
                    Alliance a = enemy.GetComponent<Alliance>();
                    // Healer shots call Attacked with true as the second argument and never
                    // splash.
                    if (job == "Healer")
                    {
                        a.characterPattern.Attacked(damage, true);
                        this.GetComponent<Animator>().SetBool("Collider", true);
                    }
                    else
                    {
                        a.characterPattern.Attacked(damage);
                        if (splashArrange > 0)
                        {
                            SplashDamageAlliance();
                        }
                    }
                }
                else if (c.gameObject.CompareTag("enemy"))
                {
                    Enemy e = enemy.GetComponent<Enemy>();
                    if (job == "Healer")
                    {
                        e.characterPattern.Attacked(damage, true);
                        this.GetComponent<Animator>().SetBool("Collider", true);
                    }
                    else
                    {
                        e.characterPattern.Attacked(damage);
                    }
                    if (splashArrange > 0 && job != "Healer")
                    {
                        SplashDamageEnemy();
                    }
                }
                // Killing the tween keeps SetActiveFale from firing later. Objects without an
                // Animator disappear at once; those with one stay active.
                transform.DOKill();
                if (this.gameObject.GetComponent<Animator>() == null)
                {
                    this.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Splash from an Alliance shooter across its targetList, at half the Counter damage. For
    /// meteors the struck enemy is not excluded, so if Counter gives 40 it takes 40 from the
    /// landing plus 20 here, and each neighbour takes 20.
    /// </summary>
    void SplashDamageEnemy(bool meteo = false)
    {
        Alliance a = this.my.GetComponent<Alliance>();
        if (this.my != null && a.targetList != null)
        {
            GameObject[] temp = a.targetList;
            for (int i = 0; i < temp.Length; i++)
            {
                if (meteo)
                {
                    if (temp[i] != null && a.status.splashArrange >= Vector2.Distance(enemy.transform.position, temp[i].transform.position) && temp[i].GetComponent<Enemy>() != null)
                    {
                        Enemy e = temp[i].GetComponent<Enemy>();
                        e.characterPattern.Attacked(CalculateDamageEnemy(e) / 2f, false, meteo);
                    }
                }
                else if(temp[i] != null && temp[i] != enemy && a.status.splashArrange >= Vector2.Distance(enemy.transform.position, temp[i].transform.position) && temp[i].GetComponent<Enemy>() != null)
                {
                    Enemy e = temp[i].GetComponent<Enemy>();
                    e.characterPattern.Attacked(CalculateDamageEnemy(e) / 2f, false, meteo);
                }
            }
        }
    }

    /// <summary>
    /// Splash from an Enemy shooter at full Counter damage. The struck ally is always excluded,
    /// meteor or not, and entries without an Alliance component are skipped.
    /// </summary>
    void SplashDamageAlliance(bool meteo = false)
    {
        if (this.my != null && this.my.GetComponent<Enemy>().targetList != null)
        {
            GameObject[] temp = this.my.GetComponent<Enemy>().targetList;
            for (int i = 0; i < temp.Length; i++)
            {
                if (temp[i] != enemy && temp[i] != null && enemy != null && this.my != null && this.my.GetComponent<Enemy>().status.splashArrange >= Vector2.Distance(enemy.transform.position, temp[i].transform.position))
                {
                    Alliance a = temp[i].GetComponent<Alliance>();
                    if (a != null)
                    {
                        a.characterPattern.Attacked(CalculateDamageAlliance(a), false, meteo);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each helper assumes a shooter side: CalculateDamageAlliance needs an Enemy shooter and
    /// CalculateDamageEnemy an Alliance shooter. Both read the shooter's stats at the moment they
    /// are called.
    /// </summary>
    float CalculateDamageAlliance(Alliance a)
    {
        Enemy e = this.my.GetComponent<Enemy>();
        return e.characterPattern.Counter(e.status.job, a.status.job, e.status.attack);
    }
    float CalculateDamageEnemy(Enemy e)
    {
        Alliance a = this.my.GetComponent<Alliance>();
        return a.characterPattern.Counter(a.status.job, e.status.job, a.status.attack);
    }
}
