/*
 * Runs the main menu scene. It routes buttons to scene loads for each game mode, to the
 * customization and settings panels, to platform achievements and leaderboards, and to the no-ads
 * purchase. Mode progress is read from and written to MainRoot.Instance.userConfig. The world cup
 * and crazy cup loaders either start fresh or show a shared continue panel, and they rebind its
 * two buttons to their own mode each time. Event subscriptions made in OnEnable are released in
 * OnDisable. Escape closes any open panel, or asks to quit when none is open.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using TMPro;
using DG.Tweening;
using Firebase.Analytics;
using Fabric.Crashlytics;
using Facebook.Unity;

public class MainMenu : MonoBehaviour
{
    [Header("---Main UI---")]
    [SerializeField] private Button playBtn;
    [SerializeField] private Button customizationBtn;
    [SerializeField] private Button customizationCloseBtn;
    [SerializeField] private Button settingsBtn;
    [SerializeField] private Button achievementsBtn;
    [SerializeField] private Button leaderboardBtn;
    [SerializeField] private Button worldCupBtn;
    [SerializeField] private Button endlessBtn;
    [SerializeField] private Button zombieBtn;
    [SerializeField] private Button crazyBtn;
    [SerializeField] private Button removeAdsBtn;

    [Header("---Main Panels---")]
    [SerializeField] private GameObject mainMenu;
    [SerializeField] private GameObject customizationPanel;
    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private GameObject freeGiftPanel;
    [SerializeField] private GameObject popupPanel;

    [Header("---Main GUI---")]
    [SerializeField] private TextMeshProUGUI softCurrencyTxt;
    [SerializeField] private PopUpUI popUp;
    [SerializeField] private Button continueBtn;
    [SerializeField] private Button newGameBtn;
    [SerializeField] private GameObject continuePanel;    
    


    void Start()
    {
        // Time.timeScale is global and persists across scene loads, so it is restored to normal
        // speed here.
        Time.timeScale = 1.0f;

        // Endless pulse loops forever and is tagged with the button's instance id so OnDisable can
        // kill it by that id; the play-button pulse below has no id and is not killed there.
        endlessBtn.GetComponent<RectTransform>().DOPunchScale(0.05f * Vector3.one, 1f,1).SetLoops(-1).SetId(endlessBtn.GetInstanceID());
        playBtn.transform.GetChild(0).GetComponent<RectTransform>().DOPunchScale(0.05f * Vector3.one, 0.8f,1).SetLoops(-1).SetEase(Ease.InBounce);

        RenderSoftCurrency();
        // One-shot flag: it is cleared before the panel opens, so customization opens only on this
        // load.
        if (MainRoot.Instance.isOpenCustomize)
        {
            MainRoot.Instance.isOpenCustomize = false;
            OpenCusomizationPanel();
        }

        // The banner shows only when the ads rate is above 1; the same threshold gates the
        // interstitial in LoadEndlessGame.
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
        {
            ServiceIronSource.Instance.CallDisplayBanner();
        }

    }

    private void Update()
    {
        // On Android the back button arrives as KeyCode.Escape.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            HardWareBtn();
        }
    }

    private void OnEnable()
    {
        UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;
        playBtn.onClick.AddListener(LoadEndlessGame);
        endlessBtn.onClick.AddListener(LoadEndlessGame);
        zombieBtn.onClick.AddListener(LoadZombieGame);
        customizationBtn.onClick.AddListener(OpenCusomizationPanel);
        customizationCloseBtn.onClick.AddListener(CloseCustomizationPanel);
        settingsBtn.onClick.AddListener(OpenSettings);
        achievementsBtn.onClick.AddListener(ToAchievements);
        leaderboardBtn.onClick.AddListener(ToLeaderboard);
        worldCupBtn.onClick.AddListener(LoadWorldCupGame);
        crazyBtn.onClick.AddListener(LoadCrazyGame);
        removeAdsBtn.onClick.AddListener(RemoveAdds);

        IAPManager.NoAdsPurch +=  RemoveNoAdsBtn;
        IAPManager.PurchErr += RemoveAddsErr;

        // The button is only ever shown here; a missing key reads as 0, so it appears by default.
        // RemoveNoAdsBtn hides it once a purchase succeeds.
        if (PlayerPrefs.GetInt("ads_removed") != 1)
        {
            removeAdsBtn.gameObject.SetActive(true);
        }
    }
    

    private void OnDisable()
    {
        playBtn.onClick.RemoveAllListeners();
        worldCupBtn.onClick.RemoveAllListeners();
        customizationBtn.onClick.RemoveAllListeners();
        customizationCloseBtn.onClick.RemoveAllListeners();
        settingsBtn.onClick.RemoveAllListeners();
        achievementsBtn.onClick.RemoveAllListeners();
        leaderboardBtn.onClick.RemoveAllListeners();
        // continueBtn and newGameBtn get their listeners from the mode loaders rather than from
        // OnEnable, but they are cleared here as well.
        continueBtn.onClick.RemoveAllListeners();
        newGameBtn.onClick.RemoveAllListeners();
        endlessBtn.onClick.RemoveAllListeners();
        zombieBtn.onClick.RemoveAllListeners();
        crazyBtn.onClick.RemoveAllListeners();

        UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;
        removeAdsBtn.onClick.RemoveAllListeners();
        IAPManager.NoAdsPurch -= RemoveNoAdsBtn;
        IAPManager.PurchErr -= RemoveAddsErr;

        // Kills only the tween tagged in Start with this id.
        DOTween.Kill(endlessBtn.GetInstanceID());


    }

    void LoadZombieGame()
    {
        Preloader.Instance.LoadNewScene("Zombie");
        FirebaseAnalytics.SetCurrentScreen("Zombie", "Zombie");
        Crashlytics.Log("start_zombie");

        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        ServiceIronSource.Instance.CallDestroyBanner();
    }

    void LoadEndlessGame()
    {
        // Endless progress is reset before every endless start, so no run is ever resumed.
        MainRoot.Instance.userConfig.neLevel = 0;
        MainRoot.Instance.userConfig.nePartsPassed = 0;
        MainRoot.Instance.userConfig.neIsAdWatched = false;
        MainRoot.Instance.userConfig.neAreCoinsSpend = false;

        Preloader.Instance.LoadNewScene("NewEndless");
        FirebaseAnalytics.SetCurrentScreen("Endless", "Endless");
        Crashlytics.Log("start_endless");

        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        ServiceIronSource.Instance.CallDestroyBanner();

        // The interstitial is requested after the scene load has been started.
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
        {
            ServiceIronSource.Instance.CallShowInterstitial();
        }

    }

    void LoadWorldCupGame()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);

        // The fresh-start path is taken only when no cup is in progress and no reward is pending;
        // otherwise the player chooses between continuing and starting over.
        if (!MainRoot.Instance.userConfig.isWorldCupInProgress && !MainRoot.Instance.userConfig.wcRewardIsReady)
        {
            if (MainRoot.Instance.userConfig.wcPlayerTeamId == null)                                              //записываем команду игрока в завсимости от сэлекта ее в гараже.
            {
                MainRoot.Instance.userConfig.wcPlayerTeamId = MainRoot.Instance.userConfig.currentPlayerTeam;
            }
            // Stage 0 sends the Table scene to the first round.
            MainRoot.Instance.userConfig.wcStage = 0;

            Preloader.Instance.LoadNewScene("Table");
            FirebaseAnalytics.SetCurrentScreen("Table", "Table");
            Crashlytics.Log("start_wc");
        }
        else
        {
            continuePanel.SetActive(true);
            continueBtn.gameObject.SetActive(true);
        }

        // Both buttons are cleared and rebound on either branch. LoadCrazyGame rebinds the same
        // two buttons for its own mode, so whichever loader ran last decides what they do.
        continueBtn.onClick.RemoveAllListeners();
        newGameBtn.onClick.RemoveAllListeners();

        continueBtn.onClick.AddListener(LoadContinueWCGame);
        newGameBtn.onClick.AddListener(StartNewWCGame);
    }

    void LoadContinueWCGame()
    {
        Preloader.Instance.LoadNewScene("Table");
        FirebaseAnalytics.SetCurrentScreen("Table", "Table");
        Crashlytics.Log("continue_wc");
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    void StartNewWCGame()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);

        // When there is progress to lose, the reset runs only inside the confirmation callback. It
        // clears the flags and stage and restores the saved match state, with the timer at 60 and
        // both scores at 0, before loading Table.
        if (MainRoot.Instance.userConfig.wcRewardIsReady || MainRoot.Instance.userConfig.isWorldCupInProgress)
        {
            popUp.OpenQuestion(LeanLocalization.GetTranslationText("WCProgress lost"), () =>
            {
                if (MainRoot.Instance.userConfig.wcPlayerTeamId == null)                                      
                {
                    MainRoot.Instance.userConfig.wcPlayerTeamId = MainRoot.Instance.userConfig.currentPlayerTeam;
                    Debug.Log(MainRoot.Instance.userConfig.wcPlayerTeamId);
                }
                MainRoot.Instance.userConfig.isWorldCupInProgress = false;
                MainRoot.Instance.userConfig.wcRewardIsReady = false;
                MainRoot.Instance.userConfig.wcStage = 0;

                MainRoot.Instance.userConfig.saveTimeWC = 60.0f;
                MainRoot.Instance.userConfig.saveScorePlayerWC = 0;
                MainRoot.Instance.userConfig.saveScoreEnemyWC = 0;
                MainRoot.Instance.userConfig.isSaveWatchADSWC = false;
                MainRoot.Instance.userConfig.isSaveLastRoundWC = false;

                Preloader.Instance.LoadNewScene("Table");
                FirebaseAnalytics.SetCurrentScreen("Table", "Table");
                Crashlytics.Log("start_wc");
            });
        }
        else
        {
            // Nothing to lose: no prompt is shown, and only the flags and stage are reset; the
            // saved match fields are left as they are.
            if (MainRoot.Instance.userConfig.wcPlayerTeamId == null)                                 
            {
                MainRoot.Instance.userConfig.wcPlayerTeamId = MainRoot.Instance.userConfig.currentPlayerTeam;
                Debug.Log(MainRoot.Instance.userConfig.wcPlayerTeamId);
            }
            MainRoot.Instance.userConfig.isWorldCupInProgress = false;
            MainRoot.Instance.userConfig.wcRewardIsReady = false;
            MainRoot.Instance.userConfig.wcStage = 0;
            Preloader.Instance.LoadNewScene("Table");
            FirebaseAnalytics.SetCurrentScreen("Table", "Table");
            Crashlytics.Log("start_wc");
        }

    }

    void LoadCrazyGame()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);

        if (!MainRoot.Instance.userConfig.ccRewardisReady && !MainRoot.Instance.userConfig.isCrazyModeInProgress)
        {
            MainRoot.Instance.userConfig.isCrazyModeInProgress = false;
            MainRoot.Instance.userConfig.ccRewardisReady = false;

            // Crazy cup loads its own menu scene instead of a table.
            Preloader.Instance.LoadNewScene("CrazyCupMenu");
        }
        else
        {
            continuePanel.SetActive(true);
            continueBtn.gameObject.SetActive(true);

            
        }
        continueBtn.onClick.RemoveAllListeners();
        newGameBtn.onClick.RemoveAllListeners();

        continueBtn.onClick.AddListener(ContinueCrazyGame);
        newGameBtn.onClick.AddListener(StartNewCrazyGame);
    }

    void StartNewCrazyGame()
    {
        // Same confirm-then-reset pattern as StartNewWCGame, with the saved timer back to 60 and
        // the scores zeroed. Here the click sound plays only after a scene load starts, so
        // cancelling the prompt plays no sound.
        if (MainRoot.Instance.userConfig.ccRewardisReady || MainRoot.Instance.userConfig.isCrazyModeInProgress)
        {
            popUp.OpenQuestion(LeanLocalization.GetTranslationText("CCProgress lost"), () =>
            {
                MainRoot.Instance.userConfig.isCrazyModeInProgress = false;
                MainRoot.Instance.userConfig.ccRewardisReady = false;
                MainRoot.Instance.userConfig.saveTimeCC = 60;
                MainRoot.Instance.userConfig.saveScoreEnemyCC = 0;
                MainRoot.Instance.userConfig.saveScorePlayerCC = 0;
                MainRoot.Instance.userConfig.isSaveRewardADSCC = false;
                MainRoot.Instance.userConfig.isSaveSoftCurrencyCC = false;
                MainRoot.Instance.userConfig.isSaveLastRoundCC = false;

                Preloader.Instance.LoadNewScene("CrazyCupMenu");
                AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
            });
        }
        else
        {
            MainRoot.Instance.userConfig.isCrazyModeInProgress = false;
            MainRoot.Instance.userConfig.ccRewardisReady = false;

            Preloader.Instance.LoadNewScene("CrazyCupMenu");
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        }
    }

    void ContinueCrazyGame()
    {
        Preloader.Instance.LoadNewScene("CrazyCupMenu");
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    /// <summary>
    /// Swaps the main menu for the customization panel; CloseCustomizationPanel reverses the swap.
    /// </summary>
    void OpenCusomizationPanel()
    {
        customizationPanel.SetActive(true);
        mainMenu.SetActive(false);
        FirebaseAnalytics.SetCurrentScreen("Customize", "Menu");
        Crashlytics.Log("panel_customize_open");
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    void CloseCustomizationPanel()
    {
        customizationPanel.SetActive(false);
        mainMenu.SetActive(true);
        FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
        Crashlytics.Log("panel_customize_close");
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    void OpenSettings()
    {
        settingsPanel.SetActive(true);
        FirebaseAnalytics.SetCurrentScreen("Settings", "Menu");
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        Crashlytics.Log("panel_settings_open");
    }

    /// <summary>
    /// The purchase result arrives later through IAPManager events: NoAdsPurch hides the button,
    /// and PurchErr shows a connection message.
    /// </summary>
    void RemoveAdds()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        IAPManager.Instance.BuyNoAdds();
        ServiceFirebaseAnalytics.Instance.LogRemoveAdsClicked("main_menu");
        ServiceGameAnalytics.Instance.LogRemoveAdsClicked("main_menu");

    }

    void RemoveNoAdsBtn()
    {
        removeAdsBtn.gameObject.SetActive(false);
    }

    void RemoveAddsErr()
    {
        popUp.Open(LeanLocalization.GetTranslationText("CheckInternet"));
    }

    void ToAchievements()
    {
        // Without a signed-in platform user, a login prompt is shown instead of the native UI.
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            popUp.Open(LeanLocalization.GetTranslationText("GooglePlayLogin"));
        }
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    void ToLeaderboard()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            popUp.Open(LeanLocalization.GetTranslationText("GooglePlayLogin"));
        }
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    private void RenderSoftCurrency()
    {
        // Called from Start and again each time UserConfig raises OnSoftCurrencyAmountChanged.
        softCurrencyTxt.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }

    public void HardWareBtn()
    {
        // With none of the five panels active, back asks to quit. Otherwise every panel is closed
        // at once and the main menu is shown, whichever panel was actually open.
        if (!customizationPanel.activeSelf && !settingsPanel.activeSelf && !freeGiftPanel.activeSelf && !popupPanel.activeSelf && !continuePanel.activeSelf)
        {
            ApplicationQuit();
        }
        else
        {
            customizationPanel.SetActive(false);
            mainMenu.SetActive(true);
            settingsPanel.SetActive(false);
            // Child index 2 of the settings panel is hidden by position, so reordering its
            // children changes what gets closed.
            settingsPanel.transform.GetChild(2).gameObject.SetActive(false);
            freeGiftPanel.SetActive(false);
            popUp.Close();
            continuePanel.SetActive(false);
        }       
    }

    void ApplicationQuit()
    {
        // The application quits only if the player confirms in the popup.
        popUp.OpenQuestion(LeanLocalization.GetTranslationText("QuitTheGame"), () => 
        {
            Debug.Log("Application Quit");
            Application.Quit();
        });

    }




}
