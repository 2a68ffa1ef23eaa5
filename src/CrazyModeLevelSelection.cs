/*
 * Runs the crazy-mode level selection screen. On start it either resumes a run in progress by
 * going straight to the level carousel, or resets the run state and waits for the team chooser to
 * report that its choices are done. The carousel builds one preview per config from ServiceXML and
 * scrolls to the level taken from the saved stage. As the user scrolls, it swaps the field
 * background and enables Confirm only on that saved level. Settings, main menu, the remove-ads
 * purchase and the Escape key are wired up too. Handlers are attached in OnEnable and removed in
 * OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Fabric.Crashlytics;

public class CrazyModeLevelSelection : MonoBehaviour
{
    [SerializeField] GameObject levelSelectionPanel;
    [SerializeField] GameObject teamSelectionPanel;

    [SerializeField] Button settingsBtn;
    [SerializeField] TextMeshProUGUI coinsTxt;
    [SerializeField] Button confirmBtn;
    [SerializeField] Button mainMenuBtn;

    [SerializeField] Transform previewParent;
    [SerializeField] GameObject levelPreviewPrefab;

    [SerializeField] Button removeAdsBtn;
    [SerializeField] PopUpUI popUp;
    [SerializeField] RateUs rateUs;

    [SerializeField] GameObject settingsPanel;
    [SerializeField] GameObject rateUsPanel;
    [SerializeField] GameObject popUpPanel;

    [Header("Field Background")]
    [SerializeField] Image backgroundImage;
    [SerializeField] List<Sprite> fieldSprites = new List<Sprite>();

    /// <summary>
    /// Share of the normalized horizontal scroll range that one level covers, set to 1/count in
    /// InitLevelSelection; 4 configs give 0.25.
    /// </summary>
    float scrollValuePerLevel;
    /// <summary>
    /// Level currently shown; it starts at levelStage / 3, so each level spans three stages.
    /// </summary>
    int currentLevelIndex;
    List<CCConfig> ccConfigs;

    private void OnEnable()
    {
        UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;

        settingsBtn.onClick.AddListener(ShowSettings);
        mainMenuBtn.onClick.AddListener(ReturnToMainMenu);
        confirmBtn.onClick.AddListener(ConfirmMatch);
        // The ChooseTeam component is found on a parent of the team panel, and its callback is the
        // only route from a fresh team choice into level selection.
        teamSelectionPanel.transform.GetComponentInParent<ChooseTeam>().ChoisesDoneCallback += TeamSelected;

        IAPManager.NoAdsPurch += RemoveNoAdsBtn;
        IAPManager.PurchErr += RemoveAddsErr;
        removeAdsBtn.onClick.AddListener(RemoveAdds);
    }
    private void OnDisable()
    {
        UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;

        settingsBtn.onClick.RemoveAllListeners();
        mainMenuBtn.onClick.RemoveAllListeners();
        confirmBtn.onClick.RemoveAllListeners();
        teamSelectionPanel.transform.GetComponentInParent<ChooseTeam>().ChoisesDoneCallback -= TeamSelected;
        removeAdsBtn.onClick.RemoveAllListeners();
        IAPManager.NoAdsPurch -= RemoveNoAdsBtn;
        IAPManager.PurchErr -= RemoveAddsErr;
    }

    void Start()
    {
        Time.timeScale = 1f;
        // A resumed run skips team choice. Otherwise the team id, the stage and the
        // LastAnimatedStar pref are cleared so a new run starts at stage 0.
        if (MainRoot.Instance.userConfig.isCrazyModeInProgress == true)
        {
            teamSelectionPanel.SetActive(false);
            InitLevelSelection();
        }
        else
        {
            MainRoot.Instance.userConfig.ccPlayerTeamId = null;
            MainRoot.Instance.userConfig.levelStage = 0;
            PlayerPrefs.SetInt("LastAnimatedStar", 0);
        }
        RenderSoftCurrency();

        if (PlayerPrefs.GetInt("ads_removed") == 1)
        {
            removeAdsBtn.gameObject.SetActive(false);
        }

        // Rate-us opens only when it is ready, not opted out, and no cup reward is pending; the
        // ready flag is then cleared so it opens once per readiness.
        if (MainRoot.Instance.userConfig.rateUsIsReady == true && MainRoot.Instance.userConfig.stopShowingRateUs == false && MainRoot.Instance.userConfig.ccRewardisReady==false)
        {
            rateUs.OpenPanel();
            MainRoot.Instance.userConfig.rateUsIsReady = false;
        }
        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Menu", "CCMenu");
        Crashlytics.Log("cc_menu");
    }

    void TeamSelected()
    {
        // Setting the flag makes later visits to this screen take the resume branch in Start.
        MainRoot.Instance.userConfig.isCrazyModeInProgress = true;
        teamSelectionPanel.SetActive(false);
        InitLevelSelection();
    }

    void InitLevelSelection()
    {
        ccConfigs = ServiceXML.Instance.GetAllCCConfigs();
        for (int i = 0; i < ccConfigs.Count; i++)
        {
            var levelPreview = Instantiate(levelPreviewPrefab, previewParent);
            levelPreview.GetComponent<CrazyModeLevelPreview>().InitCrazyLevelPreview(i);
        }

        // Integer division, so stage 7 gives level 2.
        currentLevelIndex = MainRoot.Instance.userConfig.levelStage / 3;
        scrollValuePerLevel = 1.0f / ccConfigs.Count;

        StartCoroutine(MoveScrollToDefaultPosition());
    }

    IEnumerator MoveScrollToDefaultPosition()
    {
        // Waits for the end of the frame in which the previews were instantiated before moving the
        // content.
        yield return new WaitForEndOfFrame();
        // Each level is offset by 1100 units, so level 2 puts the content at x = -2200.
        previewParent.GetComponent<RectTransform>().SetAnchoredX(-1100f * currentLevelIndex);
        SetBackgroundImage(currentLevelIndex);
    }

    public void OnLevelPreviewScrollValueChanged(Vector2 value)
    {
        // With 4 levels, x = 0.6 gives floor(2.4) = 2. At x = 1.0 the result is 4, so it is
        // clamped to 3.
        int levelNumber = Mathf.FloorToInt(value.x / scrollValuePerLevel);
        if (levelNumber < 0) { levelNumber = 0; };
        if (levelNumber > ccConfigs.Count - 1) { levelNumber = ccConfigs.Count - 1; };

        // The background fades in again only when the level actually changes.
        if (levelNumber != currentLevelIndex)
        {
            SetBackgroundImage(levelNumber);
            currentLevelIndex = levelNumber;
        }

        // Other levels can be viewed, but only the level matching the saved stage can be started.
        if (currentLevelIndex == MainRoot.Instance.userConfig.levelStage / 3)
        {
            confirmBtn.interactable = true;
        }
        else
        {
            confirmBtn.interactable = false;
        }
    }

    void ShowSettings()
    {
        settingsPanel.SetActive(true);
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    void RenderSoftCurrency()
    {
        coinsTxt.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }

    void ConfirmMatch()
    {
        Preloader.Instance.LoadNewScene("CrazyCup");
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("CrazyCup", "CrazyCup");
        Crashlytics.Log("start_cc");
        ServiceIronSource.Instance.CallDestroyBanner();
    }

    void ReturnToMainMenu()
    {
        Preloader.Instance.LoadNewScene("Menu");
        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        Crashlytics.Log("quit_crazy_cup_to_menu");
    }

    void SetBackgroundImage(int levelNumber)
    {
        // A level with no matching sprite keeps the previous sprite but still runs the fade.
        if (levelNumber < fieldSprites.Count)
        {
            backgroundImage.sprite = fieldSprites[levelNumber];
        }
        // Starts as a grey tint at 153/255 alpha, then DOFade tweens the alpha to 1 over half a
        // second while the grey stays.
        backgroundImage.color = new Color32(200, 200, 200, 153);
        backgroundImage.DOFade(1f, 0.5f);
    }

    void RemoveAdds()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        IAPManager.Instance.BuyNoAdds();
        ServiceFirebaseAnalytics.Instance.LogRemoveAdsClicked("cc_menu");
        ServiceGameAnalytics.Instance.LogRemoveAdsClicked("cc_menu");
    }

    void RemoveNoAdsBtn()
    {
        removeAdsBtn.gameObject.SetActive(false);
    }

    void RemoveAddsErr()
    {
        // A purchase error shows the localized CheckInternet message.
        popUp.Open(Lean.Localization.LeanLocalization.GetTranslationText("CheckInternet"), null);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HardWareBtn();
        }
    }
    private void HardWareBtn()
    {
        // Escape leaves for the menu only when no panel is open; otherwise it closes all three
        // panels and stays on this screen.
        if (settingsPanel.activeSelf == false && popUpPanel.activeSelf == false && rateUsPanel.activeSelf == false)
        {
            Preloader.Instance.LoadNewScene("Menu");
        }
        else
        {
            settingsPanel.SetActive(false);
            popUp.Close();
            rateUsPanel.SetActive(false);
        }
    }
}
