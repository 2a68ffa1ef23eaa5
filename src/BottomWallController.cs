/*
 * Bounces any object tagged Ball or BallClone back up when it enters this trigger. It also clears
 * IsEnemyBall, so BallController's FixedUpdate renormalizes again, and raises ballCollisionWall.
 */
using UnityEngine;

public class BottomWallController : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Ball" || other.tag == "BallClone" )
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE) {
                GameManagers.instance.IsEnemyBall = false;
                var rb = other.gameObject.GetComponent<Rigidbody2D>();
                // Keeps the horizontal sign at 45 degrees: a positive vx gives about (0.71, 0.71)
                // times ballSpeed, and a vx of 0 goes left.
                rb.velocity = new Vector2(rb.velocity.x > 0 ? 1 : -1, 1).normalized * GameManagers.instance.ballSpeed;
                GameManagers.ballCollisionWall?.Invoke();
            } else {
                GameManagers.instance.IsEnemyBall = false;
                other.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(CSRandom.Range(-1, 1), 1).normalized * GameManagers.instance.ballSpeed;
                GameManagers.ballCollisionWall?.Invoke();
            }
        }
    }   
}
