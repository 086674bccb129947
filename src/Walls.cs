/*
 * Plays SoundController's BBTan sound when a collider tagged "object" hits this object.
 */
using UnityEngine;

public class Walls : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D c)
    {
        if(c.gameObject.CompareTag("object"))
        {
            SoundController.instance.BBTan();
        }
    }
}
