/*
 * Drives one ball: it picks the ball's animation, sprite and trail object from the current game
 * mode, holds its speed each physics step, and turns player trigger contacts into new headings.
 * Start caches components, and StartAnimation and StopAnimation then show or hide the trail and
 * switch the Animator on or off. A speed-up buff event swaps in a faster speed and the
 * SpeedUpTrail, and SetDefaultSpeed later puts both back. Hits pass through a filter built on the
 * static namePlayer and the per-ball tagPlayer, and each body-part hit raises
 * GameManagers.ballCollisionWall and the static ballCollision delegate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;

public class BallController : MonoBehaviour
{
    /// <summary>
    /// Raised after every head, body, leg or bottom-leg hit, right after
    /// GameManagers.ballCollisionWall.
    /// </summary>
    public static BallCollision ballCollision;
    /// <summary>
    /// startMoving and playerGoal are raised only from AddVelocity, playerGoal first, and only
    /// while GameManagers.instance.IsPlayerGoal is set.
    /// </summary>
    public static StartMoving startMoving;
    public static PlayerGoal playerGoal;

    public delegate void BallCollision();
    public delegate void PlayerGoal();
    public delegate void StartMoving();

    /// <summary>
    /// Name of the last toucher's parent, or of the toucher itself when it has no parent. It is
    /// static, so every ball instance shares it, and Start resets it to empty, which lets the next
    /// contact through the hit filter.
    /// </summary>
    public static string namePlayer;

    /// <summary>
    /// Tag recorded alongside namePlayer for this instance. A contact whose parent has the same
    /// name or the same tag as the last toucher is ignored, so one side cannot score two hits in a
    /// row.
    /// </summary>
    string tagPlayer;

    /// <summary>
    /// Pending SetDefaultSpeed call from the last speed-up. It is kept so that a new buff can
    /// cancel it and restart the 5-second window.
    /// </summary>
    Coroutine corSpeedTimer;

    Rigidbody2D rb;
    Animator anim;
    SpriteRenderer sp;
    /// <summary>
    /// Trail object now shown, picked from presetsBalls by name. It is null when no trail name
    /// matched.
    /// </summary>
    GameObject preset;

    Collider2D coll;

    /// <summary>
    /// Trail objects are matched by their GameObject name. The list must contain SpeedUpTrail, and
    /// SetTrailPreset's fallback reads index 5, so at least six entries are needed.
    /// </summary>
    [SerializeField]
    List<GameObject> presetsBalls = new List<GameObject>();

    /// <summary>
    /// Loaded only in CRAZY mode, and every CRAZY branch below reads conf.ballId.
    /// </summary>
    CCConfig conf;

    GameObject leftWall;
    GameObject rightWall;

    /// <summary>
    /// True from a speed-up buff until SetDefaultSpeed runs; it is read through IsSpeedUp.
    /// </summary>
    bool isSpeedUP;

    /// <summary>
    /// SetSprite shows the trail through SetTrailPreset, and StopAnimation hides it again. The ball
    /// therefore starts still, with its static sprite and no trail, until StartAnimation runs.
    /// </summary>
    void Start()
    {
        if (MainRoot.Instance != null && MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            conf = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);
        }
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        sp = GetComponent<SpriteRenderer>();
        coll = GetComponent<Collider2D>();
        namePlayer = string.Empty;
        SetSprite();

        StopAnimation();

        // Found by scene name. FixedUpdate reads both walls on every step, so the scene needs
        // objects with exactly these names.
        leftWall = GameObject.Find("LeftWall");
        rightWall = GameObject.Find("RightWall");
    }


    /// <summary>
    /// Uses the Collider2D cached in Start, so Start must have run first.
    /// </summary>
    public void EnableCollider(bool isFlag)
    {
        coll.enabled = isFlag;
    }
    /// <summary>
    /// Shows the trail and hands the sprite back to the Animator, which plays the state named by
    /// the mode's ball id. MainRoot.Instance is read without a null check, and CRAZY needs conf
    /// from Start.
    /// </summary>
    public void StartAnimation()
    {
        if (preset != null)
        {
            preset.SetActive(true);
        }

        anim.enabled = true;
        if (MainRoot.Instance.gameMode == GAMEMODE.CLASSIC)
        {
            anim.Play(MainRoot.Instance.userConfig.currentBall);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
        {
            anim.Play(MainRoot.Instance.userConfig.currentBallWC);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            anim.Play(conf.ballId);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
        {
            anim.Play(MainRoot.Instance.userConfig.currentBall);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
        {
            anim.Play(MainRoot.Instance.userConfig.currentBall);
        }
    }

    /// <summary>
    /// Builds the trail name by dropping the last four characters of the mode's ball id and adding
    /// Trail. An id of 10 characters keeps its first 6, so abcdefWXYZ gives abcdefTrail.
    /// </summary>
    public void SetTrailPreset()
    {
        try
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.CLASSIC)
            {
                var namePreset = MainRoot.Instance.userConfig.currentBall.Substring(0, MainRoot.Instance.userConfig.currentBall.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == namePreset);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                var namePreset = MainRoot.Instance.userConfig.currentBallWC.Substring(0, MainRoot.Instance.userConfig.currentBallWC.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == namePreset);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                var namePreset = conf.ballId.Substring(0, conf.ballId.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == namePreset);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
            {
                var namePreset = MainRoot.Instance.userConfig.currentBall.Substring(0, MainRoot.Instance.userConfig.currentBall.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == namePreset);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
            {
                var namePreset = MainRoot.Instance.userConfig.currentBall.Substring(0, MainRoot.Instance.userConfig.currentBall.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == namePreset);
            }
        }
        catch
        {
            // Any exception in the block above lands here, such as an id shorter than four
            // characters, a null id or a missing MainRoot, and the sixth preset is used.
            preset = presetsBalls[5];
        }
        // Find returns null when no name matches, and then no trail is shown.
        if (preset != null)
        {
            preset.SetActive(true);
        }
    }

    /// <summary>
    /// The trail step runs even without a MainRoot because its errors fall back to a preset, while
    /// the sprite step needs one. NEWENDLESS takes sprites from NewEndlessCustomizeManager and the
    /// other modes from EndlessCustomizeManager.
    /// </summary>
    public void SetSprite()
    {
        SetTrailPreset();
        if (MainRoot.Instance != null)
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.CLASSIC)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBall);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBallWC);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(conf.ballId);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
            {
                sp.sprite = NewEndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBall);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBall);
            }
        }
    }

    /// <summary>
    /// Hides the trail, disables the Animator and sets the same sprite that SetSprite picks.
    /// OnEnable subscribes this method to EndlessManager events before Start has cached anim and
    /// sp, which is why each is null-checked.
    /// </summary>
    public void StopAnimation()
    {
        if (preset != null)
        {
            preset.SetActive(false);
        }
        
        if (anim != null)
        {
            anim.enabled = false;
        }
        
        if (MainRoot.Instance != null && sp != null)
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.CLASSIC)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBall);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBallWC);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(conf.ballId);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
            {
                sp.sprite = NewEndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBall);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBall);
            }
        }
    }
    /// <summary>
    /// A zero velocity stays zero through FixedUpdate, since normalizing a zero vector gives zero.
    /// </summary>
    public void StopVelocityBall()
    {
        if (rb != null)
        {
            rb.velocity = Vector2.zero;
        }
    }

    public void IsKinematic(bool isFlag)
    {
        if (rb != null)
        {
            rb.isKinematic = isFlag;
        }
    }

    /// <summary>
    /// Each subscription is undone one for one in OnDisable, so disabled or destroyed balls get no
    /// further calls.
    /// </summary>
    private void OnEnable()
    {
        EndlessManager.goalPlayer += StopAnimation;
        EndlessManager.gameOver += StopAnimation;
        SpeedUpBuff.speedUpBuffCollision += SpeedUpBuffCollision;
    }

    public void OnDisable()
    {
        EndlessManager.goalPlayer -= StopAnimation;
        EndlessManager.gameOver -= StopAnimation;
        SpeedUpBuff.speedUpBuffCollision -= SpeedUpBuffCollision;
    }

    /// <summary>
    /// SpeedUpBuff raises this on every subscribed ball, but only the object tagged Ball reacts, so
    /// BallClone copies keep their speed and trail.
    /// </summary>
    private void SpeedUpBuffCollision()
    {
        Debug.Log(gameObject.tag);
        if (gameObject.tag == "Ball")
        {
            // Cancelling the pending restore means a second buff within the window restarts the
            // full 5 seconds instead of ending early.
            if (corSpeedTimer != null)
            {
                StopCoroutine(corSpeedTimer);
            }

            // For example, an increase of 1.5 gives 12.3 + 1.5 = 13.8, which FixedUpdate applies
            // on the next step.
            GameManagers.instance.ballSpeed = 12.3f + GameManagers.instance.ballIncreasedSpeed;

            // SetDefaultSpeed is handed to CustomInvoke with 5, and the returned Coroutine is kept
            // in corSpeedTimer so it can be cancelled.
            corSpeedTimer = CustomInvoke.Invoke(this, SetDefaultSpeed, 5);
            // A ball with no matching trail has no preset to hide.
            if (preset != null)
            {
                preset.SetActive(false);
            }
            // presetsBalls must hold an object named SpeedUpTrail, or the next line throws.
            preset = presetsBalls.Find(x => x.name == "SpeedUpTrail");
            preset.SetActive(true);
            isSpeedUP = true;
        }
    }

    /// <summary>
    /// Restores the mode's base speed plus ballIncreasedSpeed. CLASSIC and WC have no branch, so
    /// namePreset stays empty and Find returns null, and no trail is shown, as for a ball with no
    /// matching trail.
    /// </summary>
    public void SetDefaultSpeed() {
        var namePreset = string.Empty;
        if(MainRoot.Instance.gameMode == GAMEMODE.CRAZY) {
            GameManagers.instance.ballSpeed = 12f + GameManagers.instance.ballIncreasedSpeed;
            namePreset =  conf.ballId.Substring(0, conf.ballId.Length - 4) + "Trail";
        } else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS) {
            GameManagers.instance.ballSpeed = 10.6f + GameManagers.instance.ballIncreasedSpeed;
            namePreset = MainRoot.Instance.userConfig.currentBall.Substring(0, MainRoot.Instance.userConfig.currentBall.Length - 4) + "Trail";
        } else if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE) {
            GameManagers.instance.ballSpeed = 12f + GameManagers.instance.ballIncreasedSpeed;
            namePreset = MainRoot.Instance.userConfig.currentBall.Substring(0, MainRoot.Instance.userConfig.currentBall.Length - 4) + "Trail";
        }

        // preset must be non-null here; after a buff it is the SpeedUpTrail.
        preset.SetActive(false);
        preset = presetsBalls.Find(x => x.name == namePreset);
        if (preset != null)
        {
            preset.SetActive(true);
        }
        isSpeedUP = false;
    }

    /// <summary>
    /// With direction 0 and no player goal, the ball gets a random horizontal kick-off. A nonzero
    /// direction such as -1 gives (-80, 0). On a player goal, no velocity is set and playerGoal and
    /// then startMoving are raised, whatever the direction. The 80 magnitude lasts only until
    /// FixedUpdate rescales it to ballSpeed, unless IsEnemyBall is set.
    /// </summary>
    public void AddVelocity(int direction = 0)
    {
        if (direction == 0 && !GameManagers.instance.IsPlayerGoal)
        {
            rb.velocity = new Vector2(CSRandom.Range(1, -1), 0) * 80;
        }
        else if(GameManagers.instance.IsPlayerGoal) 
        {
            playerGoal?.Invoke();
            startMoving?.Invoke();
        }
        else
        {
            rb.velocity = new Vector2(direction, 0) * 80;
        }

        // The rotation is set in all three branches, the goal branch included.
        rb.rotation = 90;
    }

    /// <summary>
    /// Only the direction is kept and the length is always ballSpeed. For example, (3, 4) with
    /// ballSpeed 12 becomes (7.2, 9.6).
    /// </summary>
    public void SetVelocity(Vector2 velocity)
    {
        rb.velocity = velocity.normalized * GameManagers.instance.ballSpeed;
    }

    public Vector2 GetVelocity()
    {
        return rb.velocity;
    }

    void FixedUpdate()
    {
        // Renormalizing each step holds the ball at ballSpeed after kicks and bounces. While
        // IsEnemyBall is set, the velocity is left as other code set it.
        if (!GameManagers.instance.IsEnemyBall)
        {
            rb.velocity = rb.velocity.normalized * GameManagers.instance.ballSpeed;
        }

        // Past either wall the x velocity is turned back inward once, until the ball is back inside.
        if (transform.position.x < leftWall.transform.position.x && rb.velocity.x < 0 || transform.position.x > rightWall.transform.position.x && rb.velocity.x > 0)
        {
            rb.velocity = new Vector2(-rb.velocity.x, rb.velocity.y);
        }
    }

    /// <summary>
    /// Turns the ball to the angle of end minus start, in degrees from the +x axis, plus offset.
    /// Callers always pass (0, -1) as start, so the heading is end plus (0, 1). For example, an end
    /// of (1, 2) gives atan2(3, 1) ≈ 71.6 degrees, and with offset 90 the rotation is about 161.6.
    /// </summary>
    void LookRotation2D(float offset, Vector2 start, Vector2 end)
    {
        //Now we do nothing but look toward heading.
        Vector3 dir = end - start;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle + offset, Vector3.forward);
    }

    /// <summary>
    /// A contact counts when its parent differs from the last toucher in both name and tag, or when
    /// namePlayer is empty. Because &amp;&amp; binds before ||, the empty case alone also lets a
    /// parentless collider in. The body part is chosen by substring of the collider name: Leg
    /// excludes BottomLeg, while Head and Body are tested separately.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.transform.parent != null && namePlayer != other.transform.parent.name && other.transform.parent.tag != tagPlayer || namePlayer == string.Empty
            )
        {
            if (!GameManagers.instance.IsEnemyBall)
            {

                if (other.name.Contains("Head"))
                {
                    DetectionHead(other);
                }

                if (other.name.Contains("Body"))
                {
                    DetectionBody(other);
                }

                if (other.name.Contains("Leg") && !other.name.Contains("BottomLeg"))
                {
                    DetectionLeg(other);
                }

                if (other.name.Contains("BottomLeg"))
                {
                    DetectionBottomLeg(other);
                }
            }
        }

        // The toucher is recorded whether or not the hit counted, so touching a wall or any other
        // object also changes who may hit next.
        if (other.transform.parent != null)
        {
            tagPlayer = other.transform.parent.tag;
            namePlayer = other.transform.parent.name;
        }
        else
        {
            tagPlayer = other.tag;
            namePlayer = other.name;
        }
    }

    private void DetectionHead(Collider2D other)
    {
        // This local anim is the player's Spine skeleton and hides the ball's Animator field. Top
        // plays once on track 0, and its Complete handler then loops Run or Idle depending on
        // whether the camera moves. It reads NewCameraController in the NewEndless scene and
        // CameraController elsewhere.
        var anim = other.transform.parent.GetComponent<SkeletonAnimation>();
        if (anim != null)
        {
            anim.state.SetAnimation(0, "Top", false).Complete += delegate (TrackEntry delegateTrackEntry)
            {
                if (!Preloader.Instance.GetCurrentScene().Equals("NewEndless"))
                {
                    if (CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
                else
                {
                    if (NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
            };
        }
        // Subtracting the player's position cancels it out, so the heading is headPlayer with its
        // x pointed toward x = 0. With headPlayer (1, 2), a ball at x = -3 gets (1, 2) normalized,
        // about (0.45, 0.89), times ballSpeed, and a ball at x = 3 gets (-1, 2) normalized.
        if (transform.position.x < 0)
        {
            rb.velocity = (new Vector2(other.transform.position.x + GameManagers.instance.headPlayer.x, other.transform.position.y + GameManagers.instance.headPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(90, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x + GameManagers.instance.headPlayer.x, other.transform.position.y + GameManagers.instance.headPlayer.y) - (Vector2)other.transform.position);
        }
        else
        {
            rb.velocity = (new Vector2(other.transform.position.x - GameManagers.instance.headPlayer.x, other.transform.position.y + GameManagers.instance.headPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(90, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x - GameManagers.instance.headPlayer.x, other.transform.position.y + GameManagers.instance.headPlayer.y) - (Vector2)other.transform.position);
        }

        // Every body-part hit raises ballCollisionWall, then ballCollision, and then posts the
        // Kick sound event on this ball.
        GameManagers.ballCollisionWall?.Invoke();
        ballCollision?.Invoke();

        AkSoundEngine.PostEvent("Kick", gameObject);
    }

    private void DetectionBody(Collider2D other)
    {
        // Works as DetectionHead does, but with the Mid animation and bodyPlayer as the heading.
        var anim = other.transform.parent.GetComponent<SkeletonAnimation>();
        if (anim != null)
        {
            anim.state.SetAnimation(0, "Mid", false).Complete += delegate (TrackEntry delegateTrackEntry)
            {
                if (!Preloader.Instance.GetCurrentScene().Equals("NewEndless"))
                {
                    if (CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
                else
                {
                    if (NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
            };
        }

        if (transform.position.x < 0)
        {
            rb.velocity = (new Vector2(other.transform.position.x + GameManagers.instance.bodyPlayer.x, other.transform.position.y + GameManagers.instance.bodyPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(90, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x + GameManagers.instance.bodyPlayer.x, other.transform.position.y + GameManagers.instance.bodyPlayer.y) - (Vector2)other.transform.position);
        }
        else
        {
            rb.velocity = (new Vector2(other.transform.position.x - GameManagers.instance.bodyPlayer.x, other.transform.position.y + GameManagers.instance.bodyPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(90, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x - GameManagers.instance.bodyPlayer.x, other.transform.position.y + GameManagers.instance.bodyPlayer.y) - (Vector2)other.transform.position);
        }

        GameManagers.ballCollisionWall?.Invoke();
        ballCollision?.Invoke();

        AkSoundEngine.PostEvent("Kick", gameObject);
    }

    private void DetectionLeg(Collider2D other)
    {
        // Uses the Mid animation as DetectionBody does. Velocity uses all of legPlayer, but the
        // facing below ignores legPlayer.y.
        var anim = other.transform.parent.GetComponent<SkeletonAnimation>();
        if (anim != null)
        {
            anim.state.SetAnimation(0, "Mid", false).Complete += delegate (TrackEntry delegateTrackEntry)
            {
                if (!Preloader.Instance.GetCurrentScene().Equals("NewEndless"))
                {
                    if (CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
                else
                {
                    if (NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
            };
        }
        // The facing offset is -270 on the left, which equals 90, and 180 on the right. With
        // legPlayer.x = 1 on the right, the end is (-1, 0) and the heading (-1, 1), so atan2 gives
        // 135 degrees and the rotation is 315.
        if (transform.position.x < 0)
        {
            rb.velocity = (new Vector2(other.transform.position.x + GameManagers.instance.legPlayer.x, other.transform.position.y + GameManagers.instance.legPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(-270, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x + GameManagers.instance.legPlayer.x, other.transform.position.y) - (Vector2)other.transform.position);
        }
        else
        {
            rb.velocity = (new Vector2(other.transform.position.x - GameManagers.instance.legPlayer.x, other.transform.position.y + GameManagers.instance.legPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(180, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x - GameManagers.instance.legPlayer.x, other.transform.position.y) - (Vector2)other.transform.position);
        }

        GameManagers.ballCollisionWall?.Invoke();
        ballCollision?.Invoke();

        AkSoundEngine.PostEvent("Kick", gameObject);
    }

    private void DetectionBottomLeg(Collider2D other)
    {
        // Uses the Bottom animation and bottomLegPlayer. Unlike DetectionLeg, the facing keeps
        // bottomLegPlayer.y.
        var anim = other.transform.parent.GetComponent<SkeletonAnimation>();
        if (anim != null)
        {
            anim.state.SetAnimation(0, "Bottom", false).Complete += delegate (TrackEntry delegateTrackEntry)
            {
                if (!Preloader.Instance.GetCurrentScene().Equals("NewEndless"))
                {
                    if (CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
                else
                {
                    if (NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
            };
        }

        // Same side offsets as DetectionLeg: -270 on the left and 180 on the right.
        if (transform.position.x < 0)
        {
            rb.velocity = (new Vector2(other.transform.position.x + GameManagers.instance.bottomLegPlayer.x, other.transform.position.y + GameManagers.instance.bottomLegPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(-270, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x + GameManagers.instance.bottomLegPlayer.x, other.transform.position.y + GameManagers.instance.bottomLegPlayer.y) - (Vector2)other.transform.position);
        }
        else
        {
            rb.velocity = (new Vector2(other.transform.position.x - GameManagers.instance.bottomLegPlayer.x, other.transform.position.y + GameManagers.instance.bottomLegPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(180, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x - GameManagers.instance.bottomLegPlayer.x, other.transform.position.y + GameManagers.instance.bottomLegPlayer.y) - (Vector2)other.transform.position);
        }

        GameManagers.ballCollisionWall?.Invoke();
        ballCollision?.Invoke();

        AkSoundEngine.PostEvent("Kick", gameObject);
    }

    /// <summary>
    /// Sets the ball's layer to 0, Unity's Default layer, and leaves coll's enabled flag untouched.
    /// </summary>
    void SetEnableCollider()
    {
        gameObject.layer = 0;
    }

    public bool IsSpeedUp()
    {
        return isSpeedUP;
    }

    /// <summary>
    /// The object is destroyed 10 seconds later. The coroutine runs on this MonoBehaviour, so
    /// deactivating the object first stops it.
    /// </summary>
    public void SetDestroyTimer()
    {
        StartCoroutine(DestroyDelay());
    }

    IEnumerator DestroyDelay()
    {
        yield return new WaitForSeconds(10);
        Destroy(gameObject);
    }

    /// <summary>
    /// Re-runs Start to reload conf, components, sprite and walls and to clear namePlayer.
    /// StartAnimation then shows the trail that Start's StopAnimation hid.
    /// </summary>
    public void CallStart()
    {
        Start();
        StartAnimation();
    }
}
