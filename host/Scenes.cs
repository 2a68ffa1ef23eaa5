// The scenes and prefabs the scripts load, built as the Unity scene files would lay them out.
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Wiring;

/// <summary>
/// Builds every scene and prefab in code. Register ties each scene name to a builder method and
/// prepares the zombie packs and buff prefabs. Each builder creates objects, adds the game's
/// components and assigns their fields by name. Commands.Then compares Loads before and after a
/// frame to tell whether a scene was built.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer numbers for the players and the player keeper, for the zombies and the enemy keeper,
    /// and for the ball. The crates take the "Destroyable" layer by name instead.
    /// </summary>
    const int PlayerLayer = 9, ZombieLayer = 10, BallLayer = 11;

    /// <summary>
    /// Filled by Register and copied into ZMManager by ZombieScene. Register must therefore run
    /// before the Zombie scene is built, since a new List built from null throws.
    /// </summary>
    static List<GameObject> buffPrefabs;

    // How many scenes have been built so far.
    public static int Loads { get; private set; }

    /// <summary>
    /// Program calls this before its first LoadScene, so every name below is known when the
    /// Preloader loads.
    /// </summary>
    public static void Register()
    {
        // The keys are the names handed to SceneManager.LoadScene; Program loads "Preloader" by
        // this name.
        var builders = new Dictionary<string, System.Action>
        {
            ["Preloader"] = PreloaderScene,
            ["Menu"] = MenuScene,
            ["Table"] = TableScene,
            ["CrazyCupMenu"] = CrazyCupMenuScene,
            ["CrazyCup"] = CrazyCupScene,
            ["Zombie"] = ZombieScene,
            ["NewEndless"] = NewEndlessScene,
        };
        foreach (var scene in builders)
        {
            // The wrapper counts the load and then builds. Each lambda captures its own loop
            // variable (foreach makes a fresh one per pass), so each name calls its own builder.
            SceneManager.Register(scene.Key, () =>
            {
                // Counted before the build, so a builder that throws still counts as a load and
                // Then still runs its second frame.
                Loads++;
                scene.Value();
            });
        }

        // ZMManager loads one pack per name in the wave data.
        foreach (string pack in ServiceXML.Instance.GetZombieWaves().SelectMany(w => w.zombiePacks).Select(p => p.packPrefabName).Distinct())
        {
            // Distinct registers each resource path once, even when several waves use the same
            // pack. ServiceXML must already hold the wave data here.
            Resources.Register("Prefabs/ZombiePacks/" + pack, Engine.Asset(() => NewPack(pack)));
        }
        // Kept in this order: the bomb (built at the origin with its hidden explosion), then the
        // freeze buff, then the speed-up buff.
        buffPrefabs = new List<GameObject>
        {
            Engine.Asset(() => NewBomb(null, Vector3.zero)),
            Engine.Asset(() => NewBuff<FreezeBuff>("FreezeBuff")),
            Engine.Asset(() => NewBuff<SpeedUpBuff>("SpeedUpBuff")),
        };
    }

    /// <summary>
    /// Two bare objects whose components do the preloading. Commands.Show reads the coin count
    /// through MainRoot.Instance.
    /// </summary>
    static void PreloaderScene()
    {
        Obj("MainRoot").AddComponent<MainRoot>();
        Obj("Preloader").AddComponent<Preloader>();
    }

    /// <summary>
    /// The menu canvas holds MainMenu. Its main panel holds the mode and option buttons, and the
    /// side panels are filled directly under the canvas.
    /// </summary>
    static void MenuScene()
    {
        Transform canvas = Ui("Canvas", null).transform;
        var menu = canvas.gameObject.AddComponent<MainMenu>();
        GameObject main = Ui("mainPanel", canvas);
        Set(menu, "mainMenu", main);
        AutoFill(menu, main.transform, "playBtn", "endlessBtn", "zombieBtn", "crazyBtn", "worldCupBtn", "customizationBtn",
            "settingsBtn", "achievementsBtn", "leaderboardBtn", "removeAdsBtn");
        AutoFill(menu, canvas, "softCurrencyTxt", "customizationPanel", "continuePanel", "freeGiftPanel");
        // These calls find their parent panels through the menu's fields filled on the previous
        // line, so they must come after it.
        AutoFill(menu, Tr(menu, "customizationPanel"), "customizationCloseBtn");
        AutoFill(menu, Tr(menu, "continuePanel"), "continueBtn", "newGameBtn");
        // The remove-ads button starts hidden: the menu only ever shows it, while ads are not removed.
        foreach (string panel in new[] { "customizationPanel", "continuePanel", "freeGiftPanel", "removeAdsBtn" })
        {
            // Hidden only after their children exist. A panel that is inactive is left out of the
            // panels and buttons that Commands.Show reports.
            Tr(menu, panel).gameObject.SetActive(false);
        }
        // The settings panel is built hidden, and its close button hides it again without any
        // script.
        Set(menu, "settingsPanel", NewSettings(canvas));
        PopUpUI popUp = NewPopUp(canvas);
        // The same pop-up fills both the component field and the GameObject field.
        Set(menu, "popUp", popUp);
        Set(menu, "popupPanel", popUp.gameObject);
    }

    /// <summary>
    /// The table scene is only the team choice, with its own settings panel and pop-up.
    /// </summary>
    static void TableScene()
    {
        Transform canvas = Ui("Canvas", null).transform;
        GameObject settings = NewSettings(canvas);
        NewChooseTeam(canvas, settings, NewPopUp(canvas));
    }

    static void CrazyCupMenuScene()
    {
        Transform canvas = Ui("Canvas", null).transform;
        GameObject settings = NewSettings(canvas);
        PopUpUI popUp = NewPopUp(canvas);
        // The team choice starts first: its Start fills the team page, which a run in progress then hides.
        ChooseTeam team = NewChooseTeam(canvas, settings, popUp);
        var select = Ui("CrazyModeLevelSelection", canvas).AddComponent<CrazyModeLevelSelection>();
        GameObject levels = Ui("levelSelectionPanel", select.transform);
        ((RectTransform)levels.transform).rect = new Rect(0, 0, 1100, 100);
        // The selection gets its own copy of the field previews list.
        Set(select, "fieldSprites", new List<Sprite>(ServiceSprites.Instance.GetFieldColoredPreviews()));
        Set(select, "levelSelectionPanel", levels);
        // A prefab factory; the selection makes one preview from it per level.
        Set(select, "levelPreviewPrefab", Engine.Asset(() =>
        {
            // A page of the level scroll is 1100 wide, as the selection's scroll step says.
            var preview = Ui("CrazyModeLevelPreview", null).AddComponent<CrazyModeLevelPreview>();
            ((RectTransform)preview.transform).rect = new Rect(0, 0, 1100, 100);
            preview.gameObject.AddComponent<Image>();
            AutoFill(preview);
            return preview.gameObject;
        }));
        // The rating prompt is wired first and then hidden, so the selection can show it later.
        var rateUs = Ui("RateUsPanel", canvas).AddComponent<RateUs>();
        AutoFill(rateUs);
        rateUs.gameObject.SetActive(false);
        // The team choice lies over the level selection (under the rating prompt, settings and pop-ups); its panel is the
        // selection's team panel.
        OnTop(team, rateUs, settings.transform, popUp);
        // The selection's team panel is the very object ChooseTeam shows and hides, so both
        // scripts act on one panel.
        Set(select, "teamSelectionPanel", Get(team, "panel"));
        Set(select, "settingsPanel", settings);
        Set(select, "popUp", popUp);
        Set(select, "popUpPanel", popUp.gameObject);
        Set(select, "rateUs", rateUs);
        Set(select, "rateUsPanel", rateUs.gameObject);
        // Fills the remaining fields under the level panel, previewParent among them, which the
        // next step needs.
        AutoFill(select, levels.transform);
        // The preview strip scrolls itself, and each change calls the selection's handler and then
        // the snap.
        NewScroll(Tr(select, "previewParent"), select.OnLevelPreviewScrollValueChanged);
    }

    static void CrazyCupScene()
    {
        // A fixed field: walls at y -16 and 16, goals in front of them, a keeper before each goal,
        // three crates and a bomb.
        Obj("CCManager").AddComponent<CCManager>();
        Obj("EndlessCustomizeManager").AddComponent<EndlessCustomizeManager>();
        var managers = Obj("GameManagers").AddComponent<GameManagers>();
        // Camera at z -10; its size of 16.5 shows 33 units of height.
        AutoFill(NewCamera(new Vector3(0, 0, -10)).AddComponent<CameraController>());
        Walls(null, -16f, 16f, 40f);
        NewTeam(null, new Vector3(0, -8));
        // Each goal lies behind a keeper, in front of the end wall, and is reached before it.
        Box("EnemyGoal", null, new Vector3(0, 15.1f), new Vector2(5, 0.8f), true).gameObject.AddComponent<EnemyGoal>();
        // Both goals use EnemyGoal. The lower one is marked as the player's side; the upper keeps
        // the component's own side.
        Box("PlayerGoal", null, new Vector3(0, -15.1f), new Vector2(5, 0.8f), true).gameObject.AddComponent<EnemyGoal>().side = GoalkeeperBot.TypeGoalkeeper.PLAYER;
        // The keepers stand at y plus and minus 13, with boxes 3.38 tall (11.31 to 14.69). The
        // goal boxes start at 14.7, just past the keepers.
        NewKeeper("PlayerKeeper", null, new Vector3(0, -13), GoalkeeperBot.TypeGoalkeeper.PLAYER);
        NewKeeper("EnemyKeeper", null, new Vector3(0, 13), GoalkeeperBot.TypeGoalkeeper.ENEMY);
        // The ball waits on the player's keeper, who passes it up at kick-off.
        managers.ball = NewBall(new Vector3(0, -13), false);
        // The first crate lies within the bomb's reach.
        foreach (Vector3 at in new[] { new Vector3(-2, -2), new Vector3(3, 3), new Vector3(0, 6) })
        {
            // Crates at (-2,-2), (3,3) and (0,6). The bomb at (0,-2) lies 2 units from the first
            // crate.
            GameObject crate = Box("Crate", null, at, new Vector2(1.5f, 1.5f), false).gameObject;
            // Tagged and layered so that whatever looks for obstacles finds them by tag and by the
            // Destroyable layer.
            crate.tag = "Obstacle";
            crate.layer = LayerMask.NameToLayer("Destroyable");
            crate.AddComponent<SkeletonAnimation>();
            crate.AddComponent<DestroyableObstacle>();
        }
        NewBomb(null, new Vector3(0, -2));
    }

    static void ZombieScene()
    {
        Obj("EndlessCustomizeManager").AddComponent<EndlessCustomizeManager>();
        var managers = Obj("GameManagers").AddComponent<GameManagers>();
        var zm = Obj("ZMManager").AddComponent<ZMManager>();
        var end = Ui("ZMEndMatchUI", null).AddComponent<ZMEndMatchUI>();
        PopUpUI popUp = NewPopUp(null);

        // The camera controller is set on ZMManager directly and then filled by AutoFill.
        zm.cameraController = NewCamera(new Vector3(0, 0, -10)).AddComponent<CameraController>();
        AutoFill(zm.cameraController);
        // The top wall's face (35) keeps the ball within reach of the packs' spawn row (y 33, reaching 34.69).
        Walls(null, -33f, 35.5f, 80f);
        // The team stands at y -30, 3 above the bottom wall at -33.
        PlayerTeamController team = NewTeam(null, new Vector3(0, -30));
        // The ball rests on the middle player's body; its collider wakes at kick-off and the body sends it up.
        managers.ball = NewBall(team.transform.GetChild(1).Find("Body").position, false);

        // The crowd's trigger box sits at y -36, below the bottom wall, with four idle people
        // inside it at x -4.5, -1.5, 1.5 and 4.5.
        var people = Box("PeopleIdleController", null, new Vector3(0, -36), new Vector2(13, 2), true).gameObject.AddComponent<PeopleIdleController>();
        for (int i = 0; i < 4; i++)
        {
            GameObject person = Obj("PeopleIdle" + (i + 1), people.transform, new Vector3(-4.5f + 3 * i, 0));
            // The people's renderers start disabled.
            person.AddComponent<MeshRenderer>().enabled = false;
            var anim = person.AddComponent<SkeletonAnimation>();
            var idle = person.AddComponent<PeopleIdle>();
            idle.anim = anim;
            idle.skin = "People";
        }

        // ZMManager gets a copy of the list, so changes there leave buffPrefabs as Register built
        // it.
        Set(zm, "buffPrefabs", new List<GameObject>(buffPrefabs));
        Set(zm, "enemyContainer", Obj("EnemyContainer"));
        Set(zm, "buffContainer", Obj("BuffContainer"));
        Set(zm, "endMatch", end);
        Set(zm, "peopleController", people);
        // The pause panel and victory background are filled first, because the next two lines find
        // their children through them.
        AutoFill(zm, null, "pausePanel", "backgroundVictory");
        AutoFill(zm, Tr(zm, "pausePanel"), "resumeBtn", "homeBtn", "soundBtn", "musicBtn");
        AutoFill(zm, Tr(zm, "backgroundVictory"), "title0", "title1", "title2");
        AutoFill(zm);
        // Relies on AutoFill(zm) just above having filled timerText1 to timerText3. Each timer
        // gets its digit ("1", "2", "3") and starts hidden.
        for (int i = 1; i <= 3; i++)
        {
            var timer = (TextMeshProUGUI)Get(zm, "timerText" + i);
            timer.text = i.ToString();
            timer.gameObject.SetActive(false);
        }
        // Hidden after their buttons and titles are filled, so those fields keep their objects.
        Tr(zm, "pausePanel").gameObject.SetActive(false);
        Tr(zm, "backgroundVictory").gameObject.SetActive(false);

        // The end-match UI is wired to the manager and the pop-up before its own panels are
        // filled.
        Set(end, "zmManager", zm);
        Set(end, "popUp", popUp);
        AutoFill(end, null, "endMatchPanel");
        // Reads endMatchPanel straight after the AutoFill above has filled it.
        AutoFill(end, end.endMatchPanel.transform, "rematchPanel", "sharePanel", "homeButton", "startNewButton", "resultText", "bestText", "shareButton");
        AutoFill(end, Tr(end, "rematchPanel"), "adSlider", "rematchButton");
        AutoFill(end, Tr(end, "rematchButton"), "adText", "coinsText");
        AutoFill(end, Tr(end, "sharePanel"));
        Tr(end, "sharePanel").gameObject.SetActive(false);
        // The whole end panel starts hidden, with the share panel inside it hidden as well.
        end.endMatchPanel.SetActive(false);
    }

    static void NewEndlessScene()
    {
        Obj("NewEndlessCustomizeManager").AddComponent<NewEndlessCustomizeManager>();
        var managers = Obj("GameManagers").AddComponent<GameManagers>();
        var endless = Obj("EndlessManager").AddComponent<EndlessManager>();
        // Every moving part hangs off this camera; in this scene it gets NewCameraController, not
        // CameraController.
        GameObject camera = NewCamera(new Vector3(0, 0, -10));
        endless.cameraController = camera.AddComponent<NewCameraController>();

        // The team, the goal and the end walls ride with the camera from part to part; the keepers follow moveGate.
        Walls(camera.transform, -10.5f, 9.5f, 4000f);
        // The team's local y of -5 under the camera puts the players' bodies at world y -5 + 0.6 =
        // -4.4 while the camera sits at y 0.
        PlayerTeamController team = NewTeam(camera.transform, new Vector3(0, -5));
        Box("EnemyGoal", camera.transform, new Vector3(0, 8), new Vector2(5, 1), true).gameObject.AddComponent<EnemyGoal>();
        // The player keeper is unparented at y -8.5. The enemy keeper goes under DynamicObjects,
        // which the tutorial is given.
        NewKeeper("PlayerKeeper", null, new Vector3(0, -8.5f), GoalkeeperBot.TypeGoalkeeper.PLAYER);
        GameObject dynamicObjects = Obj("DynamicObjects");
        NewKeeper("EnemyKeeper", dynamicObjects.transform, new Vector3(0, 5.5f), GoalkeeperBot.TypeGoalkeeper.ENEMY);
        // Kicked to the left at body height, the ball meets the rightmost player.
        managers.ball = NewBall(new Vector3(5.5f, team.transform.GetChild(2).Find("Body").position.y), true);

        var tutorial = Ui("EndlessTutorial", null).AddComponent<EndlessTutorial>();
        Set(tutorial, "dynamicObjects", dynamicObjects);
        Set(tutorial, "ball", managers.ball.gameObject);
        Set(tutorial, "cameraTransform", camera.transform);
        Set(tutorial, "scrollController", team);
        Set(tutorial, "popUp", NewPopUp(null));
        // The tutorial's topPanel list holds a single panel.
        Set(tutorial, "topPanel", new List<GameObject> { Ui("topPanel", tutorial.transform) });
        // The demo animation and its OK button lie on the tint, and go when it goes.
        AutoFill(tutorial, null, "tint");
        // The animation is made a child of the tint, so hiding the tint hides it too.
        Set(tutorial, "tutorialAnimation", Ui("tutorialAnimation", Tr(tutorial, "tint")).AddComponent<SkeletonGraphic>());
        AutoFill(tutorial, Tr(tutorial, "tint"), "okBTN");
        AutoFill(tutorial);
        // These names must have been filled by AutoFill(tutorial) just above, since Tr finds them
        // through the tutorial's fields.
        foreach (string hidden in new[] { "tutorialWall", "tint", "okBTN", "welcomeText", "thumbsText", "bodyPartsText", "scoreText" })
        {
            Tr(tutorial, hidden).gameObject.SetActive(false);
        }
    }

    // ChooseTeam with its pages, scrolls of preview tiles and bottom buttons, all inside its panel.
    static ChooseTeam NewChooseTeam(Transform parent, GameObject settings, PopUpUI popUp)
    {
        // Everything ChooseTeam drives is built under chooseTeamPanel, which other scripts treat
        // as the team panel.
        var team = Ui("ChooseTeam", parent).AddComponent<ChooseTeam>();
        GameObject panel = Ui("chooseTeamPanel", team.transform);
        Set(team, "panel", panel);
        Set(team, "settingsPanel", settings);
        Set(team, "popUp", popUp);
        foreach (string tile in new[] { "teamPreviewPrefab", "ballPreviewPrefab", "fieldPreviewPrefab" })
        {
            // Each tile field gets its own factory, and each factory makes a bare Image object.
            Set(team, tile, Engine.Asset(() => ((Image)Ui("Tile", null, typeof(Image))).gameObject));
        }
        // The pages and buttons come first; each later AutoFill finds its parent through a field
        // filled before it.
        AutoFill(team, panel.transform, "teamPage", "ballPage", "fieldPage", "confirmPage", "randomPurchasePanel", "packPanel",
            "editChoiseBTN", "confirmChoiceBTN", "adBtn", "adLoading", "randomBtn", "homeBtn", "shareBtn", "settingsBtn",
            "softCurrencyTxt", "packBTN");
        // The tab panels lie under the tab buttons.
        AutoFill(team, Tr(team, "teamPage"), "worldCupPanel", "crazyPanel");
        AutoFill(team, Tr(team, "teamPage"), "teamNameTXT", "worldCupBTN", "crazyBTN");
        AutoFill(team, Tr(team, "worldCupPanel"), "teamWCPreviewScroll");
        AutoFill(team, Tr(team, "crazyPanel"), "teamCrazyPreviewScroll");
        AutoFill(team, Tr(team, "ballPage"), "ballPreviewScroll", "ballNameTXT");
        AutoFill(team, Tr(team, "fieldPage"), "fieldPreviewScroll", "fieldNameTXT");
        AutoFill(team, Tr(team, "confirmPage"), "teamCofirmImg", "teamCofirmTxt", "fieldCofirmImg", "fieldCofirmTxt", "ballCofirmImg", "ballCofirmTxt");
        // The three purchase buttons sit under the confirm button, and their texts sit under them
        // in turn.
        AutoFill(team, Tr(team, "confirmChoiceBTN"), "buttonForCoins", "buttonForAdd", "buttonForMoney");
        AutoFill(team, Tr(team, "buttonForCoins"), "buttonForCoinsTxt");
        AutoFill(team, Tr(team, "buttonForAdd"), "buttonForAddTxt", "buttonForAddAvailable", "buttonForAddLoading");
        AutoFill(team, Tr(team, "packBTN"), "packBtnTXT");
        AutoFill(team, Tr(team, "packPanel"), "packPanelBuyBTN", "packPanelCancelBTN");
        AutoFill(team, Tr(team, "packPanelBuyBTN"), "packPanelBuyBtnTXT");
        AutoFill(team, Tr(team, "randomPurchasePanel"), "randomScrollParent");
        AutoFill(team);
        // Four bare image children fill the random purchase scroll.
        for (int i = 0; i < 4; i++)
        {
            Ui("RandomPreview" + i, Tr(team, "randomScrollParent"), typeof(Image));
        }
        // The random purchase and pack panels start hidden; the four pages keep their own state.
        Tr(team, "randomPurchasePanel").gameObject.SetActive(false);
        Tr(team, "packPanel").gameObject.SetActive(false);
        // Each preview scroll gets its own ChooseTeam handler.
        NewScroll(Tr(team, "teamWCPreviewScroll"), team.OnNormalTeamScrollValueChanged);
        NewScroll(Tr(team, "teamCrazyPreviewScroll"), team.OnCrazyTeamScrollValueChanged);
        NewScroll(Tr(team, "ballPreviewScroll"), team.OnBallScrollValueChanged);
        NewScroll(Tr(team, "fieldPreviewScroll"), team.OnFieldScrollValueChanged);
        // The random purchase spins over the bottom buttons; settings and pop-ups open over the team choice.
        OnTop(Tr(team, "randomPurchasePanel"), settings.transform, popUp);
        return team;
    }

    // A snapping horizontal scroll; its value changes go to the handler and to the snap's direction, as bound in the inspector.
    // The strip scrolls itself; its parent is the view, one tile wide (the strip's padding centres the chosen tile).
    static void NewScroll(Transform content, UnityAction<Vector2> handler)
    {
        // The content object carries the ScrollRect itself, and its parent serves as the viewport.
        var scroll = content.gameObject.AddComponent<ScrollRect>();
        scroll.content = (RectTransform)content;
        scroll.viewport = (RectTransform)content.parent;
        content.gameObject.AddComponent<HorizontalLayoutGroup>();
        var snap = content.gameObject.AddComponent<ScrollSnapHelper>();
        // Listeners run in the order they were added, so the script's handler sees each change
        // before the snap does.
        scroll.onValueChanged.AddListener(handler);
        // The snap ignores the value and works out its direction itself.
        scroll.onValueChanged.AddListener(value => snap.DirectionScroll());
    }

    // The settings panel: close, a language button, and the language choice as its third child.
    static GameObject NewSettings(Transform parent)
    {
        GameObject panel = Ui("settingsPanel", parent);
        // Closing hides the panel directly, without any script.
        Btn("closeSettingsBtn", panel.transform).onClick.AddListener(() => panel.SetActive(false));
        Button language = Btn("languageBtn", panel.transform);
        var languages = Ui("languagesPanel", panel.transform).AddComponent<LanguagesUI>();
        language.onClick.AddListener(() => languages.gameObject.SetActive(true));
        Transform buttons = Ui("languageButtons", languages.transform).transform;
        foreach (string name in new[] { "English", "Russian" })
        {
            // One button per language, each labelled with its own name.
            Btn(name, buttons).GetComponentInChildren<TextMeshProUGUI>(true).text = name;
        }
        Set(languages, "languageButtons", buttons);
        AutoFill(languages);
        // The language list is hidden before the settings panel, so opening settings shows only
        // its two buttons.
        languages.gameObject.SetActive(false);
        panel.SetActive(false);
        return panel;
    }

    // Draws each one above its siblings, the last on top.
    static void OnTop(params Component[] parts)
    {
        // Siblings only: SetAsLastSibling reorders within each part's own parent. Later arguments
        // end up after earlier ones.
        foreach (Component part in parts)
        {
            part.transform.SetAsLastSibling();
        }
    }

    static PopUpUI NewPopUp(Transform parent)
    {
        // The pop-up is filled and then hidden; scripts receive it through their popUp fields.
        var popUp = Ui("PopUp", parent).AddComponent<PopUpUI>();
        AutoFill(popUp);
        popUp.gameObject.SetActive(false);
        return popUp;
    }

    /// <summary>
    /// SetParent with false keeps the given position as local, so under a null parent it is a world
    /// position.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    static BoxCollider2D Box(string name, Transform parent, Vector3 position, Vector2 size, bool trigger)
    {
        var box = Obj(name, parent, position).AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// The MainCamera tag is what lets Camera.main, and so Commands.Show, find it.
    /// </summary>
    static GameObject NewCamera(Vector3 position)
    {
        GameObject camera = Obj("Main Camera", null, position);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographicSize = 16.5f;
        return camera;
    }

    // Side walls at x = +-6.5 (inner faces), a solid top and the bottom wall that sends the ball back up.
    static void Walls(Transform ends, float bottom, float top, float height)
    {
        // The centres at x plus and minus 7, with a width of 1, put the inner faces at plus and
        // minus 6.5. The height parameter applies to these two walls only.
        Box("LeftWall", null, new Vector3(-7, 0), new Vector2(1, height), false);
        Box("RightWall", null, new Vector3(7, 0), new Vector2(1, height), false);
        Box("TopWall", ends, new Vector3(0, top), new Vector2(15, 1), false);
        // The bottom wall is a trigger 15 wide, with its controller on it.
        Box("BottomWall", ends, new Vector3(0, bottom), new Vector2(15, 1), true).gameObject.AddComponent<BottomWallController>();
    }

    // The ball with one trail per ball (id less "Ball", plus "Trail") and the speed-up trail.
    static BallController NewBall(Vector3 position, bool awake)
    {
        // When not awake, the ball is kinematic and its collider is off until something wakes it.
        GameObject go = Obj("Ball", null, position);
        go.tag = "Ball";
        go.layer = BallLayer;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        go.AddComponent<Rigidbody2D>().isKinematic = !awake;
        go.AddComponent<CircleCollider2D>().radius = 0.47f;
        go.GetComponent<CircleCollider2D>().enabled = awake;
        var ball = go.AddComponent<BallController>();
        go.AddComponent<DestroyableObstacleBall>();
        var trails = new List<GameObject>();
        // Strips the last four characters of each ball id before adding "Trail". An id shorter
        // than four characters would make Substring throw.
        foreach (string name in ServiceXML.Instance.balls.Select(b => b.id.Substring(0, b.id.Length - 4) + "Trail").Append("SpeedUpTrail"))
        {
            trails.Add(Obj(name, go.transform));
            // Every trail starts inactive, with the speed-up trail last in the list.
            trails[trails.Count - 1].SetActive(false);
        }
        Set(ball, "presetsBalls", trails);
        return ball;
    }

    // Three players, each with the body-part colliders the ball tells apart by name.
    static PlayerTeamController NewTeam(Transform parent, Vector3 position)
    {
        GameObject team = Obj("PlayerTeam", parent, position);
        var controller = team.AddComponent<PlayerTeamController>();
        for (int i = 0; i < 3; i++)
        {
            // The players stand at local x -3, 0 and 3, the same spacing the zombie packs use.
            GameObject player = Obj("Player" + (i + 1), team.transform, new Vector3(-3 + 3 * i, 0));
            player.tag = "Player";
            player.layer = PlayerLayer;
            player.AddComponent<MeshRenderer>();
            player.AddComponent<SkeletonAnimation>().AnimationName = "Idle";
            player.GetComponent<SkeletonAnimation>().loop = true;
            // Stacked without gaps: the head spans 1.2 to 2.0, the body 0 to 1.2, the leg -0.6 to
            // 0 and the bottom leg -1.2 to -0.6.
            Box("Head", player.transform, new Vector3(0, 1.6f), new Vector2(1, 0.8f), true).gameObject.layer = PlayerLayer;
            Box("Body", player.transform, new Vector3(0, 0.6f), new Vector2(1.2f, 1.2f), true).gameObject.layer = PlayerLayer;
            Box("Leg", player.transform, new Vector3(0, -0.3f), new Vector2(1.2f, 0.6f), true).gameObject.layer = PlayerLayer;
            Box("BottomLeg", player.transform, new Vector3(0, -0.9f), new Vector2(1.2f, 0.6f), true).gameObject.layer = PlayerLayer;
        }
        return controller;
    }

    static GoalkeeperBot NewKeeper(string name, Transform parent, Vector3 position, GoalkeeperBot.TypeGoalkeeper type)
    {
        // The side decides the keeper's layer and pass direction: down for the enemy keeper, up
        // for the player's.
        bool enemy = type == GoalkeeperBot.TypeGoalkeeper.ENEMY;
        GameObject go = Box(name, parent, position, new Vector2(2.45f, 3.38f), true).gameObject;
        go.layer = enemy ? ZombieLayer : PlayerLayer;
        go.AddComponent<MeshRenderer>();
        go.AddComponent<SkeletonAnimation>();
        var keeper = go.AddComponent<GoalkeeperBot>();
        keeper.type = type;
        keeper.directionPass = new Vector2(0, enemy ? -1 : 1);
        if (enemy)
        {
            // Only the enemy keeper gets a hidden freeze overlay child.
            Obj("FreezeBuff", go.transform).AddComponent<SkeletonAnimation>().gameObject.SetActive(false);
        }
        return keeper;
    }

    static GameObject NewBomb(Transform parent, Vector3 position)
    {
        // The bomb's renderer starts disabled. Its trigger of radius 0.7 matches the buffs'
        // trigger.
        var bomb = Obj("Bomb", parent, position).AddComponent<Bomb>();
        bomb.gameObject.AddComponent<MeshRenderer>().enabled = false;
        bomb.gameObject.AddComponent<SkeletonAnimation>();
        var trigger = bomb.gameObject.AddComponent<CircleCollider2D>();
        trigger.radius = 0.7f;
        trigger.isTrigger = true;
        // The explosion child is stored on the bomb and then hidden through that same field.
        Set(bomb, "explosion", Obj("Explosion", bomb.transform));
        ((GameObject)Get(bomb, "explosion")).SetActive(false);
        return bomb.gameObject;
    }

    /// <summary>
    /// A bare buff: a trigger of radius 0.7 and the buff component T.
    /// </summary>
    static GameObject NewBuff<T>(string name) where T : Component
    {
        GameObject buff = Obj(name);
        var trigger = buff.AddComponent<CircleCollider2D>();
        trigger.radius = 0.7f;
        trigger.isTrigger = true;
        buff.AddComponent<T>();
        return buff;
    }

    // Three zombies side by side; a pack named "Box..." holds the two-hit box zombies, "Run..." runners and "Kaiju..."
    // three-hit Kaiju zombies.
    static GameObject NewPack(string name)
    {
        // Zombies stand at x -3, 0 and 3, with boxes the same size as a keeper's.
        GameObject pack = Obj(name);
        for (int i = 0; i < 3; i++)
        {
            GameObject go = Box("Zombie" + (i + 1), pack.transform, new Vector3(-3 + 3 * i, 0), new Vector2(2.45f, 3.38f), true).gameObject;
            go.tag = "Zombie";
            go.layer = ZombieLayer;
            go.AddComponent<MeshRenderer>();
            go.AddComponent<SkeletonAnimation>();
            // The frozen overlay starts on its snowfall, which a zombie spawned during a freeze skips into.
            var overlay = Obj("FreezeBuff", go.transform).AddComponent<SkeletonAnimation>();
            overlay.AnimationName = "Snowfall3";
            overlay.gameObject.SetActive(false);
            var zombie = go.AddComponent<EnemyMoveZombie>();
            // Chosen by name prefix. For example, "Kaiju..." gives the KaijuZombie skin, 3 lives
            // and speed 2; "Run..." gives 1 life and speed 3; any other prefix gives 1 life and
            // speed 2.
            zombie.skin = name.StartsWith("Kaiju") ? "KaijuZombie" : "Zombie";
            zombie.life = name.StartsWith("Box") ? 2 : name.StartsWith("Kaiju") ? 3 : 1;
            zombie.speed = name.StartsWith("Run") ? 3f : 2f;
        }
        return pack;
    }
}
