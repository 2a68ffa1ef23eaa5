/*
 * Checks the main menu, the language panel, Table-scene customization and the Crazy Cup menu
 * through the test host's clicks, scrolls and key presses. Each test begins at Play.Start,
 * optionally in a given scene. It then sets fields on the shared UserConfig (C) and PlayerPrefs to
 * set up a case. Results are read from object activity, Image sprites and alphas, TextMeshPro
 * texts and the active scene name. Purchases succeed only after AppStore.GrantNextPurchase, so
 * unpaid paths can be checked first.
 */
using System.IO;
using System.Linq;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The main menu, the language choice, customization in the Table scene and the Crazy Cup menu, driven by the host.
public class MenuTests
{
    static GameObject Go(string name) => Play.Named(name);
    /// <summary>
    /// activeInHierarchy, so an object under a hidden parent counts as not shown.
    /// </summary>
    static bool Shown(string name) => Go(name).activeInHierarchy;
    /// <summary>
    /// Includes inactive children, so text can be read on a hidden button.
    /// </summary>
    static string Text(string name) => Go(name).GetComponentInChildren<TextMeshProUGUI>(true).text;
    static float Scale(string name) => Go(name).transform.localScale.x;
    static Image Img(string name) => Go(name).GetComponent<Image>();
    static string Scene => SceneManager.GetActiveScene().name;
    static UserConfig C => Play.Config;

    /// <summary>
    /// Checks that the popup is up and that its text is the current translation of the phrase, so
    /// it holds in any language.
    /// </summary>
    static void PopUp(string phrase)
    {
        Assert.True(Shown("PopUp"));
        Assert.Equal(LeanLocalization.GetTranslationText(phrase), Text("text"));
    }

    /// <summary>
    /// An item counts as owned when its Image shows the matching sprite from the colored preview
    /// list: "crazy" selects Crazy Cup teams, "ball" selects balls, anything else selects World Cup
    /// teams.
    /// </summary>
    static bool Colored(string list, string id) =>
        Img(id).sprite == (list == "crazy" ? ServiceSprites.Instance.GetCrazyTeamColoredPreviews() : list == "ball"
            ? ServiceSprites.Instance.GetBallColoredPreviews() : ServiceSprites.Instance.GetTeamColoredPreviews()).Find(s => s.name == id);

    [Fact]
    public void CoinsFollowTheBalanceAndTheEndlessPulseStopsOnDisable()
    {
        Play.Start();
        // The label follows the balance without a frame passing: 300 at start, 1234 after the set.
        Assert.Equal("300", Text("softCurrencyTxt"));
        C.softCurrency = 1234;
        Assert.Equal("1234", Text("softCurrencyTxt"));

        Engine.Run(0.3f);
        Transform endless = Go("endlessBtn").transform, play = Go("playBtn").transform.GetChild(0);
        Assert.NotEqual(1f, endless.localScale.x);
        Assert.NotEqual(1f, play.localScale.x);
        // Hiding the canvas freezes the endless button's pulse, while the play button's first
        // child keeps scaling.
        Go("Canvas").SetActive(false);
        float e = endless.localScale.x, p = play.localScale.x;
        Engine.Run(0.2f);
        Assert.Equal(e, endless.localScale.x);
        Assert.NotEqual(p, play.localScale.x);
    }

    [Fact]
    public void PlayResetsTheEndlessRunAndZombieLoadsItsScene()
    {
        Play.Start();
        C.neLevel = 3;
        C.nePartsPassed = 2;
        C.neIsAdWatched = C.neAreCoinsSpend = true;
        Play.Do("click playBtn");
        Assert.Equal("NewEndless", Scene);
        // Play zeroes the endless level and parts and clears both the ad and the coin flags before
        // NewEndless loads.
        Assert.True(C.neLevel == 0 && C.nePartsPassed == 0 && !C.neIsAdWatched && !C.neAreCoinsSpend);

        Play.Start();
        Play.Do("click zombieBtn");
        Assert.Equal("Zombie", Scene);
    }

