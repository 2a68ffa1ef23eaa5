using UnityEngine;

// The enemy goal's trigger in the NewEndless scene.
public class EnemyGoal : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Ball"))
        {
            EndlessManager.goalPlayer?.Invoke();
        }
    }
}
