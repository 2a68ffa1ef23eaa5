/*
 * Each physics step casts a 0.47-radius circle from this object along the velocity of the ball
 * held by GameManagers.instance, against the Destroyable layer. On a hit it reflects the ball off
 * the surface normal, reshapes the result, clears BallController.namePlayer, damages the obstacle
 * and raises ballCollisionWall.
 */
using UnityEngine;

public class DestroyableObstacleBall : MonoBehaviour
{
    private BallController ball;
    private RaycastHit2D hit2D;
    private Vector2 velocity;

    void Start()
    {
        ball = GetComponent<BallController>();
    }

    void FixedUpdate()
    {
        PhysicsCastUpdate();
    }
    private void PhysicsCastUpdate() 
    {
        velocity = GameManagers.instance.ball.GetVelocity();
        hit2D = Physics2D.CircleCast(transform.position, 0.47f, velocity,0.47f, LayerMask.GetMask("Destroyable"));
        if (hit2D.collider != null )
        {
            GameManagers.instance.ball.SetVelocity(Vector2.Reflect(velocity, hit2D.normal));
            velocity = GameManagers.instance.ball.GetVelocity();
            if (velocity.normalized.y >= 0 && velocity.normalized.y <= 1) velocity = new Vector2(velocity.normalized.x, 1);
            else if (velocity.normalized.y < 0 && velocity.normalized.y >= -1) velocity = new Vector2(velocity.normalized.x, -1);

            // Here velocity is (normalized x, ±1). A reflected (3, 4) gives (0.6, 1), so the ball
            // gets (1, 0.86), where 0.86 is the y of (0.6, 1) normalized. An x of exactly ±1
            // leaves the reflected velocity as set.
            if (velocity.x < 1 && velocity.x > 0) GameManagers.instance.ball.SetVelocity(new Vector2(1, velocity.normalized.y));
            else if (velocity.x > -1 && velocity.x <= 0) GameManagers.instance.ball.SetVelocity(new Vector2(-1, velocity.normalized.y));
            
            BallController.namePlayer = string.Empty;
            hit2D.collider.GetComponent<DestroyableObstacle>().SetCollision();
            if (GameManagers.ballCollisionWall != null) GameManagers.ballCollisionWall.Invoke();
        }
    }
}
