/*
 * Each physics step turns the arrow to face its velocity: (1000, 150) gives about 8.5° − 90° =
 * −81.5°, so the arrow's local up points along its travel.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
    private void FixedUpdate()
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        Vector3 vec = rb.velocity;
        float angle = Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg - 90f;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }
}
