using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Zombie mode from the menu through the host's Zombie scene.
public class ZombieTests : IDisposable
{
    // The engine logs an exception in a message and goes on, as Unity does; none may happen.
    public void Dispose() => Assert.Empty(Engine.Errors);

    // Menu, then zombieBtn, with a camera left moving by an earlier game still, as on a fresh start; by default up to
    // the first second of play, when wave 1's pack arrives.
    static ZMManager Kickoff(float seconds = 3f)
    {
        Play.Start();
        CameraController.isMovingCamera = false;
        Play.Do("click zombieBtn");
        Engine.Run(seconds);
        return Play.Find<ZMManager>();
    }

    static BallController Ball => GameManagers.instance.ball;

    static T[] All<T>() where T : Component =>
        Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();

    static EnemyMoveZombie[] Zombies => All<EnemyMoveZombie>();

    // The frozen overlay is shown.
    static bool Iced(EnemyMoveZombie z) => z.transform.Find("FreezeBuff").gameObject.activeSelf;

    static Transform[] Buffs => Play.Named("BuffContainer").transform.Cast<Transform>().ToArray();

    static bool Trail(string name) => Ball.transform.Find(name).gameObject.activeSelf;

    static bool Shown(string name) => Play.Named(name).activeInHierarchy;

    static string Text(string name) => Play.Named(name).GetComponent<TextMeshProUGUI>().text;

    static string Anim(Component c) => c.GetComponent<SkeletonAnimation>().state.GetCurrent(0).AnimationName;

    // Puts the ball at x, y heading along dir at the ball's speed, and plays a few physics steps.
    static void Shoot(float x, float y, float dx, float dy, float seconds = 0.1f)
    {
        Ball.transform.position = new Vector3(x, y);
        Ball.SetVelocity(new Vector2(dx, dy));
        Engine.Run(seconds);
    }

    // The ball comes up into the zombie from just below it.
    static void HitFromBelow(EnemyMoveZombie zombie) => Shoot(zombie.transform.position.x, zombie.transform.position.y - 2.3f, 0, 1, 0.05f);

