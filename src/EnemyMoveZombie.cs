/*
 * Moves a zombie enemy, derived from Bot, straight down while GameManagers.instance.isMoveBall is
 * set, at speed times speedScale. Freezing sets speedScale to 0, and unfreezing sets it back to 1.
 * A ball touching it is bounced according to where it made contact and costs one life. A sped-up
 * ball costs one life per entry, and a bomb costs three. At zero life the zombie stops, plays its
 * defeat animation, raises ZMManager.zombieDied after 0.833 s and destroys itself.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class EnemyMoveZombie : Bot {
    private SkeletonAnimation freezeBuffAnim;
    /// <summary>
    /// Whether this zombie currently shows the frozen state; isFreeze is Bot's shared flag, which
    /// GoalkeeperBot also writes as Bot.isFreeze.
    /// </summary>
    private bool isFreezed;

    /// <summary>
    /// A life of 2 selects the "Box" appearance and walk animations; each ball hit takes 1 and a
    /// bomb takes 3.
    /// </summary>
    public int life;
    public string skin;
    public float speed = 1f;
    /// <summary>
    /// Multiplier on speed in Update: 1 for normal movement, 0 while frozen.
    /// </summary>
    [HideInInspector] public float speedScale = 1f;
    [HideInInspector] public Type type;
    
    private Collider2D colliderZombie;
    /// <summary>
    /// Set after the first damage from a sped-up ball, so that ball can't deal more damage until
    /// something leaves the trigger.
    /// </summary>
    private bool speedUpBallEntered = false;
    /// <summary>
    /// Holds the last ball that dealt damage for 0.2 s; while it is set, "BallClone" colliders are
    /// ignored, but "Ball" colliders still count.
    /// </summary>
    private Transform lastBall = null;

    public enum Type {
        standart,
        strong,
        fast
    }

    private void Awake() {
        colliderZombie = GetComponent<Collider2D>();
        base.Awake();
        // Bot's Start is run here so its setup has happened before anim and coll are used below;
        // Unity still calls Start itself later.
        Start();
        freezeBuffAnim = transform.Find("FreezeBuff").GetComponent<SkeletonAnimation>();

        isMoving = false;
        ZombieSkin.ChangeZombieSkin(skin, anim);
        anim.state
            .SetAnimation(0, life == 2 ? "ZombieAppearanceBox" : "ZombieAppearance", false)
            .Complete += delegate {
            // Example: speed 3 gives ZombieRun; speed 1 with life 2 gives ZombieWalkBox; speed 1
            // with life 1 gives ZombieWalk.
            anim.state.SetAnimation(0, speed > 2 ? "ZombieRun" : life == 2 ? "ZombieWalkBox" : "ZombieWalk", true);
        };
        
        // A zombie spawned during a freeze shows the frozen overlay and stands still straight away.
        if (isFreeze) {
            speedScale = 0;
            freezeBuffAnim.gameObject.SetActive(true);
            // Jumps 0.7 s into the overlay's current animation rather than playing it from the
            // start.
            freezeBuffAnim.state.GetCurrent(0).TrackTime = 0.7f;
            // Collider enlarged while frozen; UnFreeze restores 2.45 x 3.38.
            coll.size = new Vector2(5f, 6f);
            isFreezed = true;
        }
    }

    private void Update() {
        if (GameManagers.instance.isMoveBall) {
            // Translate works in local space, so the zombie moves down along its own y axis.
            transform.Translate(Vector2.down * Time.deltaTime * speed * speedScale);
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
    }

    protected override void OnDisable() {
        base.OnDisable();
    }

    protected virtual void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Ball") || (other.CompareTag("BallClone") && lastBall == null) ) {
            Rigidbody2D ballRb = other.GetComponent<Rigidbody2D>();
            BallController ballController = other.GetComponent<BallController>();
            if (!ballController.IsSpeedUp()) {
                // Nearest point of the ball's bounds to the zombie's position; the short ray
                // toward it confirms that a "Zombie" collider is really in front of the ball.
                Vector2 closesPointBall = other.bounds.ClosestPoint(transform.position);
                RaycastHit2D[] hit = Physics2D.RaycastAll(other.transform.position,
                    (closesPointBall - (Vector2) other.transform.position).normalized, 0.7f);
                foreach (RaycastHit2D otherHit in hit) {
                    if (otherHit.collider.CompareTag("Zombie")) {
                        // Contact below the pivot by more than half the ball's height sends the
                        // ball downward; contact above sends it down as well, and side contact
                        // flips its x. The vectors are raw directions handed to SetVelocity.
                        if (closesPointBall.y < transform.position.y - other.bounds.size.y / 2) {
                            if (ballRb.velocity.x <= 0 && ballRb.velocity.y >= 0) {
                                ballController.SetVelocity(new Vector2(-1, -1f));
                            } else {
                                ballController.SetVelocity(new Vector2(1, -1f));
                            }
                        } else if (closesPointBall.y > transform.position.y + other.bounds.size.y / 2) {
                            if (ballRb.velocity.x <= 0 && ballRb.velocity.y <= 0) {
                                ballController.SetVelocity(new Vector2(1f, -1f));
                            } else {
                                ballController.SetVelocity(new Vector2(-1f, -1f));
                            }
                        } else {
                            // Side hit example: a ball moving up and left (x <= 0, y > 0) comes
                            // back as (1, 0.5).
                            if (ballRb.velocity.x <= 0 && ballRb.velocity.y <= 0) {
                                ballController.SetVelocity(new Vector2(1f, -0.5f));
                            } else if (ballRb.velocity.x <= 0 && ballRb.velocity.y > 0) {
                                ballController.SetVelocity(new Vector2(1f, 0.5f));
                            } else if (ballRb.velocity.y <= 0) {
                                ballController.SetVelocity(new Vector2(-1f, -0.5f));
                            } else {
                                ballController.SetVelocity(new Vector2(-1f, 0.5f));
                            }
                        }

                        // Only the first "Zombie" hit along the ray sets the bounce.
                        break;
                    }
                }
            } else {
                // A sped-up ball passes through without bouncing: its first entry costs one life
                // and returns early, skipping lastBall, and later entries return until
                // OnTriggerExit2D clears the flag.
                if (ballController.IsSpeedUp() && !speedUpBallEntered) {
                    TakeDamage(1);
                    speedUpBallEntered = true;
                    return;
                } 
                else if(ballController.IsSpeedUp() && speedUpBallEntered) {
                    return;
                }
            }

            // A normal ball costs one life even when the ray found no zombie and the velocity was
            // left unchanged.
            TakeDamage(1);
            lastBall = other.transform;
            StartCoroutine(NullifyLastBall());
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        // Any collider leaving, not only the ball, resets the sped-up guard.
        speedUpBallEntered = false;
    }

    private System.Collections.IEnumerator NullifyLastBall() {
        yield return new WaitForSeconds(0.2f);
        lastBall = null;
    }

    private void TakeDamage(int damage) {
        life -= damage;
        if (life <= 0) {
            colliderZombie.enabled = false;
            // Zero speed halts the Update movement during the 0.833 s before destruction.
            speed = 0;
            StartCoroutine(DestroyDelay());
            anim.state.SetAnimation(0, "ZombieDefeat", false).Complete += delegate {
                
            };

            if (isFreezed) {
                freezeBuffAnim.state.SetAnimation(0, "Disappear", false).Complete += delegate
                {
                    // The overlay is hidden only if the shared freeze has ended by the time
                    // Disappear completes.
                    if (!isFreeze)
                    {
                        freezeBuffAnim.gameObject.SetActive(false);
                    }
                };
            }
        } else {
            // Only the "KaijuZombie" skin uses ZombieDamage; every other skin plays
            // ZombieDamageBox and then returns to ZombieRun or ZombieWalk by speed.
            anim.state.SetAnimation(0, skin == "KaijuZombie" ? "ZombieDamage" : "ZombieDamageBox", false).Complete +=
                delegate {
                    anim.state.SetAnimation(0, speed > 2 ? "ZombieRun": "ZombieWalk", true);
                };
        }
    }

    private System.Collections.IEnumerator DestroyDelay() {
        yield return new WaitForSeconds(0.833f);
        if (ZMManager.zombieDied != null) {
            ZMManager.zombieDied();
        }

        Destroy(gameObject);
    }

    protected override void Freeze() {
        base.Freeze();
        freezeBuffAnim.gameObject.SetActive(true);

        // Snowfall3 starts only on the first freeze, so freezing an already frozen zombie doesn't
        // restart it.
        if (!isFreezed) {
            freezeBuffAnim.state.SetAnimation(0, "Snowfall3", false);
        }

        coll.size = new Vector2(5.4f, 6.4f);
        isFreezed = true;
        speedScale = 0f;
    }

    protected override void UnFreeze() {
        base.UnFreeze();
        freezeBuffAnim.state.SetAnimation(0, "Disappear", false).Complete += delegate {
            if (!isFreeze)
            {
                freezeBuffAnim.gameObject.SetActive(false);
            }
        };
        coll.size = new Vector2(2.45f, 3.38f);
        isFreezed = false;
        speedScale = 1f;
    }

    /// <summary>
    /// Left empty because Update does the movement.
    /// </summary>
    protected override void Moving() {
    }

    protected override System.Collections.IEnumerator Pass(GameObject obj) {
        yield return null;
    }

    /// <summary>
    /// The call carries the object hit by the bomb; only the matching zombie takes 3 damage, so a
    /// life of 2 drops to -1 and the zombie dies.
    /// </summary>
    protected override void BombDamage(GameObject go) {
        if (go == gameObject) {
            TakeDamage(3);
        }
    }
}
