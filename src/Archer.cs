/*
 * Every second, moves the one assigned arrow back to the archer's position and launches it again
 * at velocity (1000, 150).
 */
using System.Collections;
using UnityEngine;

public class Archer : MonoBehaviour
{
    public GameObject arrow;
    public Sprite[] sprites;

    private void Start()
    {
        StartCoroutine(Shoot());
    }

    private IEnumerator Shoot()
    {
        arrow.transform.position = transform.position;
        arrow.GetComponent<Rigidbody2D>().velocity = new Vector2(1000, 150);
        yield return new WaitForSeconds(1f);
        // Starting a fresh Shoot keeps the one-second cycle going for as long as the object lives.
        StartCoroutine(Shoot());
    }
}
