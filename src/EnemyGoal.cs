using UnityEngine;

// A goal's trigger: the enemy goal in the NewEndless scene; in the Crazy Cup, the goal behind either keeper.
public class EnemyGoal : MonoBehaviour
{
    // The keeper this goal lies behind; the host sets PLAYER on the Crazy Cup goal behind the player's keeper.
    public GoalkeeperBot.TypeGoalkeeper side;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Ball"))
        {
            if (MainRoot.Instance.gameMode != GAMEMODE.CRAZY)
            {
                EndlessManager.goalPlayer?.Invoke();
            }
            else if (side == GoalkeeperBot.TypeGoalkeeper.ENEMY)
            {
                CCManager.ScoreGoalPlayer?.Invoke();
            }
            else
            {
                CCManager.ScoreGoalEnemy?.Invoke();
            }
        }
    }
}
