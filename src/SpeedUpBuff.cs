/*
 * A pickup that raises the speed-up event and removes itself when the ball enters its trigger.
 */
using UnityEngine;

public class SpeedUpBuff : MonoBehaviour
{
    public delegate void SpeedUpBuffCollision();

    public static SpeedUpBuffCollision speedUpBuffCollision;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Ball"))
        {
            speedUpBuffCollision?.Invoke();
            Destroy(gameObject);
        }
    }
}
