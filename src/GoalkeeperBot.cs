/*
 * Moves a goalkeeper bot along a horizontal line. While the ball is farther than distanceDetection
 * it patrols between x = -2.5 and 2.5 at its starting height; once the ball is closer, it follows
 * the ball's x instead. Start applies the team skin for the current game mode and subscribes to
 * the goal, round and game-over events of the mode managers and to the camera's moveGate;
 * OnDisable removes all of these. Enemy keepers also subscribe to freeze events in OnEnable. When
 * not frozen, a keeper kicks the ball sideways on contact, while a frozen enemy keeper deflects
 * the ball by reflection instead.
 */
using UnityEngine;

public class GoalkeeperBot : Bot {
    public enum TypeGoalkeeper {
        ENEMY,
        PLAYER
    }

    /// <summary>
    /// Ball distance that switches from patrolling to tracking the ball's x.
    /// </summary>
    [SerializeField] private float distanceDetection = 4f;

    /// <summary>
    /// Only its y component is used, as the vertical part of each kick.
    /// </summary>
    public Vector2 directionPass;
    /// <summary>
    /// Patrol endpoints, set in StartMove at the keeper's starting height.
    /// </summary>
    private Vector2 Pos1;
    private Vector2 Pos2;
    private bool isRight;
    /// <summary>
    /// Vertical distance both endpoints move on each moveGate event.
    /// </summary>
    private float partSize = 9.48f;
    /// <summary>
    /// Getting within this distance of an endpoint reverses the patrol direction.
    /// </summary>
    private float minDst = 0.01f;
    private bool isMove;
    private Spine.Unity.SkeletonAnimation freezeBuffAnim;
    private bool isFreezed;
    public TypeGoalkeeper type;

    private void Start() {
        base.Start();
        if (this.type == TypeGoalkeeper.ENEMY) {
            if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY) {
                // The freeze overlay is looked up only for enemy keepers in CRAZY mode; otherwise
                // freezeBuffAnim stays null, which the checks below and in UnFreeze handle.
                freezeBuffAnim = transform.Find("FreezeBuff").GetComponent<Spine.Unity.SkeletonAnimation>();
            }
        }
        StartMove();
        if (anim != null) {
            anim.state.SetAnimation(0, "Run", true);
        }

        // These subscriptions are made in Start and removed in OnDisable.
        EndlessManager.gameOver += StopMoving;
        EndlessManager.goalPlayer += StopMoving;
        EndlessManager.NextRoundGame += NextRound;
        WCManager.NextRoundGame += NextRound;
        WCManager.ScoreGoalEnemy += StopMoving;
        WCManager.ScoreGoalPlayer += StopMoving;
        NewCameraController.moveGate += MovePoints;
        CCManager.NextRoundGame += NextRound;
        CCManager.ScoreGoalEnemy += StopMoving;
        CCManager.ScoreGoalPlayer += StopMoving;

        isMove = true;

