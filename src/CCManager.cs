using System.Collections;
using UnityEngine;

/// <summary>
/// The Crazy Cup match: sets the mode and kicks the ball off.
/// </summary>
public class CCManager : MonoBehaviour
{
    public delegate void MatchEvent();

    public static MatchEvent NextRoundGame;
    public static MatchEvent ScoreGoalEnemy;
    public static MatchEvent ScoreGoalPlayer;

    private void Awake()
    {
        MainRoot.Instance.gameMode = GAMEMODE.CRAZY;
    }

    private void Start()
    {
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
}
