/*
 * Holds the player's coins, owned and selected items, progress in each mode and sound settings,
 * and raises an event when the coin count changes. The constructor reads ServiceXML.Instance, so
 * creating it loads the item data first. That data must list at least one team, one ball and one
 * field, or the index 0 reads fail.
 */
using System.Collections.Generic;

/// <summary>
/// The player's progress and choices. The first team, ball and field of the data are owned from
/// the start; World Cup and Crazy Cup choices start empty.
/// </summary>
public class UserConfig
{
    public delegate void SoftCurrencyAmountChanged();
    public static SoftCurrencyAmountChanged OnSoftCurrencyAmountChanged;

    private int _softCurrency = 300;
    public int softCurrency
    {
        get { return _softCurrency; }
        set
        {
            // Setting the same amount raises no event, so listeners only hear of real changes.
            if (value != _softCurrency)
            {
                _softCurrency = value;
                OnSoftCurrencyAmountChanged?.Invoke();
            }
        }
    }
    public int customizationAdsWatched;

    public string currentPlayerTeam;
    public string currentBall;
    public string currentField;
    public List<string> purchasedTeams;
    public List<string> purchasedBalls;
    public List<string> purchasedFields;

    public string wcPlayerTeamId;
    public string wcEnemyTeamId;
    public string currentBallWC;
    public string currentFieldWC;
    public bool isWorldCupInProgress;
    public bool wcRewardIsReady;
    public int wcStage;
    public float saveTimeWC = 60.0f;
    public int saveScorePlayerWC;
    public int saveScoreEnemyWC;
    public bool isSaveWatchADSWC;
    public bool isSaveLastRoundWC;

    public string ccPlayerTeamId;
    public bool isCrazyModeInProgress;
    public bool ccRewardisReady;
    /// <summary>
    /// Counts the Crazy Cup stages passed. CrazyModeLevelPreview lights star s of level L when this
    /// value exceeds L*3+s; for example, 4 lights level 1's first star only.
    /// </summary>
    public int levelStage;
    public int saveTimeCC = 60;
    public int saveScorePlayerCC;
    public int saveScoreEnemyCC;
    public bool isSaveRewardADSCC;
    public bool isSaveSoftCurrencyCC;
    public bool isSaveLastRoundCC;
    public bool rateUsIsReady;
    public bool stopShowingRateUs;

    public int neLevel;
    /// <summary>
    /// Goes up by one for each NewEndless goal scored outside the tutorial and before game over.
    /// </summary>
    public int nePartsPassed;
    public bool neIsAdWatched;
    public bool neAreCoinsSpend;
    public int lastWave;

    public bool isMusic = true;
    public bool isSound = true;

    public UserConfig()
    {
        currentPlayerTeam = ServiceXML.Instance.teams[0].id;
        currentBall = ServiceXML.Instance.balls[0].id;
        currentField = ServiceXML.Instance.fields[0].id;
        purchasedTeams = new List<string> { currentPlayerTeam };
        purchasedBalls = new List<string> { currentBall };
        purchasedFields = new List<string> { currentField };
    }
}
