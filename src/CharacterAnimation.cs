/*
 * Sets this object's Animator Attack bool to false; Alliance sets it true for Catapult attacks.
 */
using UnityEngine;

public class CharacterAnimation : MonoBehaviour
{
    public void Attack()
    {
        gameObject.GetComponent<Animator>().SetBool("Attack", false);
    }
}