    [Fact]
    public void WorldCupStartsANewCupWithTheGarageTeamUnlessOneIsStored()
    {
        Play.Start();
        C.wcStage = 4;
        Play.Do("click worldCupBtn");
        Assert.Equal("Table", Scene);
        // A new cup copies the garage team and restarts at stage 0. On the second pass the stored
        // "Green" team is kept.
        Assert.Equal(C.currentPlayerTeam, C.wcPlayerTeamId);
        Assert.Equal(0, C.wcStage);

        Play.Do("click homeBtn");
        C.wcPlayerTeamId = "Green";
        Play.Do("click worldCupBtn");
        Assert.Equal("Green", C.wcPlayerTeamId);
    }

    [Fact]
    public void WorldCupInProgressContinuesOrAsksBeforeResettingTheSavedMatch()
    {
        Play.Start();
        // With a cup in progress, the button stays on Menu and offers continuePanel instead.
        C.isWorldCupInProgress = true;
        C.wcStage = 2;
        C.saveTimeWC = 12;
        C.saveScorePlayerWC = C.saveScoreEnemyWC = 3;
        C.isSaveWatchADSWC = C.isSaveLastRoundWC = true;
        Play.Do("click worldCupBtn");
        Assert.Equal("Menu", Scene);
        Assert.True(Shown("continuePanel"));
        Play.Do("click continueBtn");
        Assert.Equal("Table", Scene);
        Assert.Equal(2, C.wcStage);

        Play.Do("click homeBtn");
        Play.Do("click worldCupBtn");
        Play.Do("click newGameBtn");
        // Starting anew asks first. "No" keeps the saved cup, while "Yes" clears every saved-match
        // field and puts the clock back to 60.
        PopUp("WCProgress lost");
        Play.Do("click noBtn");
        Assert.True(C.isWorldCupInProgress && Scene == "Menu");
        Play.Do("click newGameBtn");
        Play.Do("click yesBtn");
        Assert.Equal("Table", Scene);
        Assert.True(!C.isWorldCupInProgress && !C.wcRewardIsReady && C.wcStage == 0 && C.saveTimeWC == 60f);
        Assert.True(C.saveScorePlayerWC == 0 && C.saveScoreEnemyWC == 0 && !C.isSaveWatchADSWC && !C.isSaveLastRoundWC);
    }

    [Fact]
    public void CrazyCupWithARewardWaitingContinuesOrAsksBeforeResettingTheSavedMatch()
    {
        Play.Start();
        // A pending Crazy Cup reward is enough to bring up continuePanel.
        C.ccRewardisReady = true;
        C.saveTimeCC = 5;
        C.saveScorePlayerCC = C.saveScoreEnemyCC = 2;
        C.isSaveRewardADSCC = C.isSaveSoftCurrencyCC = C.isSaveLastRoundCC = true;
        Play.Do("click crazyBtn");
        Assert.True(Shown("continuePanel"));
        Play.Do("click continueBtn");
        Assert.Equal("CrazyCupMenu", Scene);

        Play.Do("click homeBtn");
        Play.Do("click crazyBtn");
        Play.Do("click newGameBtn");
        PopUp("CCProgress lost");
        Play.Do("click yesBtn");
        Assert.Equal("CrazyCupMenu", Scene);
        // Confirming the reset clears the reward, the in-progress flag and the scores, and the
        // clock goes back to 60.
        Assert.True(!C.ccRewardisReady && !C.isCrazyModeInProgress && C.saveTimeCC == 60 && C.saveScorePlayerCC == 0 && C.saveScoreEnemyCC == 0);
        Assert.True(!C.isSaveRewardADSCC && !C.isSaveSoftCurrencyCC && !C.isSaveLastRoundCC);
    }

    [Fact]
    public void PanelsOpenAndSocialButtonsAskForSignIn()
    {
        Play.Start();
        Play.Do("click customizationBtn");
        Assert.True(Shown("customizationPanel") && !Shown("mainPanel"));
        Play.Do("click customizationCloseBtn");
        Assert.True(!Shown("customizationPanel") && Shown("mainPanel"));
        Play.Do("click settingsBtn");
        Assert.True(Shown("settingsPanel"));
        Play.Do("click closeSettingsBtn");
        // Both social buttons answer with the same sign-in popup, which okBtn closes.
        foreach (string button in new[] { "achievementsBtn", "leaderboardBtn" })
        {
            Play.Do("click " + button);
            PopUp("GooglePlayLogin");
            Play.Do("click okBtn");
            Assert.False(Shown("PopUp"));
        }
    }