        if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS) {
            if (type == TypeGoalkeeper.PLAYER) {
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.currentPlayerTeam, anim);
            } else {
                TeamUniform.ChangePlayerSkinKeeperTop(GameManagers.instance.enemyTeam, anim);
            }
        } else if (MainRoot.Instance.gameMode == GAMEMODE.WC) {
            if (type == TypeGoalkeeper.PLAYER) {
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.wcPlayerTeamId, anim);
            } else {
                TeamUniform.ChangePlayerSkinKeeperTop(MainRoot.Instance.userConfig.wcEnemyTeamId, anim);
            }
        } else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY) {
            // In CRAZY mode this clears the shared freeze flag before the isFreeze check at the
            // end of Start, so a CRAZY keeper starts unfrozen.
            Bot.isFreeze = false;
            if (type == TypeGoalkeeper.PLAYER) {
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.ccPlayerTeamId, anim);
            } else {
                CCConfig infoBlue = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);
                // When the player's team matches the stage's team, the enemy keeper wears the team
                // id with "Alt" appended so the two sides look different.
                if (MainRoot.Instance.userConfig.ccPlayerTeamId == infoBlue.teamId) {
                    TeamUniform.ChangePlayerSkinKeeperTop(infoBlue.teamId + "Alt", anim);
                } else {
                    TeamUniform.ChangePlayerSkinKeeperTop(infoBlue.teamId, anim);
                }
            }
        }
        else if(MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
		{
            // In NEWENDLESS only the player keeper gets a skin here.
            if (type == TypeGoalkeeper.PLAYER)
			{
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.currentPlayerTeam, anim);
            }
		}

        if (isFreeze) {
            if (this.type == TypeGoalkeeper.ENEMY) {
                // An enemy keeper created during a freeze starts still, shows the overlay 0.7 s
                // into its animation and gets the larger collider.
                isMove = false;
                if(freezeBuffAnim != null)
                {
                    freezeBuffAnim.gameObject.SetActive(true);
                }
                if (freezeBuffAnim != null) {
                    freezeBuffAnim.state.GetCurrent(0).TrackTime = 0.7f;
                }
                coll.size = new Vector2(5f, 6f);
                isFreezed = true;
            }
        }
    }

    protected override void OnEnable() {
        // Only enemy keepers react to freezes; player keepers never subscribe.
        if (this.type == TypeGoalkeeper.ENEMY) {
            FreezeBuff.freezeBuffCollision += Freeze;
            GameManagers.UnFreezed += UnFreeze;
        }
    }

    protected override void OnDisable() {
        EndlessManager.gameOver -= StopMoving;
        EndlessManager.goalPlayer -= StopMoving;
        EndlessManager.NextRoundGame -= NextRound;
        WCManager.NextRoundGame -= NextRound;
        WCManager.ScoreGoalEnemy -= StopMoving;
        WCManager.ScoreGoalPlayer -= StopMoving;
        CCManager.NextRoundGame -= NextRound;
        CCManager.ScoreGoalEnemy -= StopMoving;
        CCManager.ScoreGoalPlayer -= StopMoving;
        NewCameraController.moveGate -= MovePoints;

        if (this.type == TypeGoalkeeper.ENEMY) {
            FreezeBuff.freezeBuffCollision -= Freeze;
            GameManagers.UnFreezed -= UnFreeze;
        }
    }

    /// <summary>
    /// Example: endpoints at y = 0 move to y = 9.48. The keeper itself isn't moved here; it drifts
    /// up toward the new height only while patrolling, because the ball-tracking target keeps its
    /// current y.
    /// </summary>
    private void MovePoints() {
        Pos1 += new Vector2(0, partSize);
        Pos2 += new Vector2(0, partSize);
    }

    private void Update() {
        if (isMove) {
            Moving();
        }

    }

    private void StartMove() {
        // The keeper starts heading away from its side: x > 0 heads left to Pos1, and x <= 0 heads
        // right to Pos2.
        if (transform.position.x > 0) {
            isRight = false;
        } else {
            isRight = true;
        }

        Pos1 = new Vector2(-2.5f, transform.position.y);
        Pos2 = new Vector2(2.5f, transform.position.y);
    }

    protected override void Freeze() {
        base.Freeze();
        // Stops Update from calling Moving until UnFreeze sets isMove again.
        isMove = false;
        freezeBuffAnim.gameObject.SetActive(true);

        if (!isFreezed) {
            freezeBuffAnim.state.SetAnimation(0, "Snowfall3", false);
        }

        coll.size = new Vector2(5f, 6f);
        isFreezed = true;
    }

    protected override void UnFreeze() {
        base.UnFreeze();
        isMove = true;
        if (freezeBuffAnim != null) {
            freezeBuffAnim.state.SetAnimation(0, "Disappear", false).Complete += delegate {
                if (!isFreeze) {
                    freezeBuffAnim.gameObject.SetActive(false);
                }
            };
        }
        coll.size = new Vector2(2.45f, 3.38f);
        isFreezed = false;
    }

    protected override void Moving() {
        // Player keepers use goalkeeperSpeed and enemy keepers use goalkeeperEnemySpeed, in both
        // branches.
        if (Vector2.Distance(GameManagers.instance.ball.transform.position, transform.position) > distanceDetection) {
            if (isRight) {
                if (this.type == TypeGoalkeeper.PLAYER) {
                    transform.position = Vector2.MoveTowards(transform.position, Pos2, Time.deltaTime * GameManagers.instance.goalkeeperSpeed);
                } else {
                    transform.position = Vector2.MoveTowards(transform.position, Pos2, Time.deltaTime * GameManagers.instance.goalkeeperEnemySpeed);
                }

                // The x-scale sign turns the sprite to face the direction of travel.
                transform.SetLocalScaleX(scaleBot);


                if (Vector2.Distance(transform.position, Pos2) < minDst) {
                    isRight = !isRight;
                }
            } else {
                if (this.type == TypeGoalkeeper.PLAYER) {
                    transform.position = Vector2.MoveTowards(transform.position, Pos1, Time.deltaTime * GameManagers.instance.goalkeeperSpeed);
                } else {
                    transform.position = Vector2.MoveTowards(transform.position, Pos1, Time.deltaTime * GameManagers.instance.goalkeeperEnemySpeed);
                }

                transform.SetLocalScaleX(-scaleBot);
                
                if (Vector2.Distance(transform.position, Pos1) < minDst) {
                    isRight = !isRight;
                }
            }
        } else {
            // Tracking the ball, the keeper faces the ball and moves only along x toward it.
            if (GameManagers.instance.ball.transform.position.x > transform.position.x) {
                transform.SetLocalScaleX(scaleBot);
            } else {
                transform.SetLocalScaleX(-scaleBot);
            }

            if (this.type == TypeGoalkeeper.PLAYER) {
                transform.position = Vector2.MoveTowards(transform.position,
                    new Vector2(GameManagers.instance.ball.transform.position.x, transform.position.y),
                    Time.deltaTime * GameManagers.instance.goalkeeperSpeed);
            } else {
                transform.position = Vector2.MoveTowards(transform.position,
                    new Vector2(GameManagers.instance.ball.transform.position.x, transform.position.y),
                    Time.deltaTime * GameManagers.instance.goalkeeperEnemySpeed);
            }
        }
    }

    protected override System.Collections.IEnumerator Pass(GameObject obj) {
        yield return null;
    }

    protected override void OnTriggerEnter2D(Collider2D other) {
        // && binds tighter than ||, so this reads (not frozen and enemy) or player: player keepers
        // kick even during a freeze.
        if (!isFreeze && this.type == TypeGoalkeeper.ENEMY || this.type == TypeGoalkeeper.PLAYER) {
            if (other.CompareTag("Ball")) {
                if (other.transform.position.x > transform.position.x) {
                    this.transform.SetLocalScaleX(scaleBot);
                } else {
                    this.transform.SetLocalScaleX(-scaleBot);
                }

                if (other.transform.position.x > transform.position.x) {
                    // Example: with directionPass.y = 1 and the ball to the right, the velocity is
                    // (0.707, 0.707) times ballSpeed.
                    other.gameObject.GetComponent<Rigidbody2D>().velocity =
                        (new Vector2(1, directionPass.y)).normalized * GameManagers.instance.ballSpeed;
                } else {
                    other.gameObject.GetComponent<Rigidbody2D>().velocity =
                        (new Vector2(-1, directionPass.y)).normalized * GameManagers.instance.ballSpeed;
                }

                // Plays "Top" and switches back to looping "Run" when it completes.
                anim.state.SetAnimation(0, "Top", true).Complete += delegate {
                    anim.state.SetAnimation(0, "Run", true);
                };

                AkSoundEngine.PostEvent("Kick", this.gameObject);
            }
        }
        
        else if(isFreeze && this.type == TypeGoalkeeper.ENEMY)
		{
            if(other.CompareTag("Ball"))
			{
                Vector2 ballVelocity = GameManagers.instance.ball.GetVelocity();

                // A frozen enemy keeper doesn't kick; it casts 5 units along the ball's velocity
                // and reflects that same captured velocity off each layer-10 hit, so the last such
                // hit decides the result.
                RaycastHit2D[] hit = Physics2D.RaycastAll(GameManagers.instance.ball.transform.position, ballVelocity, 5);

                foreach (RaycastHit2D otherHit in hit) {
                    if (otherHit.collider.gameObject.layer == 10) {
                        GameManagers.instance.ball.SetVelocity(Vector2.Reflect(ballVelocity, otherHit.normal));
                    }
                }
            }
        }
        // Cleared on every trigger entry, whatever the tag or freeze state.
        GameManagers.instance.IsEnemyBall = false;
    }

    private void StopMoving() {
        this.isMove = false;
        // Play resumes through NextRound, which sets isMove and goes back to Run.
        anim.state.SetAnimation(0, "Idle", true);
    }

    private void NextRound() {
        this.isMove = true;

        // Only ENDLESS applies the skins again at the start of a new round.
        if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS) {
            if (type == TypeGoalkeeper.PLAYER) {
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.currentPlayerTeam, anim);
            } else {
                TeamUniform.ChangePlayerSkinKeeperTop(GameManagers.instance.enemyTeam, anim);
            }
        }
        
        anim.state.SetAnimation(0, "Run", true);
    }
}
