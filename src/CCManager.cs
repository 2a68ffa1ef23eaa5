using System.Collections;
using UnityEngine;

/// <summary>
/// The Crazy Cup match: sets the mode, kicks the ball off, and after a goal at either end kicks off the next round.
/// </summary>
public class CCManager : MonoBehaviour
{
    public delegate void MatchEvent();

    public static MatchEvent NextRoundGame;
    public static MatchEvent ScoreGoalEnemy;
    public static MatchEvent ScoreGoalPlayer;

    private Vector3 kickOffPlace;

    private void Awake()
    {
        MainRoot.Instance.gameMode = GAMEMODE.CRAZY;
    }

    private void OnEnable()
    {
        ScoreGoalPlayer += Goal;
        ScoreGoalEnemy += Goal;
    }

    private void OnDisable()
    {
        ScoreGoalPlayer -= Goal;
        ScoreGoalEnemy -= Goal;
    }

    private void Start()
    {
        kickOffPlace = GameManagers.instance.ball.transform.position;
        StartCoroutine(KickOff());
    }

    // Waits a frame so the ball's own Start has run.
    private IEnumerator KickOff()
    {
        yield return null;
        GameManagers.instance.ball.StartAnimation();
        GameManagers.instance.ball.AddVelocity(0);
        GameManagers.instance.ball.IsKinematic(false);
        GameManagers.instance.ball.EnableCollider(true);
        GameManagers.instance.IsStartGame = true;
        GameManagers.instance.isMoveBall = true;
        GameManagers.instance.isScrollPlayerController = true;
        BallController.namePlayer = string.Empty;
    }

    // A goal at either end stops the ball; the keepers stop on the same event.
    private void Goal()
    {
        GameManagers.instance.isMoveBall = false;
        GameManagers.instance.ball.StopVelocityBall();
        StartCoroutine(NextRound());
    }

    // The ball goes back to its kick-off place and play resumes. As at the start, its collider wakes at the kick,
    // so the player's keeper passes it up after the kick and not before.
    private IEnumerator NextRound()
    {
        yield return new WaitForSeconds(1f);
        GameManagers.instance.ball.EnableCollider(false);
        GameManagers.instance.ball.transform.position = kickOffPlace;
        NextRoundGame?.Invoke();
        yield return KickOff();
    }
}
