using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-scene match tuning and flags read by the ball, bots and walls; also times the freeze buff.
/// </summary>
public class GameManagers : MonoBehaviour
{
    public delegate void GameEvent();

    public static GameEvent ballCollisionWall;
    public static GameEvent UnFreezed;
    public static GameManagers instance;

    public BallController ball;
    public float ballSpeed = 12f;
    public float ballIncreasedSpeed;
    public float goalkeeperSpeed = 4f;
    public float goalkeeperEnemySpeed = 3f;

    // Bounce directions off each body part (x leans toward the centre).
    public Vector2 headPlayer = new Vector2(2, 5);
    public Vector2 bodyPlayer = new Vector2(3, 5);
    public Vector2 legPlayer = new Vector2(4, 5);
    public Vector2 bottomLegPlayer = new Vector2(5, 4);

    public float borderCamPos = 20f;
    public string enemyTeam;
    public List<GameObject> listBots = new List<GameObject>();

    public bool IsEnemyBall;
    public bool IsPlayerGoal;
    public bool IsStartGame;
    public bool isMoveBall;
    public bool isScrollPlayerController;

    [SerializeField] private float freezeTime = 5f;
    private Coroutine freezeTimer;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        FreezeBuff.freezeBuffCollision += Freeze;
    }

    // A freeze still running when the match ends ends with it, so the next match does not start frozen.
    private void OnDisable()
    {
        FreezeBuff.freezeBuffCollision -= Freeze;
        Bot.isFreeze = false;
    }

    // A new freeze restarts the timer instead of stacking.
    private void Freeze()
    {
        Bot.isFreeze = true;
        if (freezeTimer != null)
        {
            StopCoroutine(freezeTimer);
        }

        freezeTimer = CustomInvoke.Invoke(this, UnFreeze, freezeTime);
    }

    private void UnFreeze()
    {
        freezeTimer = null;
        Bot.isFreeze = false;
        UnFreezed?.Invoke();
    }
}