    // What the game prints (sound events, ads, share sheet) while action runs.
    static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { action(); } finally { Console.SetOut(console); }
        return output.ToString();
    }

    // Every zombie on the field takes a bomb's damage; the wave ends once they are gone.
    static void KillAll()
    {
        foreach (EnemyMoveZombie zombie in Zombies)
        {
            Bomb.bombDamage(zombie.gameObject);
        }
        Engine.Run(0.9f);
    }

    // A zombie walks into the crowd; the "Failed!!!" title plays, then the end screen opens and its share preview,
    // which covers the rematch button, slides away.
    static void Overrun()
    {
        Zombies[0].transform.position = new Vector3(0, -34);
        Engine.Run(3.1f);
        Assert.True(Shown("endMatchPanel"));
    }

    // The ball leaves along dir at the given speed.
    static void Heading(Vector2 dir, float speed = 12f) => Assert.True(Vector2.Distance(dir.normalized * speed, Ball.GetVelocity()) < 1e-3f);

    // On the buff grid: 1.5 apart from (-6, -36).
    static bool OnGrid(float v) => Mathf.Abs(v / 1.5f - Mathf.Round(v / 1.5f)) < 1e-3f;

    [Fact]
    public void ZombieButtonCountsDownOnRealTimeKicksOffAndSpawnsWaveOne()
    {
        Kickoff(0);
        Assert.Equal(GAMEMODE.ZOMBIE, MainRoot.Instance.gameMode);
        Assert.Equal(0f, Time.timeScale);
        // The countdown can't be paused.
        Play.Do("key Escape");
        Assert.False(Shown("pausePanel") || Shown("pauseBtn"));
        Assert.Equal("1", Text("waveText"));
        Assert.Equal("PeopleIdle", Anim(Play.Find<PeopleIdle>()));

        Engine.Run(1.2f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("timerText3") && Shown("timerText2"));
        Assert.Equal(Vector2.zero, Ball.GetVelocity());

        Engine.Run(0.7f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("timerText1"));
        Assert.True(Shown("pauseBtn") && GameManagers.instance.IsStartGame && Ball.GetComponent<Animator>().enabled);
        Assert.NotEqual(Vector2.zero, Ball.GetVelocity());

        Engine.Run(1.1f);
        Assert.Equal(3, Zombies.Length);
        Assert.All(Zombies, z => Assert.Equal("Pack1(Clone)", z.transform.parent.name));
        float y = Zombies[0].transform.position.y;

        // A wave of 5 buffs spawns all 5, one a second, each on its own grid point.
        Engine.Run(4f);
        Assert.True(Zombies[0].transform.position.y < y - 7);
        Assert.Equal(5, Buffs.Length);
        Assert.Equal(5, Buffs.Select(b => b.position).Distinct().Count());
        Assert.All(Buffs, b => Assert.True(OnGrid(b.position.x + 6) && OnGrid(b.position.y + 36)));
    }

    [Fact]
    public void DragMovesTheTeamWhileScrollingIsOnAndTheBallBouncesOffPlayersAndWalls()
    {
        Kickoff(0);
        Transform team = Play.Named("PlayerTeam").transform;
        Play.Do("drag 2");
        Assert.Equal(0f, team.localPosition.x);
        Engine.Run(2f);
        Play.Do("drag 2");
        Assert.Equal(2f, team.localPosition.x);
        Play.Do("drag 5");
        Assert.Equal(4f, team.localPosition.x);
        Play.Do("drag -4");

        // With no last toucher (as at kick-off), into the left player's head from the side: off toward the centre at the
        // head offset, "Top", then "Idle".
        BallController.namePlayer = string.Empty;
        Shoot(-1.6f, -28.1f, -1, 0);
        Heading(new Vector2(2, 5));
        Assert.Equal("Top", Anim(Play.Named("Player1").transform));
        Engine.Run(0.5f);
        Assert.Equal("Idle", Anim(Play.Named("Player1").transform));

        // The bottom wall sends the ball up at 45 degrees on the side it came from; the top wall turns it back within reach
        // of the packs' spawn row (y 33, reaching 34.69), and a side wall turns it back.
        Shoot(2f, -31.8f, -3, -10);
        Heading(new Vector2(-1, 1));
        Shoot(5f, 34f, 0, 1);
        Assert.True(Ball.GetVelocity().y < 0 && Ball.transform.position.y < 34.69f);
        Shoot(-5.6f, 0f, -1, 0);
        Assert.True(Ball.GetVelocity().x > 0);
    }

    [Fact]
    public void EachBodyPartSendsTheBallOffAtItsOwnOffsetWithOneKick()
    {
        Kickoff();
        int kicks = 0;
        BallController.BallCollision count = () => kicks++;
        BallController.ballCollision += count;
        // Player, clip, the ball's start and heading, the offset it leaves at (x leans toward the centre); no last toucher.
        var cases = new (string player, string anim, float x, float y, float dx, float dy, Vector2 offset)[]
        {
            ("Player2", "Mid", 1.6f, -29.4f, -1, 0, new Vector2(-3, 5)),
            // Level with the leg, one step away from touching it but not the body.
            ("Player3", "Mid", 4.26f, -30.3f, -1, 0, new Vector2(-4, 5)),
            // From below, into the bottom leg alone.
            ("Player1", "Bottom", -3f, -31.77f, 0, 1, new Vector2(5, 4)),
        };
        foreach (var c in cases)
        {
            BallController.namePlayer = string.Empty;
            kicks = 0;
            Shoot(c.x, c.y, c.dx, c.dy);
            Heading(c.offset);
            Assert.Equal(c.anim, Anim(Play.Named(c.player).transform));
            Assert.Equal(1, kicks);
        }
        BallController.ballCollision -= count;
    }

    [Fact]
    public void HitZombiesSendTheBallBackAtFixedSlantsDieAndTheNextWaveComes()
    {
        ZMManager zm = Kickoff();
        EnemyMoveZombie[] z = Zombies;
        float y = z[0].transform.position.y;

        Shoot(3f + 1.225f + 0.6f, y, -1, 0.3f, 0.05f);
        Heading(new Vector2(1, 0.5f));
        Shoot(0f, y + 1.69f + 0.6f, 0, -1, 0.05f);
        Heading(new Vector2(1, -1));
        Shoot(-3f, y - 1.69f - 0.6f, 0, 1, 0.05f);
        Heading(new Vector2(-1, -1));

        Assert.All(z, zombie => Assert.True(zombie.life == 0 && !zombie.coll.enabled && Anim(zombie) == "ZombieDefeat"));
        Assert.Equal(3, zm.totalWaveZombies);
        Engine.Run(0.6f);
        Assert.Equal(3, Zombies.Length);

        Engine.Run(0.3f);
        Assert.Empty(Zombies);
        Assert.Equal(1, zm.currentWaveIndex);
        Assert.Equal("2", Text("waveText"));
        Assert.Equal(0, Play.Named("EnemyContainer").transform.childCount);
        Engine.Run(1f);
        Assert.Equal(3, Zombies.Length);

        // Wave 2's first pack is cleared before its second is due: the wave ends, and only wave 3's packs come.
        foreach (EnemyMoveZombie zombie in Zombies)
        {
            UnityEngine.Object.Destroy(zombie.gameObject);
        }
        Engine.Run(0.1f);
        ZMManager.zombieDied();
        Assert.Equal("3", Text("waveText"));
        Engine.Run(4f);
        Assert.Equal(new[] { "Pack2(Clone)" }, Play.Named("EnemyContainer").transform.Cast<Transform>().Select(p => p.name));
    }

    [Fact]
    public void BoxKaijuAndRunningZombiesTakeTheirHitsAndWavesRepeatAfterTheLast()
    {
        ZMManager zm = Kickoff();
        // Wave 1 counts as wave 2, so clearing it brings wave 3, whose second pack holds box zombies.
        zm.currentWaveIndex = 1;
        KillAll();
        Assert.Equal("3", Text("waveText"));
        Engine.Run(5.6f);
        EnemyMoveZombie box = Zombies.First(z => z.transform.parent.name == "BoxPack(Clone)");
        Assert.Equal("ZombieWalkBox", Anim(box));

        HitFromBelow(box);
        Assert.True(box.life == 1 && box.coll.enabled && Anim(box) == "ZombieDamageBox");
        Engine.Run(0.5f);
        Assert.Equal("ZombieWalk", Anim(box));
        HitFromBelow(box);
        Assert.Equal("ZombieDefeat", Anim(box));

        // The last wave: runners, then Kaiju zombies in their own look, with the plain damage clip.
        KillAll();
        Assert.Equal("4", Text("waveText"));
        Engine.Run(1.6f);
        EnemyMoveZombie runner = Zombies.First(z => z.transform.parent.name == "RunPack(Clone)");
        Assert.Equal("ZombieRun", Anim(runner));
        HitFromBelow(runner);
        Assert.Equal("ZombieDefeat", Anim(runner));
        Engine.Run(3f);
        EnemyMoveZombie kaiju = Zombies.First(z => z.transform.parent.name == "KaijuPack(Clone)");
        Assert.NotEmpty(kaiju.anim.Skeleton.Skin.Attachments);
        HitFromBelow(kaiju);
        Assert.True(kaiju.life == 2 && Anim(kaiju) == "ZombieDamage");
        Engine.Run(0.5f);
        Assert.Equal("ZombieWalk", Anim(kaiju));

        // After the last wave comes the first again.
        KillAll();
        Assert.Equal("5", Text("waveText"));
        Engine.Run(1f);
        Assert.All(Zombies, z => Assert.Equal("Pack1(Clone)", z.transform.parent.name));
    }

    [Fact]
    public void BombHurtsZombiesAndBreaksCratesInItsRadius()
    {
        Kickoff();
        Engine.Run(3f);
        Transform bomb = Buffs.First(b => b.GetComponent<Bomb>() != null);
        // A zombie whose box reaches into the radius (2) but not to the ball, and a crate.
        EnemyMoveZombie near = Zombies[0];
        near.transform.position = bomb.position + new Vector3(2.5f, 0);
        var crate = new GameObject("Crate");
        crate.tag = "Obstacle";
        crate.transform.position = bomb.position + new Vector3(0, 1.5f);
        crate.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
        crate.AddComponent<SkeletonAnimation>();

        Assert.Contains("Wwise: Play_Bomb", Printed(() => Shoot(bomb.position.x, bomb.position.y, 0, -1, 0.05f)));
        Assert.Equal("FlayingAway", Anim(bomb));
        Assert.True(bomb.Find("Explosion").gameObject.activeSelf);
        Assert.False(bomb.GetComponent<Collider2D>().enabled);
        Assert.Equal(-2, near.life);
        Assert.Equal("ZombieDefeat", Anim(near));
        Assert.All(Zombies.Where(z => z != near), z => Assert.Equal(1, z.life));
        Assert.Equal("Broken", Anim(crate.transform));
        Assert.False(crate.GetComponent<Collider2D>().enabled);

        Engine.Run(1f);
        Assert.True(bomb == null && crate == null);
    }

    [Fact]
    public void FreezeStopsEveryZombieAlsoOnesSpawnedDuringItUntilItRunsOut()
    {
        Kickoff();
        Transform freeze = Buffs.First(b => b.GetComponent<FreezeBuff>() != null);
        Shoot(freeze.position.x, freeze.position.y, 0, -1, 0.05f);
        Assert.True(freeze == null);
        EnemyMoveZombie[] first = Zombies;
        float y = first[0].transform.position.y;
        Assert.All(first, z => Assert.True(Iced(z) && z.coll.size == new Vector2(5.4f, 6.4f)));
        Engine.Run(0.5f);
        Assert.Equal(y, first[0].transform.position.y);

        // The frozen wave is cleared; the next wave's pack arrives while the freeze lasts.
        KillAll();
        Engine.Run(1.1f);
        EnemyMoveZombie[] spawned = Zombies;
        Assert.Equal(3, spawned.Length);
        Assert.All(spawned, z => Assert.True(Iced(z) && z.coll.size == new Vector2(5f, 6f)));
        y = spawned[0].transform.position.y;
        Engine.Run(1f);
        Assert.Equal(y, spawned[0].transform.position.y);

        // Five seconds after the touch, GameManagers raises UnFreezed and they walk on.
        Engine.Run(2f);
        Assert.False(Bot.isFreeze);
        Assert.All(spawned, z => Assert.True(!Iced(z) && z.coll.size == new Vector2(2.45f, 3.38f)));
        Assert.True(spawned[0].transform.position.y < y - 0.5f);
    }

    [Fact]
    public void SpeedUpMakesTheBallFastAndPiercingForFiveSeconds()
    {
        ZMManager zm = Kickoff();
        GameManagers.instance.ballIncreasedSpeed = 0.5f;
        GameObject prefab = ((IList)Wiring.Get(zm, "buffPrefabs")).Cast<GameObject>().First(p => p.GetComponent<SpeedUpBuff>() != null);
        UnityEngine.Object.Instantiate(prefab, new Vector3(4.5f, -15f), Quaternion.identity, Play.Named("BuffContainer").transform);

        Shoot(4.5f, -15f, 0, 1, 0.05f);
        Assert.Equal(12.8f, GameManagers.instance.ballSpeed);
        Assert.Equal(12.8f, Ball.GetVelocity().magnitude, 3);
        Assert.True(Ball.IsSpeedUp());
        Assert.True(Trail("SpeedUpTrail"));
        Assert.False(Trail("ClassicTrail"));

        // Through a zombie from below: one hit, and the ball flies on.
        EnemyMoveZombie zombie = Zombies[1];
        Shoot(zombie.transform.position.x, zombie.transform.position.y - 2.3f, 0, 1, 0.2f);
        Assert.Equal(0, zombie.life);
        Heading(Vector2.up, 12.8f);

        Engine.Run(5f);
        Assert.Equal(12.5f, GameManagers.instance.ballSpeed);
        Assert.False(Ball.IsSpeedUp());
        Assert.False(Trail("SpeedUpTrail"));
        Assert.True(Trail("ClassicTrail"));

        // A ball with no trail of its own speeds up and slows down all the same.
        ((List<GameObject>)Wiring.Get(Ball, "presetsBalls")).RemoveAll(t => t.name == "ClassicTrail");
        Ball.SetTrailPreset();
        UnityEngine.Object.Instantiate(prefab, new Vector3(4.5f, -15f), Quaternion.identity, Play.Named("BuffContainer").transform);
        Shoot(4.5f, -15f, 0, 1, 0.05f);
        Assert.True(Ball.IsSpeedUp() && Trail("SpeedUpTrail"));
        Engine.Run(5f);
        Assert.False(Ball.IsSpeedUp() || Trail("SpeedUpTrail"));
        Assert.Equal(12.5f, GameManagers.instance.ballSpeed);
    }

    [Fact]
    public void PauseResumeHomeSoundAndMusic()
    {
        Kickoff();
        Transform freeze = Buffs.First(b => b.GetComponent<FreezeBuff>() != null);
        Shoot(freeze.position.x, freeze.position.y, 0, -1, 0.05f);
        Assert.Contains("Wwise: ButtonUI", Printed(() => Play.Do("click pauseBtn")));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("pausePanel"));

        Assert.Contains("Wwise: Countdown", Printed(() => Play.Do("key Escape")));
        Assert.False(Shown("pausePanel"));
        // The countdown can't be paused: time stays frozen until it ends.
        Play.Do("key Escape");
        Assert.False(Shown("pausePanel"));
        Engine.Run(1.5f);
        Assert.Equal(0f, Time.timeScale);
        Engine.Run(0.4f);
        Assert.Equal(1f, Time.timeScale);

        Play.Do("key Escape");
        Assert.True(Shown("pausePanel"));
        Image sound = Play.Named("soundBtn").GetComponent<Image>();
        Assert.Contains("Wwise: StopSFX", Printed(() => Play.Do("click soundBtn")));
        Assert.False(Play.Config.isSound);
        Assert.Equal(0.5f, sound.color.a);
        Assert.Contains("Wwise: PlaySFX", Printed(() => Play.Do("click soundBtn")));
        Assert.True(Play.Config.isSound);
        Assert.Equal(1f, sound.color.a);
        Assert.Contains("Wwise: StopMusic", Printed(() => Play.Do("click musicBtn")));
        Assert.False(Play.Config.isMusic);
        Assert.Equal(0.5f, Play.Named("musicBtn").GetComponent<Image>().color.a);

        Play.Do("click homeBtn");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);

        // The freeze left running ended with the match: the next one's zombies walk.
        Play.Do("click zombieBtn");
        Engine.Run(3.2f);
        Assert.True(Zombies[0].transform.position.y < 32.8f);
    }

    [Fact]
    public void ZombieReachingTheCrowdEndsTheGameOnceWithTheFailedTitleThenTheEndScreen()
    {
        Kickoff();
        int overs = 0;
        ZMManager.GameOverEvent count = () => overs++;
        ZMManager.gameOver += count;
        Zombies[0].transform.position = new Vector3(0, -34);
        Zombies[1].transform.position = new Vector3(3, -34);
        Engine.Run(0.1f);
        ZMManager.gameOver -= count;
        Assert.Equal(1, overs);
        Assert.False(GameManagers.instance.IsStartGame || GameManagers.instance.isMoveBall);
        Assert.Equal(Vector2.zero, Ball.GetVelocity());
        Assert.All(All<PeopleIdle>(), p => Assert.Equal("PeopleDeath", Anim(p)));
        Engine.Run(0.5f);
        Assert.True(Shown("backgroundVictory"));
        Assert.All(new[] { "title0", "title1", "title2" }, t => Assert.Equal("Failed!!!", Text(t)));
        float y = Zombies[2].transform.position.y;
        Engine.Run(0.6f);
        Assert.Equal(-30f, Camera.main.transform.localPosition.y, 3);
        Assert.Equal(y, Zombies[2].transform.position.y);

        Engine.Run(1.3f);
        Assert.False(Shown("backgroundVictory"));
        Assert.True(Shown("endMatchPanel"));
        Assert.Equal("0", Text("resultText"));
        Assert.Equal("Best 0", Text("bestText"));
        Assert.NotNull(Play.Named("sharePreviewImg").GetComponent<Image>().sprite);
        Engine.Run(0.6f);
        Assert.False(Shown("sharePanel"));
    }

    [Fact]
    public void EndScreenOffersAnAdThenCoinsThenNothingAndSharesAPng()
    {
        ZMManager zm = Kickoff();
        Overrun();
        Assert.DoesNotContain("pauseBtn", Play.Do("show"));
        Assert.False(Shown("homeButton") || Shown("startNewButton"));
        Assert.True(Shown("rematchPanel") && Shown("adText"));
        Assert.False(Shown("coinsText"));
        Engine.Run(5f);
        Assert.True(Shown("homeButton") && Shown("startNewButton"));

        Assert.Contains("IronSource: rewarded video played", Printed(() => Play.Do("click rematchButton")));
        Assert.False(Shown("endMatchPanel"));
        Assert.Empty(Zombies);
        Engine.Run(3f);
        Assert.True(GameManagers.instance.IsStartGame);
        Assert.Equal(0, zm.currentWaveIndex);
        Assert.Equal(3, Zombies.Length);

        Overrun();
        Assert.True(Shown("coinsText"));
        Assert.False(Shown("adText"));
        Play.Do("click rematchButton");
        Assert.Equal(100, Play.Config.softCurrency);
        Assert.Equal("100", Text("softCurrency"));
        Assert.False(Shown("endMatchPanel"));
        Engine.Run(3f);
        Assert.True(GameManagers.instance.IsStartGame);

        Overrun();
        Assert.False(Shown("rematchPanel"));
        string file = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.Delete(file);
        string shared = Printed(() => Play.Do("click shareButton"));
        Assert.Contains("Share: file " + file + ", subject ", shared);
        Assert.Contains(", text " + Lean.Localization.LeanLocalization.GetTranslationText("ShareDefault"), shared);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));
        Play.Do("click homeButton");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void WithoutAVideoTheOfferTurnsToCoinsTooFewCoinsCloseItAndEscapeGoesHome()
    {
        Kickoff();
        Play.Config.softCurrency = 150;
        Overrun();
        ServiceIronSource.Instance.VideoReady = false;
        Play.Do("click rematchButton");
        Assert.Equal("No video is available right now. Try again later.", Text("text"));
        Play.Do("click okBtn");
        Assert.True(Shown("rematchPanel") && Shown("coinsText"));

        Play.Do("click rematchButton");
        Assert.Equal("Not enough coins.", Text("text"));
        Assert.False(Shown("rematchPanel"));
        Assert.True(Shown("endMatchPanel"));
        Assert.Equal(150, Play.Config.softCurrency);

        Play.Do("key Escape");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void StartNewAfterTheOfferRanOutPlaysWaveOneWithBothOffersAndAllBuffPoints()
    {
        ZMManager zm = Kickoff();
        Engine.Run(4f);
        KillAll();
        Engine.Run(1.1f);
        Overrun();
        Assert.Equal("1", Text("resultText"));
        Assert.Equal("New best! 1", Text("bestText"));
        Assert.Equal(1, Play.Config.lastWave);
        Engine.Run(10f);
        Assert.False(Shown("rematchPanel"));

        Play.Do("click startNewButton");
        Assert.False(Shown("endMatchPanel"));
        Assert.True(Play.Named("rematchPanel").activeSelf);
        Assert.Equal("1", Text("waveText"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Empty(Buffs);
        Assert.Equal(441, ((IList)Wiring.Get(zm, "freeBuffPoints")).Count);

        Engine.Run(3f);
        Overrun();
        Assert.Equal("Best 1", Text("bestText"));
        Assert.True(Shown("rematchPanel") && Shown("adText"));
    }

    [Fact]
    public void ZombiesCrowdAndTeamGetTheirLooks()
    {
        // As on a fresh start, no zombie look is built yet.
        ((IDictionary)typeof(ZombieSkin).GetField("zombieSkins", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Kickoff(0);
        Sprite arm = ServiceSprites.Instance.GetZombieSkinByName("Zombie_arm");
        Engine.Run(3f);

        // One skin for all, built once (the zombies' repacked from their sprites, which are then unloaded), then cached.
        Assert.Equal("Repacked skin", Assert.Single(Zombies.Select(z => z.anim.Skeleton.Skin).Distinct()).Name);
        Assert.True(ZombieSkin.CheckIfPooled("Zombie") && ZombieSkin.CheckIfPooled("People"));
        Assert.NotSame(arm, ServiceSprites.Instance.GetZombieSkinByName("Zombie_arm"));
        Assert.Single(All<PeopleIdle>().Select(p => p.anim.Skeleton.Skin).Distinct());

        Assert.NotEmpty(Assert.Single(All<SkeletonAnimation>().Where(a => a.CompareTag("Player")).Select(a => a.Skeleton.Skin).Distinct()).Attachments);
        Assert.True(TeamUniform.CheckIfPooled(Play.Config.currentPlayerTeam + "Player"));

        // A look with one box sprite and none of the other parts fills the one box slot.
        Resources.Register("Sprites/ZombieSkins/OneBox_box1", arm);
        var oneBox = new GameObject("OneBox").AddComponent<SkeletonAnimation>();
        ZombieSkin.ChangeZombieSkin("OneBox", oneBox);
        Assert.True(ZombieSkin.CheckIfPooled("OneBox"));
        Assert.Equal("Repacked skin", oneBox.Skeleton.Skin.Name);
    }
}