    [Fact]
    public void RemoveAdsIsRefusedUnpaidAndAPaidPurchaseHidesTheButtonForGood()
    {
        Play.Start();
        // Without a granted purchase, the tap shows CheckInternet and leaves ads_removed at 0.
        Play.Do("click removeAdsBtn");
        PopUp("CheckInternet");
        Play.Do("click okBtn");
        Assert.True(Shown("removeAdsBtn"));
        Assert.Equal(0, PlayerPrefs.GetInt("ads_removed"));

        AppStore.GrantNextPurchase();
        Play.Do("click removeAdsBtn");
        Assert.Equal(1, PlayerPrefs.GetInt("ads_removed"));
        Assert.False(Shown("removeAdsBtn"));
        // The hidden button stays hidden after a round trip through another scene, since it reads
        // the ads_removed pref.
        Play.Do("click worldCupBtn");
        Play.Do("click homeBtn");
        Assert.False(Shown("removeAdsBtn"));
    }

    [Fact]
    public void EscapeClosesEveryOverlayElseAsksToQuit()
    {
        Play.Start();
        // With a cup in progress, worldCupBtn opens continuePanel as an overlay instead of loading
        // Table.
        C.isWorldCupInProgress = true;
        // Each overlay covers the main buttons, so one is opened at a time.
        foreach (string taps in new[] { "settingsBtn languageBtn", "worldCupBtn", "achievementsBtn", "customizationBtn" })
        {
            foreach (string tap in taps.Split(' '))
            {
                Play.Do("click " + tap);
            }
            Play.Do("key Escape");
            foreach (string overlay in new[] { "customizationPanel", "settingsPanel", "languagesPanel", "continuePanel", "PopUp" })
            {
                Assert.False(Go(overlay).activeSelf, overlay);
            }
            Assert.True(Shown("mainPanel"));
        }

        // Escape with no overlay asks to quit. "No" leaves QuitRequested false, "Yes" sets it.
        Play.Do("key Escape");
        PopUp("QuitTheGame");
        Play.Do("click noBtn");
        Assert.False(Engine.QuitRequested);
        Play.Do("key Escape");
        Play.Do("click yesBtn");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ConfirmingAnotherLanguageRelocalizesAndReloadsTheMenu()
    {
        Play.Start();
        try
        {
            Play.Do("click settingsBtn");
            Play.Do("click languageBtn");
            // The selected language's button is opaque and the others are at half alpha. Clicking
            // one switches them before any confirm.
            Assert.True(Img("English").color.a == 1f && Img("Russian").color.a == 0.5f);
            Play.Do("click Russian");
            Assert.True(Img("English").color.a == 0.5f && Img("Russian").color.a == 1f && Text("Russian") == "Russian");
            Assert.Equal(1f, Go("Russian").GetComponentInChildren<TextMeshProUGUI>().color.a);
            int loads = Scenes.Loads;
            // Confirming a new language reloads the menu exactly once and relocalizes the team
            // names.
            Play.Do("click confirmBTN");
            Assert.Equal("Russian", LeanLocalization.CurrentLanguage);
            Assert.Equal(loads + 1, Scenes.Loads);
            Assert.Equal(LeanLocalization.GetTranslationText("Red"), ServiceXML.Instance.teams[0].name);
            Assert.NotEqual("Red", ServiceXML.Instance.teams[0].name);
            Play.Do("click achievementsBtn");
            PopUp("GooglePlayLogin");
            Play.Do("click okBtn");

            Play.Do("click settingsBtn");
            Play.Do("click languageBtn");
            Assert.Equal(1f, Img("Russian").color.a);
            // Confirming the language already in use only closes the panel, with no extra load.
            Play.Do("click confirmBTN");
            Assert.False(Shown("languagesPanel"));
            Assert.Equal(loads + 1, Scenes.Loads);
            Play.Do("click languageBtn");
            Play.Do("click English");
            // Picking another language and closing discards it.
            Play.Do("click closeBTN");
            Assert.False(Shown("languagesPanel"));
            Assert.Equal("Russian", LeanLocalization.CurrentLanguage);
        }
        finally
        {
            // English and its team names are restored even if an assertion fails, because later
            // tests compare English texts.
            LeanLocalization.CurrentLanguage = "English";
            ServiceXML.Instance.LocalizeNames();
        }
    }

    [Fact]
    public void ScrollingShowsEachPriceStateAndOwnedItemsLeadThroughThePages()
    {
        Play.Start("Table");
        // Scroll positions center different teams: 0.3 gives Blue at 200 coins, 0.65 an ad item at
        // 0/3, 0.9 Purple for money, and 0 the owned Red with no price button.
        Play.Do("scroll teamWCPreviewScroll 0.3");
        Assert.True(Scale("Blue") == 1.3f && Scale("Red") == 1f && Text("teamNameTXT") == "Blue");
        Assert.True(Shown("buttonForCoins") && Text("buttonForCoinsTxt") == "200" && !Shown("buttonForAdd") && !Shown("buttonForMoney"));
        Play.Do("scroll teamWCPreviewScroll 0.65");
        Assert.True(Shown("buttonForAdd") && Text("buttonForAddTxt") == "0/3" && !Shown("buttonForCoins"));
        Play.Do("scroll teamWCPreviewScroll 0.9");
        Assert.True(Shown("buttonForMoney") && !Shown("buttonForAdd") && Text("teamNameTXT") == "Purple");
        Play.Do("scroll teamWCPreviewScroll 0");
        Assert.True(!Shown("buttonForMoney") && !Shown("buttonForAdd") && !Shown("buttonForCoins") && Scale("Red") == 1.3f);

        // An owned item lets confirm advance through ball, field and confirm pages in turn.
        foreach (string page in new[] { "ballPage", "fieldPage", "confirmPage" })
        {
            Play.Do("click confirmChoiceBTN");
            Assert.True(Shown(page), page);
        }
    }

    [Fact]
    public void CoinPricedItemsNeedEnoughCoins()
    {
        Play.Start("Table");
        // Green at 0.5 costs more than the 300 coins, so nothing is charged or granted.
        Play.Do("scroll teamWCPreviewScroll 0.5");
        Play.Do("click confirmChoiceBTN");
        PopUp("NoMoney");
        Assert.True(C.softCurrency == 300 && !C.purchasedTeams.Contains("Green"));
        Play.Do("click okBtn");

        Play.Do("scroll teamWCPreviewScroll 0.3");
        // Blue costs 200, leaving 100. The tile turns colored and the page stays on the team list
        // until confirm is pressed again.
        Play.Do("click confirmChoiceBTN");
        Assert.True(C.softCurrency == 100 && C.purchasedTeams.Contains("Blue") && Colored("team", "Blue"));
        Assert.True(!Shown("buttonForCoins") && Text("softCurrencyTxt") == "100" && Shown("teamPage"));
        Play.Do("click confirmChoiceBTN");
        Assert.True(Shown("ballPage"));
    }

    [Fact]
    public void EachWatchedAdCountsAndMeetingAPriceBuysEveryAdItemAtIt()
    {
        Play.Start("Table");
        Play.Do("scroll teamWCPreviewScroll 0.65");
        // Each confirm on an ad item watches one ad: 1/3, then 3/3, which buys Yellow and the
        // IceBall together. NightField is not bought and coins stay at 300.
        Play.Do("click confirmChoiceBTN");
        Assert.Equal("1/3", Text("buttonForAddTxt"));
        Play.Do("click confirmChoiceBTN");
        Play.Do("click confirmChoiceBTN");
        Assert.Equal(3, C.customizationAdsWatched);
        Assert.True(C.purchasedTeams.Contains("Yellow") && Colored("team", "Yellow") && !Shown("buttonForAdd"));
        Assert.True(C.purchasedBalls.Contains("IceBall") && Colored("ball", "IceBall"));
        Assert.DoesNotContain("NightField", C.purchasedFields);
        Assert.Equal(300, C.softCurrency);

        // The Crazy Cup menu shows only teams, yet the same ads buy the ball as well.
        C.purchasedTeams.Remove("Yellow");
        // Ownership and the ad count are reset so the same purchase can be repeated from the Crazy
        // Cup menu.
        C.purchasedBalls.Remove("IceBall");
        C.customizationAdsWatched = 0;
        Preloader.Instance.LoadNewScene("CrazyCupMenu");
        Engine.Run(0.1f);
        Play.Do("scroll teamWCPreviewScroll 0.65");
        for (int i = 0; i < 3; i++)
        {
            Play.Do("click confirmChoiceBTN");
        }
        Assert.True(C.purchasedTeams.Contains("Yellow") && C.purchasedBalls.Contains("IceBall") && Colored("team", "Yellow"));
    }

    [Fact]
    public void MoneyItemsOpenThePackWhichOnlyAPaidPurchaseGrants()
    {
        Play.Start("Table");
        Play.Do("scroll teamWCPreviewScroll 0.9");
        Play.Do("click confirmChoiceBTN");
        Assert.True(Shown("packPanel"));
        // Without a granted purchase the pack buy does nothing. With one, packBTN grants Ninja and
        // Pirate, hides itself and switches to the crazy list.
        Play.Do("click packPanelBuyBTN");
        Assert.DoesNotContain("Ninja", C.purchasedTeams);
        Play.Do("click packPanelCancelBTN");
        Assert.False(Shown("packPanel"));

        AppStore.GrantNextPurchase();
        Play.Do("click packBTN");
        Assert.True(C.purchasedTeams.Contains("Ninja") && C.purchasedTeams.Contains("Pirate"));
        Assert.True(!Shown("packBTN") && !Shown("packPanel") && Shown("crazyPanel") && !Shown("worldCupPanel"));
        Assert.True(Colored("crazy", "Ninja") && Colored("crazy", "Pirate"));
    }

    [Fact]
    public void TabsSwitchTheListTheConfirmAndTheRandomPrice()
    {
        Play.Start("Table");
        Play.Do("click crazyBTN");
        // The crazy tab prices random at 500, starts on Ninja and fades the World Cup tab to 0.5.
        Assert.True(Shown("crazyPanel") && !Shown("worldCupPanel") && Text("randomBtn") == "500" && Text("teamNameTXT") == "Ninja");
        Assert.Equal(0.5f, Img("worldCupBTN").color.a);
        C.softCurrency = 600;
        Play.Do("scroll teamCrazyPreviewScroll 0.6");
        // Robot costs 500 of the 600 coins, and the next confirm records it as the chosen team.
        Play.Do("click confirmChoiceBTN");
        Assert.True(C.purchasedTeams.Contains("Robot") && C.softCurrency == 100 && Colored("crazy", "Robot"));
        Play.Do("click confirmChoiceBTN");
        Assert.True(Shown("ballPage"));
        Assert.Equal("Robot", C.wcPlayerTeamId);

        Play.Start("Table");
        Play.Do("click crazyBTN");
        Play.Do("click worldCupBTN");
        Assert.True(Shown("worldCupPanel") && Text("randomBtn") == "200" && Text("teamNameTXT") == "Red");
    }

    [Fact]
    public void RandomPurchaseChargesTheSectionPriceAndSpinsToAnOwnedPrize()
    {
        Play.Start("Table");
        C.softCurrency = 100;
        // 100 coins is below the 200 price, so only NoMoney is shown.
        Play.Do("click randomBtn");
        PopUp("NoMoney");
        Play.Do("click okBtn");
        Assert.Equal(100, C.softCurrency);

        C.softCurrency = 300;
        Play.Do("click randomBtn");
        Assert.True(C.softCurrency == 100 && Shown("randomPurchasePanel"));
        // Single fails unless exactly one of the two teams was won.
        string prize = new[] { "Blue", "Green" }.Single(C.purchasedTeams.Contains);
        // The spin ends within 4.2 s, leaving the prize colored and named.
        Engine.Run(4.2f);
        Assert.False(Shown("randomPurchasePanel"));
        Assert.True(Colored("team", prize));
        Assert.Equal(prize, Text("teamNameTXT"));

        // With every prize owned, random refuses with NoRandomPurchase and charges nothing.
        C.purchasedTeams.AddRange(new[] { "Blue", "Green" });
        Play.Do("click randomBtn");
        PopUp("NoRandomPurchase");
        Assert.Equal(100, C.softCurrency);
    }

    [Fact]
    public void AdButtonPaysUnlessNoVideoAndShareFirstPaysOnce()
    {
        Play.Start("Table");
        Play.Do("click adBtn");
        // A rewarded video pays 150 (300 → 450). With no video ready, No Ads shows and nothing is
        // paid.
        Assert.Equal(450, C.softCurrency);
        ServiceIronSource.Instance.VideoReady = false;
        Play.Do("click adBtn");
        PopUp("No Ads");
        Play.Do("click okBtn");
        Assert.Equal(450, C.softCurrency);

        string file = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.Delete(file);
        Play.Do("click shareBtn");
        Assert.True(C.softCurrency == 950 && PlayerPrefs.HasKey("shared") && !Shown("shareBtn"));
        // The shared screenshot is a PNG, whose signature begins with byte 0x89. Sharing pays 500
        // once and hides the button, which stays hidden on later pages.
        Assert.Equal(0x89, File.ReadAllBytes(file)[0]);
        Play.Do("click confirmChoiceBTN");
        Assert.False(Shown("shareBtn"));
    }

    [Fact]
    public void ConfirmPageShowsTheChoiceAndSavesItOnConfirm()
    {
        Play.Start("Table");
        // FireBall is made owned so the ball page can move past it.
        C.purchasedBalls.Add("FireBall");
        Play.Do("click confirmChoiceBTN");
        Play.Do("scroll ballPreviewScroll 0.3");
        Play.Do("click confirmChoiceBTN");
        Play.Do("click confirmChoiceBTN");
        Assert.True(Text("teamCofirmTxt") == "Red" && Text("ballCofirmTxt") == "Fire" && Text("fieldCofirmTxt") == "Grass");
        Assert.True(Shown("editChoiseBTN") && !Shown("randomBtn") && !Shown("adBtn"));
        Play.Do("click editChoiseBTN");
        Assert.True(Shown("teamPage") && !Shown("confirmPage"));

        // Four confirms pass team, ball, field and confirm page and save the choice into the World
        // Cup fields.
        for (int i = 0; i < 4; i++)
        {
            Play.Do("click confirmChoiceBTN");
        }
        Assert.False(Shown("chooseTeamPanel"));
        Assert.True(C.wcPlayerTeamId == "Red" && C.currentBallWC == "FireBall" && C.currentFieldWC == "GrassField");
    }

    [Fact]
    public void StripsSnapToTheNearestTileInTheDragsDirectionAndButtonsShrinkWhilePressed()
    {
        Play.Start("Table");
        Play.Do("scroll teamWCPreviewScroll 0.39");
        // Tiles are 100 apart. 0.39 snaps to -200 (Green), and scrolling back to 0.2 snaps to
        // -100.
        Assert.Equal(-200f, Go("teamWCPreviewScroll").transform.localPosition.x);
        Assert.True(Scale("Green") == 1.3f && Text("teamNameTXT") == "Green");
        Play.Do("scroll teamWCPreviewScroll 0.2");
        Assert.Equal(-100f, Go("teamWCPreviewScroll").transform.localPosition.x);

        // Pressing shrinks the button to 0.9, and the click's release restores 1.
        Go("randomBtn").GetComponent<ButtonVisualBehaviour>().OnPointerDown(new PointerEventData());
        Assert.Equal(0.9f, Scale("randomBtn"));
        Play.Do("click randomBtn");
        Assert.Equal(1f, Scale("randomBtn"));
    }

    [Fact]
    public void NewCrazyRunPicksATeamThenOpensTheLevels()
    {
        Play.Start();
        C.ccPlayerTeamId = "Blue";
        C.levelStage = 5;
        PlayerPrefs.SetInt("LastAnimatedStar", 2);
        Play.Do("click crazyBtn");
        // A new run clears the team, the stage and LastAnimatedStar, then opens the team page.
        Assert.True(C.ccPlayerTeamId == null && C.levelStage == 0 && PlayerPrefs.GetInt("LastAnimatedStar") == 0);
        Assert.True(Shown("teamPage"));
        // The team choice lies over the levels: their confirm can't be pressed before a team is.
        Assert.Equal("no active button named confirmBtn", Commands.Run("click confirmBtn"));

        Play.Do("click confirmChoiceBTN");
        Assert.True(C.ccPlayerTeamId == "Red" && C.isCrazyModeInProgress && !Shown("chooseTeamPanel"));
        // One level preview per Crazy Cup config. The background fades in to full alpha within 0.6
        // s.
        Assert.Equal(ServiceXML.Instance.GetAllCCConfigs().Count, Engine.Objects.Count(o => o.GetComponent<CrazyModeLevelPreview>() != null));
        Assert.True(Img("backgroundImage").color.a < 1f);
        Engine.Run(0.6f);
        Assert.Equal(1f, Img("backgroundImage").color.a);
        Play.Do("click confirmBtn");
        Assert.Equal("CrazyCup", Scene);
    }

    [Fact]
    public void RunInProgressOpensOnTheCurrentStagesPageAndOnlyItCanStart()
    {
        Play.Start();
        C.isCrazyModeInProgress = true;
        C.ccPlayerTeamId = "Red";
        C.levelStage = 7;
        Play.Do("click crazyBtn");
        Play.Do("click continueBtn");
        Assert.False(Shown("chooseTeamPanel"));
        // Stage 7 opens the strip at -2200 with the third field's background, and one star is lit
        // on the third preview.
        Assert.Equal(-2200f, Go("previewParent").transform.localPosition.x);
        var fields = ServiceSprites.Instance.GetFieldColoredPreviews();
        Assert.Equal(fields[2], Img("backgroundImage").sprite);
        var stars = Go("previewParent").transform.GetChild(2);
        Assert.True(stars.Find("star1").gameObject.activeSelf && !stars.Find("star2").gameObject.activeSelf);

        Play.Do("scroll previewParent 0.1");
        Assert.True(Go("previewParent").transform.localPosition.x == 0 && Img("backgroundImage").sprite == fields[0]);
        // Only the current stage's page can start: at the first page confirm is not interactable,
        // at 0.6 it is.
        Assert.False(Go("confirmBtn").GetComponent<Button>().interactable);
        Play.Do("scroll previewParent 0.6");
        Assert.True(Go("confirmBtn").GetComponent<Button>().interactable);
    }

    [Fact]
    public void CrazyMenuButtonsRemoveAdsAndEscape()
    {
        Play.Start("CrazyCupMenu");
        Play.Do("click confirmChoiceBTN");
        Play.Do("click settingsBtn");
        Assert.True(Shown("settingsPanel"));
        Play.Do("key Escape");
        Assert.False(Shown("settingsPanel"));
        Play.Do("click removeAdsBtn");
        PopUp("CheckInternet");
        // Escape closes the popup as it does the settings panel.
        Play.Do("key Escape");
        Assert.False(Shown("PopUp"));
        AppStore.GrantNextPurchase();
        Play.Do("click removeAdsBtn");
        Assert.False(Shown("removeAdsBtn"));
        Play.Do("click mainMenuBtn");
        Assert.Equal("Menu", Scene);

        Play.Do("click crazyBtn");
        Play.Do("click continueBtn");
        Assert.False(Shown("removeAdsBtn"));
        Play.Do("key Escape");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void RateUsOpensOnceWhenReadyAndNoRewardWaits()
    {
        Play.Start();
        // While a reward waits, rate-us stays closed and still ready. Without one it opens once
        // and is used up, Escape closes it without leaving the scene, and it does not return.
        C.rateUsIsReady = C.ccRewardisReady = true;
        Preloader.Instance.LoadNewScene("CrazyCupMenu");
        Engine.Run(0.1f);
        Assert.True(!Shown("RateUsPanel") && C.rateUsIsReady);

        C.ccRewardisReady = false;
        Preloader.Instance.LoadNewScene("CrazyCupMenu");
        Engine.Run(0.1f);
        Assert.True(Shown("RateUsPanel") && !C.rateUsIsReady);
        Play.Do("key Escape");
        Assert.True(!Shown("RateUsPanel") && Scene == "CrazyCupMenu");
        Preloader.Instance.LoadNewScene("CrazyCupMenu");
        Engine.Run(0.1f);
        Assert.False(Shown("RateUsPanel"));
    }
}
