using System.Collections;
using UnityEngine;

/// <summary>
/// The NewEndless match: a timed run up the field, one part per goal.
/// </summary>
public class EndlessManager : MonoBehaviour
{
    public delegate void EndlessEvent();

    public static EndlessEvent goalPlayer;
    public static EndlessEvent gameOver;
    public static EndlessEvent NextRoundGame;
    public static EndlessManager instance;

    public NewCameraController cameraController;
    public float matchTime = 60f;

    private bool isTimer;
    private bool isTutorial;
    private bool isGameOver;
    private Vector3 ballOffset;

    private void Awake()
    {
        MainRoot.Instance.gameMode = GAMEMODE.NEWENDLESS;
        instance = this;
    }

    private void OnEnable()
    {
        goalPlayer += Goal;
        gameOver += GameOver;
    }

    private void OnDisable()
    {
        goalPlayer -= Goal;
        gameOver -= GameOver;
    }

    // With the tutorial running (tutor 0) EndlessTutorial starts the timer and the ball itself.
    private void Start()
    {
        isTutorial = PlayerPrefs.GetInt("tutor") == 0;
        if (!isTutorial)
        {
            ballOffset = GameManagers.instance.ball.transform.position - cameraController.transform.position;
            StartTimer();
            StartCoroutine(KickOff());
        }
    }

    private void Update()
    {
        if (isTimer)
        {
            matchTime -= Time.deltaTime;
            if (matchTime <= 0)
            {
                matchTime = 0;
                isTimer = false;
                gameOver?.Invoke();
            }
        }
    }

    public void StartTimer()
    {
        isTimer = true;
    }

    private IEnumerator KickOff()
    {
        yield return new WaitForSeconds(1f);
        Kick();
    }

    private void Kick()
    {
        GameManagers.instance.ballSpeed = 10.6f;
        GameManagers.instance.ball.StartAnimation();
        GameManagers.instance.ball.AddVelocity(-1);
        GameManagers.instance.IsStartGame = true;
        GameManagers.instance.isMoveBall = true;
        GameManagers.instance.isScrollPlayerController = true;
        BallController.namePlayer = string.Empty;
    }

    // A goal ends the run of play, in the tutorial too, so the ball cannot score again.
    private void Goal()
    {
        GameManagers.instance.isMoveBall = false;
        GameManagers.instance.ball.StopVelocityBall();
        if (!isTutorial && !isGameOver)
        {
            StartCoroutine(NextPart());
        }
    }

    // The camera moves up one part, the ball is set at the same place on the new part, play resumes.
    private IEnumerator NextPart()
    {
        MainRoot.Instance.userConfig.nePartsPassed++;
        cameraController.MoveNextPart();
        yield return new WaitWhile(() => NewCameraController.isMovingCamera);
        GameManagers.instance.ball.transform.position = cameraController.transform.position + ballOffset;
        if (!isGameOver)
        {
            NextRoundGame?.Invoke();
            Kick();
        }
    }

    private void GameOver()
    {
        isGameOver = true;
        isTimer = false;
        GameManagers.instance.IsStartGame = false;
        GameManagers.instance.isMoveBall = false;
        GameManagers.instance.isScrollPlayerController = false;
        GameManagers.instance.ball.StopVelocityBall();
        StartCoroutine(BackToMenu());
    }

    private IEnumerator BackToMenu()
    {
        yield return new WaitForSeconds(3f);
        Preloader.Instance.LoadNewScene("Menu");
    }
}
