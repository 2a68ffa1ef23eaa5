/*
 * Public static, parameterless delegate fields for next-round, enemy-goal and player-goal match
 * events.
 */
using UnityEngine;

public class WCManager : MonoBehaviour
{
    public delegate void MatchEvent();

    public static MatchEvent NextRoundGame;
    public static MatchEvent ScoreGoalEnemy;
    public static MatchEvent ScoreGoalPlayer;
}
