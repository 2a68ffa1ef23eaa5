/*
 * A pickup that raises the freeze event and removes itself when the ball enters its trigger.
 */
using UnityEngine;

public class FreezeBuff : MonoBehaviour
{
    public delegate void FreezeBuffCollision();

    public static FreezeBuffCollision freezeBuffCollision;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Ball"))
        {
            freezeBuffCollision?.Invoke();
            Destroy(gameObject);
        }
    }
}
