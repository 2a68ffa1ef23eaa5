/*
 * Runs the customization screen, where the player picks a team, ball and field, unlocks locked
 * items with coins, rewarded-ad progress or a real-money pack, and then hands control back through
 * ChoisesDoneCallback. Start fills four preview strips from the XML catalogue and the sprite
 * service, builds the page list for the current scene and shows the first page. The scroll
 * handlers move the enlarged selection and redraw the price badges, while ChangePage and the two
 * team-tab switches rebind the shared confirm button to the matching Confirm…Choice method.
 * Confirming an owned item calls Confirm, which stores the id in the user config and moves to the
 * next page. Ad rewards, random purchases and pack purchases update the ownership lists and
 * recolour strip children, which they find by id.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using DG.Tweening;
using System.Collections;
using System.Linq;
using System.IO;
using System;

/// <summary>
/// Selection state lives in currentPage and the four current*Index fields. Every handler reads
/// them, so they must stay in step with the enlarged child of each strip and with the confirm
/// button's single bound listener.
/// </summary>
public class ChooseTeam : MonoBehaviour 
{
    /// <summary>
    /// Signature of the callback fired by Choose when the flow ends. It takes no arguments, so
    /// listeners read the chosen ids from the user config, where Confirm has already written them.
    /// </summary>
    public delegate void ChoisesDone();

    [SerializeField] GameObject panel;
    [SerializeField] PopUpUI popUp;

    [Header("Team page")]
    [SerializeField] GameObject teamPage;
    /// <summary>
    /// Content transforms of the two team strips. Their children are the instantiated previews, one
    /// per visible item, each named by its item id so that Transform.Find(id) can reach it later.
    /// </summary>
    [SerializeField] Transform teamWCPreviewScroll;
    [SerializeField] Transform teamCrazyPreviewScroll;
    /// <summary>
    /// One prefab serves both team strips.
    /// </summary>
    [SerializeField] GameObject teamPreviewPrefab;
    [SerializeField] TextMeshProUGUI teamNameTXT;
    [SerializeField] Button worldCupBTN;
    [SerializeField] Button crazyBTN;
    /// <summary>
    /// Tab content panels. Their activeSelf tells Confirm, BuyRandom, the ad callback and
    /// ChangePage which team list is in use, so the panel state carries meaning beyond what is on
    /// screen.
    /// </summary>
    [SerializeField] GameObject worldCupPanel;
    [SerializeField] GameObject crazyPanel;

    [Header("Ball page")]
    [SerializeField] GameObject ballPage;
    [SerializeField] Transform ballPreviewScroll;
    [SerializeField] GameObject ballPreviewPrefab;
    [SerializeField] TextMeshProUGUI ballNameTXT;

    [Header("Field page")]
    [SerializeField] GameObject fieldPage;
    [SerializeField] Transform fieldPreviewScroll;
    [SerializeField] GameObject fieldPreviewPrefab;
    [SerializeField] TextMeshProUGUI fieldNameTXT;

    [Header("Random Purchase Panel")]
    [SerializeField] GameObject randomPurchasePanel;
    /// <summary>
    /// Holds the fixed pool of preview images that the random spin reuses. The number of children
    /// sets how many previews can be in motion at once, independent of how many candidates there
    /// are.
    /// </summary>
    [SerializeField] Transform randomScrollParent;

    [Header("Confirm page")]
    [SerializeField] GameObject confirmPage;
    [SerializeField] Image teamCofirmImg;
    [SerializeField] TextMeshProUGUI teamCofirmTxt;
    [SerializeField] Image fieldCofirmImg;
    [SerializeField] TextMeshProUGUI fieldCofirmTxt;
    [SerializeField] Image ballCofirmImg;
    [SerializeField] TextMeshProUGUI ballCofirmTxt;

    [Header("Bottom buttons")]
    [SerializeField] Button editChoiseBTN;
    [SerializeField] Button confirmChoiceBTN;
    [SerializeField] Button adBtn;
    [SerializeField] GameObject adLoading;
    [SerializeField] Button randomBtn;
    [SerializeField] Button homeBtn;
    [SerializeField] Button shareBtn;
    /// <summary>
    /// When this texture is assigned in the inspector it is shared as is. When it is empty,
    /// TakeSSAndShare fills it with a capture of the screen and keeps that capture for later
    /// shares.
    /// </summary>
    [SerializeField] Texture2D screenshot;
    [Space]
    [SerializeField] Sprite confirmBtnPurchasedState;
    [SerializeField] Sprite confirmBtnNotPurchasedState;
    /// <summary>
    /// Used only on the confirm page, where the button ends the flow instead of buying or saving.
    /// </summary>
    [SerializeField] Sprite confirmBigBtnSPR;
    /// <summary>
    /// Price badges. The coin badge shows a price, the ad badge shows watched/needed progress, and
    /// the money badge opens the pack offer on confirm.
    /// </summary>
    [SerializeField] GameObject buttonForCoins;
    [SerializeField] TextMeshProUGUI buttonForCoinsTxt;
    [SerializeField] GameObject buttonForAdd;
    [SerializeField] TextMeshProUGUI buttonForAddTxt;
    /// <summary>
    /// Children of the ad badge, toggled by AdLoadedCallback and AdLoading so that it shows either
    /// a ready state or a loading state.
    /// </summary>
    [SerializeField] GameObject buttonForAddAvailable;
    [SerializeField] GameObject buttonForAddLoading;
    [SerializeField] GameObject buttonForMoney;

    [Header("Other UI elements")]
    [SerializeField] Button settingsBtn;
    [SerializeField] GameObject settingsPanel;
    [SerializeField] TextMeshProUGUI softCurrencyTxt;

    [Header("Scroll transforms to move when banner is active")]
    [SerializeField] Transform wCTeamsTransform;
    [SerializeField] Transform crazyTeamsTransform;
    [SerializeField] Transform ballsTransform;
    [SerializeField] Transform fieldsTransform;

    [Header("Packs")]
    [SerializeField] Button packBTN;
    [SerializeField] GameObject packPanel;
    [SerializeField] TextMeshProUGUI packBtnTXT;
    [SerializeField] Button packPanelBuyBTN;
    [SerializeField] TextMeshProUGUI packPanelBuyBtnTXT;
    [SerializeField] Button packPanelCancelBTN;

    /// <summary>
    /// Page now on screen. ChangePage, AdLoadedCallback, BuyRandom and the ad-skin callback compare
    /// it to decide which catalogue a button acts on.
    /// </summary>
    ChooseTeamPage currentPage;

    /// <summary>
    /// Read once in Start. "Table" gives the four-page flow that writes the World Cup ids, and
    /// "CrazyCupMenu" gives a team-only flow that writes ccPlayerTeamId.
    /// </summary>
    string currentScene;
    
    /// <summary>
    /// Ordered page sequence. Confirm advances through it by position, so the order here is the
    /// order the player sees.
    /// </summary>
    List<ChooseTeamPage> pages;

    /// <summary>
    /// Coloured and black-and-white previews for each catalogue. A sprite is matched to an item
    /// when the sprite's name equals the item id; coloured sprites mark owned items and BW sprites
    /// mark locked ones.
    /// </summary>
    List<Sprite> teamColoredPreviewList;
    List<Sprite> teamBWPreviewList;
    List<Sprite> teamCrazyColoredPreviewList;
    List<Sprite> teamCrazyBWPreviewList;
    List<Sprite> ballColoredPreviewList;
    List<Sprite> ballBWPreviewList;
    List<Sprite> fieldColoredPreviewList;
    List<Sprite> fieldBWPreviewList;

    /// <summary>
    /// Index of the enlarged child in each strip. The same index is also used directly into the
    /// matching XML list, so strip order must match list order.
    /// </summary>
    int currentTeamIndex;
    int currentCrazyTeamIndex;
    int currentBallIndex;
    int currentFieldIndex;

    /// <summary>
    /// Width of one strip item in normalized scroll units, set by the Fill methods to 1 / number of
    /// strip children. For example, 4 children give 0.25, so a scroll x of 0.6 selects floor(2.4) =
    /// 2.
    /// </summary>
    float scrollValuePerTeam;
    float scrollValuePerCrazyTeam;
    float scrollValuePerBall;
    float scrollValuePerField;

    /// <summary>
    /// Half-alpha white used to dim the inactive team tab; the active tab gets plain white.
    /// </summary>
    Color tintColor = new Color(1, 1, 1, 0.5f);
    Color whiteColor = Color.white;

    Vector3 oneVector = Vector3.one;
    Vector3 bannerUpVector100 = Vector3.up * 100f;
    Vector3 bannerUpVector50 = Vector3.up * 50.0f;

    /// <summary>
    /// Fixed coin cost of a random unlock for each section. BuyRandom uses the same key to pick the
    /// analytics and achievement branch and passes it to the spin coroutine as the section name.
    /// </summary>
    readonly Dictionary<string, int> RandomPurchasePrice = new Dictionary<string, int>
    {
        {"WCteam", 200},
        {"crazyteam", 500},
        {"ball", 500},
        {"field", 1500}
    };

    /// <summary>
    /// Invoked by Choose. It is null-checked, so the flow still closes the panel when nothing is
    /// subscribed.
    /// </summary>
    public ChoisesDone ChoisesDoneCallback;

    /// <summary>
    /// Wires buttons and service callbacks each time the object is enabled. OnDisable removes every
    /// one of these, so enable/disable cycles don't stack duplicate handlers.
    /// </summary>
    void OnEnable()
    {
        settingsBtn.onClick.AddListener(OpenSettings);
        // This is a static event, so it must be removed in OnDisable, or a disabled or destroyed
        // instance would keep receiving balance updates.
        UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;

        homeBtn.onClick.AddListener(ReturnToMainMenu);
        adBtn.onClick.AddListener(WatchAd);
        randomBtn.onClick.AddListener(BuyRandom);
        shareBtn.onClick.AddListener(ShareScreenshotWithText);

        worldCupBTN.onClick.AddListener(SwitchToWorldCupteams);
        crazyBTN.onClick.AddListener(SwitchToCrazyTeams);

        // Edit on the confirm page restarts at the first page. Earlier choices stay stored in the
        // user config, and the strip indices keep their positions.
        editChoiseBTN.onClick.AddListener(() => 
        {
            currentPage = pages[0];
            ChangePage();
        });
                                                       
        // Rewarded-video readiness drives the ad button and the ad badge between their available
        // and loading states.
        ServiceIronSource.Instance.AddRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.AddRewardedVideoLoadingCallback(AdLoading);

        // Raised after a successful real-money pack purchase; PackPurchaised then unlocks the
        // pack's teams on screen.
        IAPManager.NinjaPackPurch += PackPurchaised;
        packPanelCancelBTN.onClick.AddListener(() => 
        {
            packPanel.SetActive(false);
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        });
    }

    /// <summary>
    /// RemoveAllListeners also clears listeners set outside OnEnable, such as the confirm and pack
    /// bindings. ChangePage, the tab switches and InitPacks bind those again when they run.
    /// </summary>
    void OnDisable()
    {
        settingsBtn.onClick.RemoveAllListeners();
        UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;

        homeBtn.onClick.RemoveAllListeners();
        adBtn.onClick.RemoveAllListeners();
        randomBtn.onClick.RemoveAllListeners();
        shareBtn.onClick.RemoveAllListeners();

        confirmChoiceBTN.onClick.RemoveAllListeners();

        worldCupBTN.onClick.RemoveAllListeners();
        crazyBTN.onClick.RemoveAllListeners();
        editChoiseBTN.onClick.RemoveAllListeners();
        
        // Removal passes the same method groups that were added, and delegates built from the same
        // method on the same instance compare equal, so these unregister the earlier additions.
        ServiceIronSource.Instance.RemoveRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.RemoveRewardedVideoLoadingCallback(AdLoading);
        
        packBTN.onClick.RemoveAllListeners();
        IAPManager.NinjaPackPurch -= PackPurchaised;
            packPanelCancelBTN.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Unity runs Start after OnEnable, so the buttons are already wired when the first page is
    /// shown here.
    /// </summary>
    void Start()
    {
        RenderSoftCurrency();
        // The banner is requested only when the remote ads rate is above 1.
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
        {
            ServiceIronSource.Instance.CallDisplayBanner();
        }
        // The PlayerPrefs key "shared" is set by ShareScreenshotWithText. Once it exists, every
        // place that shows the share button hides it, so the share reward is offered only once.
        shareBtn.gameObject.SetActive(!PlayerPrefs.HasKey("shared"));
        InitPacks();

        currentScene = Preloader.Instance.GetCurrentScene();

        if (currentScene == "Table") 
        {
            // World Cup choices fall back to the player's general team, field and ball when they
            // are unset, so the confirm page has ids to look up even if a page was skipped.
            if (MainRoot.Instance.userConfig.wcPlayerTeamId == null)
            {
                MainRoot.Instance.userConfig.wcPlayerTeamId = MainRoot.Instance.userConfig.currentPlayerTeam;
            }
            if (MainRoot.Instance.userConfig.currentFieldWC == null)
            {
                MainRoot.Instance.userConfig.currentFieldWC = MainRoot.Instance.userConfig.currentField;
            }
            if (MainRoot.Instance.userConfig.currentBallWC == null)
            {
                MainRoot.Instance.userConfig.currentBallWC = MainRoot.Instance.userConfig.currentBall;
            }

            // Each Fill method resets its index to 0 and enlarges child 0, so the selection state
            // starts at the first item of every strip.
            FillWorldCupTeamsScroll();
            FillCrazyTeamsScroll();
            FillBallScroll();
            FillFieldScroll();
            // The confirm page must come last, because its button calls Choose rather than Confirm
            // and so never advances.
            pages = new List<ChooseTeamPage>
            {
                ChooseTeamPage.team, 
                ChooseTeamPage.ball, 
                ChooseTeamPage.field, 
                ChooseTeamPage.confirm
            };
        }
        else if (currentScene == "CrazyCupMenu")
        {
            // Only the team id gets a default here, because ball and field are not chosen in this
            // scene.
            if (MainRoot.Instance.userConfig.wcPlayerTeamId == null)
            {
                MainRoot.Instance.userConfig.wcPlayerTeamId = MainRoot.Instance.userConfig.currentPlayerTeam;
            }
            FillWorldCupTeamsScroll();
            FillCrazyTeamsScroll();
            // Only the team page shows here, but an ad that unlocks skins also marks ad-priced
            // balls and fields on their strips.
            FillBallScroll();
            FillFieldScroll();
            
            pages = new List<ChooseTeamPage>
            { 
                ChooseTeamPage.team
            };
        }   

        // Showing the team page also binds the confirm button, through SwitchToWorldCupteams or
        // SwitchToCrazyTeams.
        currentPage = pages[0];
        ChangePage();

        // If no rewarded video is ready yet, the ad controls start in their loading state until
        // AdLoadedCallback switches them.
        if (!ServiceIronSource.Instance.CheckRewardBasedVideo())
        {
            AdLoading();
        }
    }

    /// <summary>
    /// Makes the panel for currentPage the only visible one, sets which bottom buttons show, and
    /// rebinds confirmChoiceBTN. Each branch removes the previous confirm listeners first, so
    /// exactly one handler runs per press.
    /// </summary>
    void ChangePage()
    {
        if (currentPage == ChooseTeamPage.team)
        {
            teamPage.SetActive(true);
            ballPage.SetActive(false);
            fieldPage.SetActive(false);
            confirmPage.SetActive(false);
            homeBtn.gameObject.SetActive(true);
            randomBtn.gameObject.SetActive(true);
            adBtn.gameObject.SetActive(true);
            shareBtn.gameObject.SetActive(!PlayerPrefs.HasKey("shared"));
            editChoiseBTN.gameObject.SetActive(false);
            // The ball and field pages hide the pack button, so returning to the team page runs
            // InitPacks again to show it while any pack item is still unowned.
            InitPacks();

            // The tab that was open stays open. Its switch method also rebinds the confirm button
            // and redraws the badges for the stored team index.
            if (worldCupPanel.activeSelf)
                SwitchToWorldCupteams();
            else
                SwitchToCrazyTeams();
        }
        else if (currentPage == ChooseTeamPage.ball)
        {
            teamPage.SetActive(false);
            ballPage.SetActive(true);
            fieldPage.SetActive(false);
            confirmPage.SetActive(false);
            ballNameTXT.text = ServiceXML.Instance.balls[currentBallIndex].name;
            // The random-unlock label shows the fixed price of the section on screen.
            randomBtn.GetComponentInChildren<TextMeshProUGUI>().text = RandomPurchasePrice["ball"].ToString();
            // The confirm sprite and price badges still show the team page's state until the
            // current ball's are applied.
            OnBallScrollValueChanged(new Vector2((currentBallIndex + 0.5f) * scrollValuePerBall, 0));

            homeBtn.gameObject.SetActive(true);
            randomBtn.gameObject.SetActive(true);
            adBtn.gameObject.SetActive(true);
            packBTN.gameObject.SetActive(false);
            shareBtn.gameObject.SetActive(!PlayerPrefs.HasKey("shared"));
            editChoiseBTN.gameObject.SetActive(false);

            // Confirm on this page buys or saves the selected ball.
            confirmChoiceBTN.onClick.RemoveAllListeners();
            confirmChoiceBTN.onClick.AddListener(ConfirmBallChoice);
        }
        else if (currentPage == ChooseTeamPage.field)
        {
            teamPage.SetActive(false);
            ballPage.SetActive(false);
            fieldPage.SetActive(true);
            confirmPage.SetActive(false);
            // Name and badges come from currentFieldIndex, which keeps its value when the player
            // leaves the page and returns.
            fieldNameTXT.text = ServiceXML.Instance.fields[currentFieldIndex].name;
            randomBtn.GetComponentInChildren<TextMeshProUGUI>().text = RandomPurchasePrice["field"].ToString();
            // Passing the centre of the current slot re-applies the stored index. With 4 children
            // (0.25 each) and index 2, x = 2.5 × 0.25 = 0.625, and floor(0.625 / 0.25) = 2.
            OnFieldScrollValueChanged(new Vector2((currentFieldIndex + 0.5f) * scrollValuePerField, 0));

            homeBtn.gameObject.SetActive(true);
            randomBtn.gameObject.SetActive(true);
            adBtn.gameObject.SetActive(true);
            shareBtn.gameObject.SetActive(!PlayerPrefs.HasKey("shared"));
            packBTN.gameObject.SetActive(false);
            editChoiseBTN.gameObject.SetActive(false);

            confirmChoiceBTN.onClick.RemoveAllListeners();
            confirmChoiceBTN.onClick.AddListener(ConfirmFieldChoice);
        }
        else if (currentPage == ChooseTeamPage.confirm)
        {
            // The summary page hides every purchase and ad control and shows the stored choices,
            // so the only actions left are edit, home and confirm.
            teamPage.SetActive(false);
            ballPage.SetActive(false);
            fieldPage.SetActive(false);
            confirmPage.SetActive(true);
            packBTN.gameObject.SetActive(false);
            homeBtn.gameObject.SetActive(true);
            randomBtn.gameObject.SetActive(false);
            adBtn.gameObject.SetActive(false);
            adLoading.SetActive(false);
            shareBtn.gameObject.SetActive(false);
            editChoiseBTN.gameObject.SetActive(true);
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);        
            buttonForMoney.SetActive(false);
            confirmChoiceBTN.GetComponent<Image>().sprite = confirmBigBtnSPR;

            // The team is looked up among the World Cup teams first. If no World Cup team has the
            // stored id, it belongs to a crazy team, and the name and coloured sprite come from
            // the crazy lists instead.
            var TeamsList = ServiceXML.Instance.GetTeams();
            var currentPlayerTeam = MainRoot.Instance.userConfig.wcPlayerTeamId;
            var currentTeam = TeamsList.Find(t => t.id == currentPlayerTeam);

            if (currentTeam != null)
            {
                teamCofirmImg.sprite = teamColoredPreviewList.Find(s => s.name == currentPlayerTeam);
                teamCofirmTxt.text = currentTeam.name;
            }
            else
            {
                var CrazyTeamsList = ServiceXML.Instance.crazyTeams;
                
                teamCofirmImg.sprite = teamCrazyColoredPreviewList.Find(s => s.name == currentPlayerTeam);
                teamCofirmTxt.text = CrazyTeamsList.Find(t => t.id == currentPlayerTeam).name;
            }

            // Field and ball come from the World Cup slots that Confirm wrote on the Table pages,
            // or from the defaults set in Start.
            var currentField = MainRoot.Instance.userConfig.currentFieldWC;
            var fieldsList = ServiceXML.Instance.fields;
            var currentFieldSprite = fieldColoredPreviewList.Find(f => f.name == currentField);

            fieldCofirmImg.sprite = currentFieldSprite;
            fieldCofirmTxt.text = fieldsList.Find(f => f.id == currentField).name;

            var currentBall = MainRoot.Instance.userConfig.currentBallWC;
            var ballsList = ServiceXML.Instance.balls;
            var currentBallSprite = ballColoredPreviewList.Find(b => b.name == currentBall);

            ballCofirmImg.sprite = currentBallSprite;
            ballCofirmTxt.text = ballsList.Find(b => b.id == currentBall).name;

            // From here confirm ends the flow instead of saving an item.
            confirmChoiceBTN.onClick.RemoveAllListeners();
            confirmChoiceBTN.onClick.AddListener(Choose);
        }

        // The confirm page is excluded because it keeps the ad button and its loading indicator
        // hidden.
        if (!ServiceIronSource.Instance.CheckRewardBasedVideo() && currentPage != ChooseTeamPage.confirm)
        {
            AdLoading();
        }
    }

    /// <summary>
    /// Ends the flow by hiding the whole panel and notifying the listener. Nothing is saved here,
    /// because each Confirm call has already written its id.
    /// </summary>
    void Choose()
    {
        panel.SetActive(false);
        ChoisesDoneCallback?.Invoke();
    }

    /// <summary>
    /// Saves the id under the current selection and moves on. Which id is saved depends on which
    /// page object and team tab are active, not on currentPage.
    /// </summary>
    void Confirm()
    {
        if (currentScene == "Table")
        {
            // On the Table scene each page writes its own World Cup slot: the team, then
            // currentBallWC, then currentFieldWC.
            if (teamPage.activeSelf)
            {
                if (worldCupPanel.activeSelf)
                {
                    MainRoot.Instance.userConfig.wcPlayerTeamId = ServiceXML.Instance.teams[currentTeamIndex].id;
                }
                else if (crazyPanel.activeSelf)
                {
                    MainRoot.Instance.userConfig.wcPlayerTeamId = ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id;
                }
            }
            else if (ballPage.activeSelf)
            {
                MainRoot.Instance.userConfig.currentBallWC = ServiceXML.Instance.balls[currentBallIndex].id;
            }
            else if (fieldPage.activeSelf)
            {
                MainRoot.Instance.userConfig.currentFieldWC = ServiceXML.Instance.fields[currentFieldIndex].id;
            }
        }
        else if (currentScene == "CrazyCupMenu")
        {
            // In the crazy cup menu the team is the only choice. It is stored in ccPlayerTeamId,
            // and the flow ends at once instead of moving through pages.
            if (worldCupPanel.activeSelf)
            {
                MainRoot.Instance.userConfig.ccPlayerTeamId = ServiceXML.Instance.teams[currentTeamIndex].id;
            }
            else if (crazyPanel.activeSelf)
            {
                MainRoot.Instance.userConfig.ccPlayerTeamId = ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id;
            }
            Choose();
            return;
        }
        
        // Moves to the next page by position, for example from ball (index 1) to field (index 2).
        // Past the last page nothing happens.
        var index = pages.IndexOf(currentPage) + 1;
        if (index < pages.Count)
        {
            currentPage = pages[index];
            ChangePage();
        }
    }

    /// <summary>
    /// Lets other code show or hide the whole selection panel without touching page state.
    /// </summary>
    public void TooglePanel(bool _state)
    {
        panel.SetActive(_state);
    }

    void ShowPopUp(string text)
    {
        popUp.Open(text);
    }

    
    /// <summary>
    /// Instantiates one preview per World Cup team and names each child by team id, so purchases
    /// can later find and recolour it with Transform.Find(id).
    /// </summary>
    void FillWorldCupTeamsScroll()
    {
        teamColoredPreviewList = ServiceSprites.Instance.GetTeamColoredPreviews();
        teamBWPreviewList = ServiceSprites.Instance.GetTeamBWPreviews();
        for (int i = 0; i < ServiceXML.Instance.teams.Count; i++)
        {
            GameObject g = Instantiate(teamPreviewPrefab, teamWCPreviewScroll);
            // Owned teams show their coloured preview and locked ones the BW preview; both lists
            // are searched by sprite name equal to the team id.
            if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.teams[i].id))
                g.GetComponent<Image>().sprite = teamColoredPreviewList.Find(q => q.name == ServiceXML.Instance.teams[i].id);
            else
                g.GetComponent<Image>().sprite = teamBWPreviewList.Find(q => q.name == ServiceXML.Instance.teams[i].id);

            g.name = ServiceXML.Instance.teams[i].id;
        }
        
        // Child 0 starts enlarged by 1.3 to match currentTeamIndex = 0, and the scroll handler
        // shrinks it back when the selection moves. The strip needs at least one child for this.
        teamWCPreviewScroll.GetChild(0).localScale = 1.3f * Vector3.one;
        currentTeamIndex = 0;
        // Every World Cup team is shown, so each one gets an equal slot; for example, 8 teams give
        // 0.125.
        scrollValuePerTeam = 1f / ServiceXML.Instance.teams.Count;
    }

    void FillCrazyTeamsScroll()
    {
        teamCrazyColoredPreviewList = ServiceSprites.Instance.GetCrazyTeamColoredPreviews();
        teamCrazyBWPreviewList = ServiceSprites.Instance.GetCrazyTeamBWPreviews();
        
        for (int i = 0; i < ServiceXML.Instance.crazyTeams.Count; i++)
        {
            // An unowned Mascot gets no preview, which leaves the strip one child short of the
            // list.
            if (ServiceXML.Instance.crazyTeams[i].id == "Mascot" && !MainRoot.Instance.userConfig.purchasedTeams.Contains("Mascot"))
                continue;
            
            var g = Instantiate(teamPreviewPrefab, teamCrazyPreviewScroll);
            if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.crazyTeams[i].id))
                g.GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find(q => q.name == ServiceXML.Instance.crazyTeams[i].id);
            else
                g.GetComponent<Image>().sprite = teamCrazyBWPreviewList.Find(q => q.name == ServiceXML.Instance.crazyTeams[i].id);

            g.name = ServiceXML.Instance.crazyTeams[i].id;
        }
        
        teamCrazyPreviewScroll.GetChild(0).localScale = 1.3f * Vector3.one;
        currentCrazyTeamIndex = 0;
        
        // The slot size is computed from the real child count. With 6 crazy teams and no Mascot
        // the strip holds 5 children, so each slot is 0.2.
        if (MainRoot.Instance.userConfig.purchasedTeams.Contains("Mascot"))
            scrollValuePerCrazyTeam = 1f / ServiceXML.Instance.crazyTeams.Count;
        else
            scrollValuePerCrazyTeam = 1f / (ServiceXML.Instance.crazyTeams.Count - 1);
    }

    void FillBallScroll()
    {
        ballColoredPreviewList = ServiceSprites.Instance.GetBallColoredPreviews();
        ballBWPreviewList = ServiceSprites.Instance.GetBallBWPreviews();
        for (int i = 0; i < ServiceXML.Instance.balls.Count; i++)
        {
            // An unowned RedCupBall is left off the strip, the same way an unowned Mascot is left
            // off the crazy teams strip.
            if (ServiceXML.Instance.balls[i].id == "RedCupBall" && !MainRoot.Instance.userConfig.purchasedBalls.Contains("RedCupBall"))
                continue;

            var g = Instantiate(ballPreviewPrefab, ballPreviewScroll);
            if (MainRoot.Instance.userConfig.purchasedBalls.Contains(ServiceXML.Instance.balls[i].id))
                g.GetComponent<Image>().sprite = ballColoredPreviewList.Find(q => q.name == ServiceXML.Instance.balls[i].id);
            else
                g.GetComponent<Image>().sprite = ballBWPreviewList.Find(q => q.name == ServiceXML.Instance.balls[i].id);
            
            g.name = ServiceXML.Instance.balls[i].id;
        }
        ballPreviewScroll.GetChild(0).localScale = 1.3f * Vector3.one;
        currentBallIndex = 0;
        
        // The slot size follows the number of children actually built: with 5 balls and no
        // RedCupBall, 4 children give 0.25 each.
        if (MainRoot.Instance.userConfig.purchasedBalls.Contains("RedCupBall"))
            scrollValuePerBall = 1f/ServiceXML.Instance.balls.Count;
        else
            scrollValuePerBall = 1f/(ServiceXML.Instance.balls.Count - 1);
    }

    void FillFieldScroll()
    {
        fieldColoredPreviewList = ServiceSprites.Instance.GetFieldColoredPreviews();
        fieldBWPreviewList = ServiceSprites.Instance.GetFieldBWPreviews();

        for (int i = 0; i < ServiceXML.Instance.fields.Count; i++)
        {
            // An unowned SnowField is not instantiated, so the field strip can be one child
            // shorter than the field list.
            if (ServiceXML.Instance.fields[i].id == "SnowField" && !MainRoot.Instance.userConfig.purchasedFields.Contains("SnowField"))
                continue;

            var g = Instantiate(fieldPreviewPrefab, fieldPreviewScroll);
            if (MainRoot.Instance.userConfig.purchasedFields.Contains(ServiceXML.Instance.fields[i].id))
                g.GetComponent<Image>().sprite = fieldColoredPreviewList.Find(q => q.name == ServiceXML.Instance.fields[i].id);
            else
                g.GetComponent<Image>().sprite = fieldBWPreviewList.Find(q => q.name == ServiceXML.Instance.fields[i].id);
            g.name = ServiceXML.Instance.fields[i].id;
        }
        fieldPreviewScroll.GetChild(0).localScale = 1.3f * Vector3.one;
        currentFieldIndex = 0;

        // With 5 fields and no SnowField, the 4 children get 0.25 each; owning it gives 0.2.
        if (MainRoot.Instance.userConfig.purchasedFields.Contains("SnowField"))
            scrollValuePerField = 1f / ServiceXML.Instance.fields.Count;
        else
            scrollValuePerField = 1f / (ServiceXML.Instance.fields.Count - 1);
    }   

    /// <summary>
    /// Takes a normalized scroll position with x in 0..1, turns it into an index, moves the 1.3
    /// enlargement to that child, and redraws the name and price badges.
    /// </summary>
    public void OnNormalTeamScrollValueChanged(Vector2 value)
    {
        // With 8 teams (slot 0.125), x = 0.4 gives floor(3.2) = 3. x = 1 gives 8, which is clamped
        // to 7, and an overscroll below 0 is clamped to 0.
        int index = Mathf.FloorToInt(value.x / scrollValuePerTeam);     
        if (index < 0) index = 0;
        if (index > ServiceXML.Instance.teams.Count - 1) index = ServiceXML.Instance.teams.Count - 1;

        // The old child must shrink before the index changes, or it would stay enlarged next to
        // the new one.
        teamWCPreviewScroll.GetChild(currentTeamIndex).localScale = oneVector;
        currentTeamIndex = index;
        teamWCPreviewScroll.GetChild(currentTeamIndex).localScale = 1.3f * oneVector;

        teamNameTXT.text = ServiceXML.Instance.teams[index].name;

        // Owned items get the purchased sprite and no badges. Coins shows the coin badge with the
        // price, add shows watched/needed such as 2/5, and money shows the money badge. Any other
        // priceType leaves the previous badges as they were.
        if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.teams[currentTeamIndex].id))
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.teams[currentTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            // customizationAdsWatched is one counter shared by every ad-priced item, so the
            // progress shown here counts ads watched while any item was selected.
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.teams[currentTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
        }
    }

    /// <summary>
    /// Uses the same mapping as the World Cup handler. The upper clamp depends on Mascot ownership:
    /// without it the strip has Count - 1 children, so the last valid index is Count - 2.
    /// </summary>
    public void OnCrazyTeamScrollValueChanged(Vector2 value)
    {
        int index = Mathf.FloorToInt(value.x / scrollValuePerCrazyTeam);     
        if (index < 0) index = 0;
        if (MainRoot.Instance.userConfig.purchasedTeams.Contains("Mascot"))
        {
            if (index > ServiceXML.Instance.crazyTeams.Count - 1) index = ServiceXML.Instance.crazyTeams.Count - 1;
        }
        else
        {
            // With 6 crazy teams and no Mascot, the slot is 0.2, so x = 1 gives 5, which is
            // clamped to 4, the last child.
            if (index > ServiceXML.Instance.crazyTeams.Count - 2) index = ServiceXML.Instance.crazyTeams.Count - 2;
        }

        // The resize works on strip children, while the name and price use crazyTeams[index]; this
        // is why strip order and list order must agree.
        teamCrazyPreviewScroll.GetChild(currentCrazyTeamIndex).localScale = oneVector;
        currentCrazyTeamIndex = index;
        teamCrazyPreviewScroll.GetChild(currentCrazyTeamIndex).localScale = 1.3f * oneVector;

        teamNameTXT.text = ServiceXML.Instance.crazyTeams[index].name;

        if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id))
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
        }
    }

    /// <summary>
    /// Works like the crazy team handler, with RedCupBall ownership deciding whether the last valid
    /// index is Count - 1 or Count - 2.
    /// </summary>
    public void OnBallScrollValueChanged(Vector2 value)
    {
        int index = Mathf.FloorToInt(value.x / scrollValuePerBall);  
        if (index < 0) index = 0;
        if (MainRoot.Instance.userConfig.purchasedBalls.Contains("RedCupBall"))
        {   
            if (index > ServiceXML.Instance.balls.Count - 1) index = ServiceXML.Instance.balls.Count - 1;
        }
        else
        {
            // For example, 5 balls without RedCupBall: the slot is 0.25, and x = 1 gives 4, which
            // is clamped to 3.
            if (index > ServiceXML.Instance.balls.Count - 2) index = ServiceXML.Instance.balls.Count - 2;
        }
        
        ballPreviewScroll.GetChild(currentBallIndex).localScale = oneVector;
        currentBallIndex = index;
        ballPreviewScroll.GetChild(currentBallIndex).localScale = 1.3f * oneVector;

        ballNameTXT.text = ServiceXML.Instance.balls[index].name;

        // The badge rules match the team handlers. Ad progress is drawn from the same shared
        // counter.
        if (MainRoot.Instance.userConfig.purchasedBalls.Contains(ServiceXML.Instance.balls[currentBallIndex].id))
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.balls[currentBallIndex].price.ToString();
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.balls[currentBallIndex].price.ToString();
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
        }
    }

    /// <summary>
    /// Works like the ball handler, with SnowField ownership setting the last valid index.
    /// </summary>
    public void OnFieldScrollValueChanged(Vector2 value)
    {
        int index = Mathf.FloorToInt(value.x / scrollValuePerField);  
        if (index < 0) index = 0;
        if (MainRoot.Instance.userConfig.purchasedFields.Contains("SnowField"))
        {
            if (index > ServiceXML.Instance.fields.Count - 1) index = ServiceXML.Instance.fields.Count - 1;
        }
        else
        {
            // For example, 5 fields without SnowField: x = 0.99 gives floor(3.96) = 3, which
            // already lies within the clamp of 3.
            if (index > ServiceXML.Instance.fields.Count - 2) index = ServiceXML.Instance.fields.Count - 2;
        }

        fieldPreviewScroll.GetChild(currentFieldIndex).localScale = oneVector;
        currentFieldIndex = index;
        fieldPreviewScroll.GetChild(currentFieldIndex).localScale = 1.3f * oneVector;

        fieldNameTXT.text = ServiceXML.Instance.fields[index].name;

        if (MainRoot.Instance.userConfig.purchasedFields.Contains(ServiceXML.Instance.fields[currentFieldIndex].id))
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.fields[currentFieldIndex].price.ToString();
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.fields[currentFieldIndex].price.ToString();
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the World Cup tab and dims the other tab to half alpha. It then binds the confirm
    /// button to ConfirmTeamChoice and redraws the badges for currentTeamIndex, which keeps its
    /// value from earlier scrolling.
    /// </summary>
    void SwitchToWorldCupteams()
    {
        worldCupBTN.GetComponent<Image>().color = whiteColor;
        worldCupBTN.transform.GetComponentInChildren<TextMeshProUGUI>().color = whiteColor;
        crazyBTN.GetComponent<Image>().color = tintColor;
        crazyBTN.transform.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;
        worldCupPanel.SetActive(true);
        crazyPanel.SetActive(false);

        // The old binding must be removed, or a press would also run the crazy or ball handler
        // bound before.
        confirmChoiceBTN.onClick.RemoveAllListeners();
        confirmChoiceBTN.onClick.AddListener(ConfirmTeamChoice);

        if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.teams[currentTeamIndex].id))
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.teams[currentTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.teams[currentTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
        }
        
        teamNameTXT.text = ServiceXML.Instance.teams[currentTeamIndex].name;
        // The random price label switches with the tab because the two team sections have
        // different random prices.
        randomBtn.GetComponentInChildren<TextMeshProUGUI>().text = RandomPurchasePrice["WCteam"].ToString();
    }

    /// <summary>
    /// Mirror of SwitchToWorldCupteams for the crazy tab. It binds ConfirmCrazyTeamChoice and uses
    /// currentCrazyTeamIndex, which is kept separate from the World Cup index.
    /// </summary>
    void SwitchToCrazyTeams()
    {
        worldCupBTN.GetComponent<Image>().color = tintColor;
        worldCupBTN.transform.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;
        crazyBTN.GetComponent<Image>().color = whiteColor;
        crazyBTN.transform.GetComponentInChildren<TextMeshProUGUI>().color = whiteColor;
        worldCupPanel.SetActive(false);
        crazyPanel.SetActive(true);

        confirmChoiceBTN.onClick.RemoveAllListeners();
        confirmChoiceBTN.onClick.AddListener(ConfirmCrazyTeamChoice);

        if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id))
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
        }

        teamNameTXT.text = ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].name;
        randomBtn.GetComponentInChildren<TextMeshProUGUI>().text = RandomPurchasePrice["crazyteam"].ToString();
    }

    /// <summary>
    /// Confirm press for a World Cup team. An owned team is saved through Confirm; otherwise the
    /// press tries to unlock the team according to its priceType. A successful unlock does not
    /// advance the page: the button switches to its purchased sprite, and the next press takes the
    /// owned branch.
    /// </summary>
    void ConfirmTeamChoice()
    {
        if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.teams[currentTeamIndex].id))
        {
            Confirm();
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "coins")
        {
            // The balance only has to cover the price, so equal is enough: 300 coins buy a team
            // priced 300 and leave 0.
            if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.teams[currentTeamIndex].price)
            {    
                
                MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.teams[currentTeamIndex].price;
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForCoins.SetActive(false);
                MainRoot.Instance.userConfig.purchasedTeams.Add(ServiceXML.Instance.teams[currentTeamIndex].id);
                // Strip children are named by id, so Find recolours the bought team in place
                // without rebuilding the strip.
                teamWCPreviewScroll.Find(ServiceXML.Instance.teams[currentTeamIndex].id).GetComponent<Image>().sprite = teamColoredPreviewList.Find(q => q.name == ServiceXML.Instance.teams[currentTeamIndex].id);
                // Every team unlock adds one step to the same three achievement counters, whether
                // the team is bought with coins, with ads, or at random.
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCw", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDA", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDQ", 1);
                // Spend is logged under "team_" plus the id, together with the item's price.
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("team_" + ServiceXML.Instance.teams[currentTeamIndex].id, ServiceXML.Instance.teams[currentTeamIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("team_" + ServiceXML.Instance.teams[currentTeamIndex].id, ServiceXML.Instance.teams[currentTeamIndex].price);
                Fabric.Crashlytics.Crashlytics.Log("bought_team_" + ServiceXML.Instance.teams[currentTeamIndex].id);
            }
            else
            {
                ShowPopUp(Lean.Localization.LeanLocalization.GetTranslationText("NoMoney"));
            }
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "add")
        {
            // The ad counter is not used up. Reaching the price unlocks this item, and the count
            // stays in place for other ad-priced items.
            if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.teams[currentTeamIndex].price)
            {
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForAdd.SetActive(false);
                MainRoot.Instance.userConfig.purchasedTeams.Add(ServiceXML.Instance.teams[currentTeamIndex].id);
                teamWCPreviewScroll.Find(ServiceXML.Instance.teams[currentTeamIndex].id).GetComponent<Image>().sprite = teamColoredPreviewList.Find(q => q.name == ServiceXML.Instance.teams[currentTeamIndex].id);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCw", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDA", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDQ", 1);
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("team_" + ServiceXML.Instance.teams[currentTeamIndex].id, ServiceXML.Instance.teams[currentTeamIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("team_" + ServiceXML.Instance.teams[currentTeamIndex].id, ServiceXML.Instance.teams[currentTeamIndex].price);
                Fabric.Crashlytics.Crashlytics.Log("bought_team_" + ServiceXML.Instance.teams[currentTeamIndex].id);
            }
            else
            {
                // Not enough ads yet, so one is played. WathchAdForSkinCallback calls this method
                // again once the counter reaches the price.
                WatchAdForSkin();
            }
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "money")
        {
            // Real-money items are sold through the pack offer. The unlock arrives later through
            // the IAP event that PackPurchaised handles.
            packPanel.SetActive(true);
        }
        // Every press plays the UI sound, whichever branch ran.
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    /// <summary>
    /// Same flow as ConfirmTeamChoice for the crazy tab, using the crazy list, the crazy strip, the
    /// crazy index and "crazy_team_" log names.
    /// </summary>
    void ConfirmCrazyTeamChoice()
    {
        if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id))
        {
            Confirm();
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "coins")
        {
            if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price)
            {    
                MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price;
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForCoins.SetActive(false);
                MainRoot.Instance.userConfig.purchasedTeams.Add(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);
                teamCrazyPreviewScroll.Find(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id).GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find(q => q.name == ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCw", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDA", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDQ", 1);
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("crazy_team_" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id, ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("crazy_team_" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id, ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price);
                Fabric.Crashlytics.Crashlytics.Log("bought_crazy_team_" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);
            }
            else
            {
                ShowPopUp(Lean.Localization.LeanLocalization.GetTranslationText("NoMoney"));
            }
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "add")
        {
            if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price)
            {
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForAdd.SetActive(false);
                MainRoot.Instance.userConfig.purchasedTeams.Add(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);
                teamCrazyPreviewScroll.Find(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id).GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find(q => q.name == ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCw", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDA", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDQ", 1);
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("crazy_team_" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id, ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("crazy_team_" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id, ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price);
                Fabric.Crashlytics.Crashlytics.Log("bought_crazy_team_" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);
            }
            else
            {
                WatchAdForSkin();
            }
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "money")
        {
            packPanel.SetActive(true);
        }
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    /// <summary>
    /// Same buy-or-save flow for the selected ball. A coin purchase unlocks the first ball
    /// achievement outright and advances the two counting ones.
    /// </summary>
    void ConfirmBallChoice()
    {
        if (MainRoot.Instance.userConfig.purchasedBalls.Contains(ServiceXML.Instance.balls[currentBallIndex].id))
        {
            Confirm();
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "coins")
        {
            if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.balls[currentBallIndex].price)
            {     
                MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.balls[currentBallIndex].price;
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForCoins.SetActive(false);
                MainRoot.Instance.userConfig.purchasedBalls.Add(ServiceXML.Instance.balls[currentBallIndex].id);
                // Recolours the bought ball on its strip by looking up the child named with the
                // ball id.
                ballPreviewScroll.Find(ServiceXML.Instance.balls[currentBallIndex].id).GetComponent<Image>().sprite = ballColoredPreviewList.Find(q => q.name == ServiceXML.Instance.balls[currentBallIndex].id);
                ServiceGooglePlay.Instance.UnlockAchievement("CgkIq-LZ2fwaEAIQCA");//  achieve_get_1_ball
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCQ", 1);//    achieve_get_2_balls
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCg", 1);//    achieve_get_3_balls
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("ball_" + ServiceXML.Instance.balls[currentBallIndex].id, ServiceXML.Instance.balls[currentBallIndex].price);     
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("ball_" + ServiceXML.Instance.balls[currentBallIndex].id, ServiceXML.Instance.balls[currentBallIndex].price); 
                Fabric.Crashlytics.Crashlytics.Log("bought_ball_" + ServiceXML.Instance.balls[currentBallIndex].id);
            }
            else
            {
                ShowPopUp(Lean.Localization.LeanLocalization.GetTranslationText("NoMoney"));
            }
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "add")
        {
            if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.balls[currentBallIndex].price)
            {    
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForAdd.SetActive(false);
                MainRoot.Instance.userConfig.purchasedBalls.Add(ServiceXML.Instance.balls[currentBallIndex].id);
                ballPreviewScroll.Find(ServiceXML.Instance.balls[currentBallIndex].id).GetComponent<Image>().sprite = ballColoredPreviewList.Find(q => q.name == ServiceXML.Instance.balls[currentBallIndex].id);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCA", 1);//    achieve_get_1_ball
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCQ", 1);//    achieve_get_2_balls
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCg", 1);//    achieve_get_3_balls
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("ball_" + ServiceXML.Instance.balls[currentBallIndex].id, ServiceXML.Instance.balls[currentBallIndex].price);     
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("ball_" + ServiceXML.Instance.balls[currentBallIndex].id, ServiceXML.Instance.balls[currentBallIndex].price); 
                Fabric.Crashlytics.Crashlytics.Log("bought_ball_" + ServiceXML.Instance.balls[currentBallIndex].id);
            }
            else
            {
                WatchAdForSkin();
            }
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "money")
        {
            packPanel.SetActive(true);
        }
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    /// <summary>
    /// Same buy-or-save flow for the selected field, with its own three achievements and "field_"
    /// log names.
    /// </summary>
    void ConfirmFieldChoice()
    {
        if (MainRoot.Instance.userConfig.purchasedFields.Contains(ServiceXML.Instance.fields[currentFieldIndex].id))
        {
            Confirm();
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "coins")
        {
            if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.fields[currentFieldIndex].price)
            {    
                MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.fields[currentFieldIndex].price;
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForCoins.SetActive(false);
                MainRoot.Instance.userConfig.purchasedFields.Add(ServiceXML.Instance.fields[currentFieldIndex].id);
                // The field strip child named with the id turns to the coloured preview.
                fieldPreviewScroll.Find(ServiceXML.Instance.fields[currentFieldIndex].id).GetComponent<Image>().sprite = fieldColoredPreviewList.Find(q => q.name == ServiceXML.Instance.fields[currentFieldIndex].id);
                ServiceGooglePlay.Instance.UnlockAchievement("CgkIq-LZ2fwaEAIQDg");//    achieve_get_1_stadion
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDw", 1);//    achieve_get_2_stadions
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQEA", 1);//    achieve_get_3_stadions
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("field_" + ServiceXML.Instance.fields[currentFieldIndex].id, ServiceXML.Instance.fields[currentFieldIndex].price);     
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("field_" + ServiceXML.Instance.fields[currentFieldIndex].id, ServiceXML.Instance.fields[currentFieldIndex].price); 
                Fabric.Crashlytics.Crashlytics.Log("bought_field_" + ServiceXML.Instance.fields[currentFieldIndex].id);
            }
            else
            {
                ShowPopUp(Lean.Localization.LeanLocalization.GetTranslationText("NoMoney"));
            }
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "add")
        {
            if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.fields[currentFieldIndex].price)
            {
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForAdd.SetActive(false);
                MainRoot.Instance.userConfig.purchasedFields.Add(ServiceXML.Instance.fields[currentFieldIndex].id);
                fieldPreviewScroll.Find(ServiceXML.Instance.fields[currentFieldIndex].id).GetComponent<Image>().sprite = fieldColoredPreviewList.Find(q => q.name == ServiceXML.Instance.fields[currentFieldIndex].id);
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDg", 1);//    achieve_get_1_stadion
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDw", 1);//    achieve_get_2_stadions
                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQEA", 1);//    achieve_get_3_stadions
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("field_" + ServiceXML.Instance.fields[currentFieldIndex].id, ServiceXML.Instance.fields[currentFieldIndex].price);     
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("field_" + ServiceXML.Instance.fields[currentFieldIndex].id, ServiceXML.Instance.fields[currentFieldIndex].price); 
                Fabric.Crashlytics.Crashlytics.Log("bought_field_" + ServiceXML.Instance.fields[currentFieldIndex].id);
            }
            else
            {
                WatchAdForSkin();
            }
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "money")
        {
            packPanel.SetActive(true);
        }
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    /// <summary>
    /// Plays a rewarded video for coins. CallShowRewardedVideo returns false when none can be
    /// shown, and the localized "No Ads" message appears instead.
    /// </summary>
    void WatchAd()
    {
        if (!ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
        {
            ShowPopUp(Lean.Localization.LeanLocalization.GetTranslationText("No Ads"));
        }
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    /// <summary>
    /// Called when a rewarded video is ready. The null checks use UnityEngine.Object's overloaded
    /// ==, which also counts destroyed objects as null, so a late callback leaves torn-down UI
    /// alone.
    /// </summary>
    void AdLoadedCallback()
    {
        if (adBtn != null)
        {
            // The confirm page keeps the ad button hidden, the same way ChangePage hides it there.
            if (currentPage != ChooseTeamPage.confirm)
            {
                adBtn.gameObject.SetActive(true);
            }
        }
        if (adLoading != null)
        {
            adLoading.SetActive(false);
        }
        if (buttonForAddAvailable != null)
        {
            buttonForAddAvailable.SetActive(true);
        }
        if (buttonForAddLoading != null)
        {
            buttonForAddLoading.SetActive(false);
        }
    }

    /// <summary>
    /// Reverse of AdLoadedCallback: hides the ad button and the ready badge, and shows both loading
    /// indicators.
    /// </summary>
    void AdLoading()
    {
        if (adBtn != null)
        {
            adBtn.gameObject.SetActive(false);
        }
        if (adLoading != null)
        {
            adLoading.SetActive(true);
        }
        if (buttonForAddAvailable != null)
        {
            buttonForAddAvailable.SetActive(false);
        }
        if (buttonForAddLoading != null)
        {
            buttonForAddLoading.SetActive(true);
        }
    }

    /// <summary>
    /// A completed ad adds 150 coins and logs the reward. A failed or skipped ad changes nothing.
    /// </summary>
    void WatchAdCallback(bool success)
    {
        if (success)
        {
            MainRoot.Instance.userConfig.softCurrency += 150;
            AkSoundEngine.PostEvent("Coin", this.gameObject);
            ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("customize_ads", 150);
            ServiceGameAnalytics.Instance.LogEarnSoftCurrency("customize_ads", 150);    
            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("customize");
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("customize");
            Fabric.Crashlytics.Crashlytics.Log("rewarded_ads_watched_customize");
        }
    }

    /// <summary>
    /// No sound is played here, because every caller is a Confirm…Choice method that posts the UI
    /// sound itself.
    /// </summary>
    void WatchAdForSkin()
    {
        if (!ServiceIronSource.Instance.CallShowRewardedVideo(WathchAdForSkinCallback))
        {
            ShowPopUp(Lean.Localization.LeanLocalization.GetTranslationText("No Ads"));
        }
    }

    /// <summary>
    /// Each completed ad adds one to the shared counter. If that reaches the price of the item on
    /// screen, the matching Confirm…Choice runs its ad branch and unlocks it. Otherwise only the
    /// label changes, for example to 3/5.
    /// </summary>
    void WathchAdForSkinCallback(bool success)
    {
        if (success)
        {
            MainRoot.Instance.userConfig.customizationAdsWatched++;
            // The tab panel, not currentPage alone, decides which team list the counter is
            // compared against.
            if (currentPage == ChooseTeamPage.team)
            {
                if (worldCupPanel.activeSelf)
                {
                    if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.teams[currentTeamIndex].price)
                        ConfirmTeamChoice();
                    else
                        buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.teams[currentTeamIndex].price.ToString();
                }
                else if (crazyPanel.activeSelf)
                {
                    if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price)
                        ConfirmCrazyTeamChoice();
                    else
                        buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price.ToString();
                }
            }
            else if (currentPage == ChooseTeamPage.ball)
            {
                if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.balls[currentBallIndex].price)
                    ConfirmBallChoice();
                else
                    buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.balls[currentBallIndex].price.ToString();
            }
            else if (currentPage == ChooseTeamPage.field)
            {
                if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.fields[currentFieldIndex].price)
                    ConfirmFieldChoice();
                else
                    buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.fields[currentFieldIndex].price.ToString();
            }

            // This runs after the current item's confirm, so that item gets its own achievements
            // and logs first. The sweep then skips it as already owned and unlocks every other ad
            // item whose price the counter now meets.
            CheckAndBuyAdSkins();

            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("customize");
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("customize");
            Fabric.Crashlytics.Crashlytics.Log("rewarded_ads_watched_customize");
        }
    }

    /// <summary>
    /// Unlocks, across all four catalogues, each ad-priced item that is not yet owned and whose
    /// price is no more than the counter, and recolours its strip child. With the counter at 4, ad
    /// items priced 1 to 4 become owned and one priced 5 stays locked.
    /// </summary>
    void CheckAndBuyAdSkins()
    {
        foreach (var t in ServiceXML.Instance.teams)
        {
            if (t.priceType == "add" && t.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedTeams.Contains(t.id))
            {
                MainRoot.Instance.userConfig.purchasedTeams.Add(t.id);
                teamWCPreviewScroll.Find(t.id).GetComponent<Image>().sprite = teamColoredPreviewList.Find(q => q.name == t.id);
            }
        }
        foreach (var ct in ServiceXML.Instance.crazyTeams)
        {
            if (ct.priceType == "add" && ct.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedTeams.Contains(ct.id))
            {
                MainRoot.Instance.userConfig.purchasedTeams.Add(ct.id);
                teamCrazyPreviewScroll.Find(ct.id).GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find(q => q.name == ct.id);
            }
        }
        foreach (var b in ServiceXML.Instance.balls)
        {
            if (b.priceType == "add" && b.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedBalls.Contains(b.id))
            {
                MainRoot.Instance.userConfig.purchasedBalls.Add(b.id);
                ballPreviewScroll.Find(b.id).GetComponent<Image>().sprite = ballColoredPreviewList.Find(q => q.name == b.id);
            }
        }
        foreach (var f in ServiceXML.Instance.fields)
        {
            if (f.priceType == "add" && f.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedFields.Contains(f.id))
            {
                MainRoot.Instance.userConfig.purchasedFields.Add(f.id);
                fieldPreviewScroll.Find(f.id).GetComponent<Image>().sprite = fieldColoredPreviewList.Find(q => q.name == f.id);
            }
        }
    }
    
    /// <summary>
    /// Spends the section's fixed random price to unlock one random unowned coin-priced item from
    /// the current page, then plays the spin. Ad-priced and money-priced items are never
    /// candidates.
    /// </summary>
    void BuyRandom()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        List<string> candidates = null;
        List<Sprite> candidatesSprites;
        Sprite prizeSprite;
        List<Sprite> BWSprites = null;
        List<Sprite> ColoredSprites = null;
        List<string> purchasedList = null;
        string key = null;

        // The page and, on the team page, the open tab select the ownership list, the sprite lists
        // and the price key used below.
        if (currentPage == ChooseTeamPage.team)
        {
            purchasedList = MainRoot.Instance.userConfig.purchasedTeams;
            if (worldCupPanel.activeSelf)
            {
                candidates = ServiceXML.Instance.teams.FindAll(q => !purchasedList.Contains(q.id) && q.priceType == "coins").Select(q => q.id).ToList();  
                BWSprites = teamBWPreviewList;
                ColoredSprites = teamColoredPreviewList;
                key = "WCteam";  
            }
            else
            {
                candidates = ServiceXML.Instance.crazyTeams.FindAll(q => !purchasedList.Contains(q.id) && q.priceType == "coins").Select(q => q.id).ToList();
                // Items that stay off the strips while unowned, namely Mascot, RedCupBall and
                // SnowField, are also kept out of the draw.
                if (candidates.Contains("Mascot"))
                {
                    candidates.Remove("Mascot");
                }
                BWSprites = teamCrazyBWPreviewList;
                ColoredSprites = teamCrazyColoredPreviewList;
                key = "crazyteam";  
            }
        }   
        else if (currentPage == ChooseTeamPage.ball)
        {
            purchasedList = MainRoot.Instance.userConfig.purchasedBalls;
            candidates = ServiceXML.Instance.balls.FindAll(q => !purchasedList.Contains(q.id) && q.priceType == "coins").Select(q => q.id).ToList();
            if (candidates.Contains("RedCupBall"))
            {
                candidates.Remove("RedCupBall");
            }
            BWSprites = ballBWPreviewList;
            ColoredSprites = ballColoredPreviewList;
            key = "ball";
        }
        else if (currentPage == ChooseTeamPage.field)
        {
            purchasedList = MainRoot.Instance.userConfig.purchasedFields;
            candidates = ServiceXML.Instance.fields.FindAll(q => !purchasedList.Contains(q.id) && q.priceType == "coins").Select(q => q.id).ToList();
            if (candidates.Contains("SnowField"))
            {
                candidates.Remove("SnowField");
            }
            BWSprites = fieldBWPreviewList;
            ColoredSprites = fieldColoredPreviewList;
            key = "field";
        }

        // When nothing is left to unlock, the player gets a message and is not charged.
        if (candidates.Count == 0)
        {
            ShowPopUp(Lean.Localization.LeanLocalization.GetTranslationText("NoRandomPurchase"));
            return;
        }

        // The balance check comes before any deduction, and an equal amount is enough.
        if (MainRoot.Instance.userConfig.softCurrency < RandomPurchasePrice[key])
        {
            ShowPopUp(Lean.Localization.LeanLocalization.GetTranslationText("NoMoney"));
            return;
        }
        else
        {  
            MainRoot.Instance.userConfig.softCurrency -= RandomPurchasePrice[key];   
            AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
        }
        
        // The spin shows the locked BW previews of all candidates in sprite-list order. The prize
        // is drawn on its own with Random.Range(0, Count), whose upper bound is exclusive, so
        // every index from 0 to Count - 1 can win.
        candidatesSprites = BWSprites.FindAll(q => candidates.Contains(q.name));
        string prizeId = candidates[UnityEngine.Random.Range(0, candidates.Count)];
        prizeSprite = ColoredSprites.Find(q => q.name == prizeId);
        // Ownership is recorded before the animation starts, so the prize stays owned even if the
        // coroutine stops part way through.
        purchasedList.Add(prizeId);

        StartCoroutine(RandomPurchaseCoroutine(prizeSprite, candidatesSprites, key, prizeId));

        // The achievement and analytics branch follows the section key, matching the direct
        // purchase paths, with "_random" log names.
        if (key == "WCteam" || key == "crazyteam")
        {
            ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCw", 1);
            ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDA", 1);
            ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDQ", 1);
            if (key == "WCteam")
            {
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("team_random", RandomPurchasePrice[key]);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("team_random", RandomPurchasePrice[key]);
                Fabric.Crashlytics.Crashlytics.Log("bought_team_random");
            }
            else
            {
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("crazy_team_random", RandomPurchasePrice[key]);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("crazy_team_random", RandomPurchasePrice[key]);
                Fabric.Crashlytics.Crashlytics.Log("bought_crazy_team_random");
            }
        }
        else if (key == "ball")
        {
            ServiceGooglePlay.Instance.UnlockAchievement("CgkIq-LZ2fwaEAIQCA");//  achieve_get_1_ball
            ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCQ", 1);//    achieve_get_2_balls
            ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCg", 1);//    achieve_get_3_balls
            ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("ball_random", RandomPurchasePrice[key]);     
            ServiceGameAnalytics.Instance.LogSpendSoftCurrency("ball_random", RandomPurchasePrice[key]); 
            Fabric.Crashlytics.Crashlytics.Log("bought_ball_random");
        }
        else if (key == "field")
        {
            ServiceGooglePlay.Instance.UnlockAchievement("CgkIq-LZ2fwaEAIQDg");//    achieve_get_1_stadion
            ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDw", 1);//    achieve_get_2_stadions
            ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQEA", 1);//    achieve_get_3_stadions
            ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("field_random", RandomPurchasePrice[key]);     
            ServiceGameAnalytics.Instance.LogSpendSoftCurrency("field_random", RandomPurchasePrice[key]); 
            Fabric.Crashlytics.Crashlytics.Log("bought_field_random");
        }
    }

    /// <summary>
    /// Runs the reveal. Pooled preview images slide from right to left with growing delays, then
    /// the prize preview slides to the centre and the real strip jumps to the prize. The random
    /// button is disabled throughout, so a second spin can't start on top of this one.
    /// </summary>
    IEnumerator RandomPurchaseCoroutine(Sprite prizeSprite, List<Sprite> candidateSprites, string section, string prizeId)
    {
        randomBtn.enabled = false;
        randomPurchasePanel.SetActive(true);

        float t0 = 0.005f; //start
        float t10 = 0.1f; //tfinish
        float N = 20f;
        // d = (0.1 - 0.005) / 9.5 = 0.01. Step i waits 0.005 + 0.01·i seconds, from 0.005 s up to
        // 0.195 s across the 20 steps, about 2 s in all, so the spin visibly slows down.
        float d = (t10 - t0)/9.5f;
        RectTransform[] previews = new RectTransform[randomScrollParent.childCount];

        for (int i = 0; i < previews.Length; i++)
        {
            previews[i] = randomScrollParent.GetChild(i).GetComponent<RectTransform>();
            // Every preview starts parked at x = 510. Any preview beyond x = 500 counts as free
            // for the next step.
            previews[i].anchoredPosition = 510f * Vector2.right;
        }

        for (int i = 0; i < N; i++)
        {
            int currentPreview = 0;
            // Takes the first free preview. If none is free, currentPreview stays 0 and preview 0
            // is restarted.
            for (int j = 0; j < previews.Length; j++)
            {
                if (previews[j].anchoredPosition.x > 500f)
                {
                    currentPreview = j;
                    break;
                }
            }
            // The first pass shows the candidates in order, then the spin cycles with i % (Count -
            // 1). For 4 candidates that gives 0, 1, 2, 3, 1, 2, 0, 1 and so on. With one candidate
            // the index stays 0, which also keeps the modulo from dividing by zero.
            int spriteIndex = 0;
            if (i <= candidateSprites.Count - 1)
            {
                spriteIndex = i;
            }
            else 
            {
                if (candidateSprites.Count > 1)
                {
                    spriteIndex = i % (candidateSprites.Count - 1);
                }
            }

            previews[currentPreview].GetComponent<Image>().sprite = candidateSprites[spriteIndex];
            // Each slide lasts twice the wait of its step (0.01 s at step 0, 0.39 s at step 19),
            // so previews overlap on screen. When a slide ends, the preview returns to x = 510 and
            // is free again.
            previews[currentPreview].DOAnchorPosX(-500, 2f*(t0 + d * i))
                                    .OnComplete(() => {
                                        previews[currentPreview].anchoredPosition = 510f * Vector2.right;
                                    });

            // Scale and name label depend on the section. The label names the item whose sprite is
            // passing, looked up by sprite name equal to the id.
            if (section == "WCteam")
            {
                previews[currentPreview].localScale = 0.673f * Vector3.one;
                teamNameTXT.text = ServiceXML.Instance.teams.Find(q => q.id == candidateSprites[spriteIndex].name).name;
            }
            else if (section == "crazyteam")
            {
                previews[currentPreview].localScale = 0.673f * Vector3.one;
                teamNameTXT.text = ServiceXML.Instance.crazyTeams.Find(q => q.id == candidateSprites[spriteIndex].name).name;
            }
            else if (section == "ball")
            {
                previews[currentPreview].localScale = 0.8f * Vector3.one;
                ballNameTXT.text = ServiceXML.Instance.balls.Find(q => q.id == candidateSprites[spriteIndex].name).name;
            }
            else
            {   
                previews[currentPreview].localScale = 1.6f * Vector3.one;
                fieldNameTXT.text = ServiceXML.Instance.fields.Find(q => q.id == candidateSprites[spriteIndex].name).name;
            }
            yield return new WaitForSeconds(t0 + d*i);
        }

        // A free preview is chosen to carry the prize to the centre. Preview 0 is used if none is
        // free.
        int coloredPreviewIndex = 0;
        for (int i = 0; i < previews.Length; i++)
        {
            if (previews[i].anchoredPosition.x > 500f)
            {
                coloredPreviewIndex = i;
                break;
            }
        }

        int number; //team ball or field number in XML
        RectTransform rt;
        int currentIndex;
        // number is the prize's index in the full XML list, and currentIndex is the strip
        // selection. Comparing them below decides whether the badges under the selection must turn
        // to owned.
        if (section == "WCteam")
        {
            teamNameTXT.text = ServiceXML.Instance.teams.Find(q => q.id == prizeId).name;
            number = ServiceXML.Instance.teams.FindIndex(q => q.id == prizeId);
            rt = teamWCPreviewScroll.GetComponent<RectTransform>();
            currentIndex = currentTeamIndex;
            teamWCPreviewScroll.Find(ServiceXML.Instance.teams[number].id).GetComponent<Image>().sprite = teamColoredPreviewList.Find(q => q.name == ServiceXML.Instance.teams[number].id);
        }
        else if (section == "crazyteam")
        {
            teamNameTXT.text = ServiceXML.Instance.crazyTeams.Find(q => q.id == prizeId).name;
            number = ServiceXML.Instance.crazyTeams.FindIndex(q => q.id == prizeId);
            rt = teamCrazyPreviewScroll.GetComponent<RectTransform>();
            currentIndex = currentCrazyTeamIndex;
            teamCrazyPreviewScroll.Find(ServiceXML.Instance.crazyTeams[number].id).GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find(q => q.name == ServiceXML.Instance.crazyTeams[number].id);
        }
        else if (section == "ball")
        {
            ballNameTXT.text = ServiceXML.Instance.balls.Find(q => q.id == prizeId).name;
            number = ServiceXML.Instance.balls.FindIndex(q => q.id == prizeId);
            rt = ballPreviewScroll.GetComponent<RectTransform>();
            currentIndex = currentBallIndex;
            ballPreviewScroll.Find(ServiceXML.Instance.balls[number].id).GetComponent<Image>().sprite = ballColoredPreviewList.Find(q => q.name == ServiceXML.Instance.balls[number].id);
        }
        else
        {
            fieldNameTXT.text = ServiceXML.Instance.fields.Find(q => q.id == prizeId).name;
            number = ServiceXML.Instance.fields.FindIndex(q => q.id == prizeId);
            rt = fieldPreviewScroll.GetComponent<RectTransform>();
            currentIndex = currentFieldIndex;
            fieldPreviewScroll.Find(ServiceXML.Instance.fields[number].id).GetComponent<Image>().sprite = fieldColoredPreviewList.Find(q => q.name == ServiceXML.Instance.fields[number].id);
        }

        // Item width is estimated as the strip width over its child count, rounded to a multiple
        // of 10. Width 1250 with 5 children gives 1250 / 50 = 25, so 250. SetAnchoredX then
        // receives -number × 250.
        float valueperitem = 10f * Mathf.Round(rt.rect.width / (rt.transform.childCount * 10f));
        rt.SetAnchoredX(-1f * number * valueperitem);  

        previews[coloredPreviewIndex].GetComponent<Image>().sprite = prizeSprite;

        // The final slide takes t0 + d·N = 0.205 s and plays the pick sound when the prize reaches
        // the centre.
        previews[coloredPreviewIndex].DOAnchorPosX(0f, t0 + d * N).OnComplete( () => {
            AkSoundEngine.PostEvent("ItemPick", gameObject);
        });
        // The selection index itself doesn't change. Only when the prize is the selected item do
        // the button and badges switch to the owned state.
        if (number == currentIndex)
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
        }
        // The result stays visible for 2 s before the panel closes and the random button works
        // again.
        yield return new WaitForSeconds(2f);
        randomBtn.enabled = true;
        randomPurchasePanel.SetActive(false); 
    }

    /// <summary>
    /// Grants 500 coins and sets the one-time share flag at once, before the capture coroutine has
    /// run. The share sheet opens later, from TakeSSAndShare.
    /// </summary>
    public void ShareScreenshotWithText()
    {
        StartCoroutine(TakeSSAndShare());
        ServiceFirebaseAnalytics.Instance.LogShareScore();
        ServiceGameAnalytics.Instance.LogShareScore();
        Fabric.Crashlytics.Crashlytics.Log("shared_game");
        MainRoot.Instance.userConfig.softCurrency += 500;
        ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("shared_game", 500);
        ServiceGameAnalytics.Instance.LogEarnSoftCurrency("shared_game", 500);
        PlayerPrefs.SetInt("shared", 1);
        shareBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits for the end of the frame because ReadPixels copies from the current render target,
    /// which holds the full image only after the frame has been drawn.
    /// </summary>
    private IEnumerator TakeSSAndShare()
    {
        yield return new WaitForEndOfFrame();

        if (screenshot == null)
        {
            screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenshot.Apply();
        }

        // Each share writes the same file name in the temporary cache, replacing the previous
        // image.
        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.WriteAllBytes(filePath, screenshot.EncodeToPNG());
        new NativeShare().AddFile(filePath)
            .SetSubject("Scroll Soccer").SetText(Lean.Localization.LeanLocalization.GetTranslationText("ShareDefault"))
            .Share();
    }

    /// <summary>
    /// Opens the settings overlay and reports the screen change to analytics together with the
    /// current scene name.
    /// </summary>
    void OpenSettings()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        settingsPanel.SetActive(true);
        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Settings", Preloader.Instance.GetCurrentScene());
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        Fabric.Crashlytics.Crashlytics.Log("panel_settings_open");
    }

    /// <summary>
    /// Subscribed in OnEnable to the balance-change event, so the label follows every coin change
    /// made through the user config.
    /// </summary>
    void RenderSoftCurrency()
    {
        softCurrencyTxt.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }

    /// <summary>
    /// Leaves through the preloader's scene loader. Nothing on this screen is confirmed or saved on
    /// the way out.
    /// </summary>
    void ReturnToMainMenu()
    {
        Preloader.Instance.LoadNewScene("Menu");
        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        Fabric.Crashlytics.Crashlytics.Log("quit_to_menu");
    }

    /// <summary>
    /// Shows the pack offer while any item of the first pack is not in purchasedTeams, so pack
    /// items are treated as teams. Listeners are cleared before being added because this runs from
    /// Start and on every visit to the team page.
    /// </summary>
    void InitPacks()
    {
        if (ServiceXML.Instance.packs[0] != null)
        {
            bool allArePurchased = true;
            foreach (var item in ServiceXML.Instance.packs[0].items)
            {
                if (!MainRoot.Instance.userConfig.purchasedTeams.Contains(item))
                {
                    allArePurchased = false;
                }
            }

            if (!allArePurchased)
            {
                packBTN.gameObject.SetActive(true);

                StartCoroutine(SetPriceView());
                
                packBTN.onClick.RemoveAllListeners();
                packBTN.onClick.AddListener(BuyPack);

                packPanelBuyBTN.onClick.RemoveAllListeners();
                packPanelBuyBTN.onClick.AddListener(BuyPack);
            }
        }
    }

    /// <summary>
    /// Polls every frame through WaitWhile until the store reports ready, then writes a label such
    /// as "2.99 USD" to both buttons, built from the product's localized price and its ISO currency
    /// code.
    /// </summary>
    IEnumerator SetPriceView()
    {
        yield return new WaitWhile(() => {return !IAPManager.CheckIfReady();});
        var meta = IAPManager.Instance.GetProductMetaData(IAPManager.PRODUCT_NINJA_PACK);
        var priceFormatted = meta.localizedPrice.ToString() + " " + meta.isoCurrencyCode;
        packPanelBuyBtnTXT.text = priceFormatted;
        packBtnTXT.text = priceFormatted;
    }

    /// <summary>
    /// Starts the store flow only. The unlock happens in PackPurchaised when IAPManager raises its
    /// purchase event.
    /// </summary>
    void BuyPack()
    {
        IAPManager.Instance.BuyNinjaPack();
    }

    /// <summary>
    /// Handles a successful IAP. It hides the offer, switches to the crazy tab and redraws the
    /// page; with the team page showing, ChangePage sees the World Cup panel inactive and calls
    /// SwitchToCrazyTeams. It then recolours the pack's items on the crazy strip and scrolls to the
    /// first one.
    /// </summary>
    void PackPurchaised()
    {
        packBTN.gameObject.SetActive(false);
        packPanel.SetActive(false);

        worldCupPanel.SetActive(false);
        crazyPanel.SetActive(true);
        ChangePage();
        
        var pack = ServiceXML.Instance.packs.Find(p => p.id == "ninja_pack");
        if (pack != null)
        {
            foreach(var s in pack.items)
            {
                // Only the strip images are recoloured here.
                teamCrazyPreviewScroll.Find(s).GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find(q => q.name == s);
            }

            StartCoroutine(ScrollAfterDelay(pack));
        }
    }
    IEnumerator ScrollAfterDelay(Pack pack)
    {
        yield return null;
        
        // Sets the strip's local x to minus the first pack item's local x, one frame after the
        // purchase: an item at x 750 puts the strip at -750, bringing that item to the strip's
        // origin while y stays the same.
        teamCrazyPreviewScroll.localPosition = new Vector3(-teamCrazyPreviewScroll.Find(pack.items[0]).localPosition.x, teamCrazyPreviewScroll.localPosition.y);
    }
}
