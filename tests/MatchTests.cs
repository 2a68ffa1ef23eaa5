/*
 * Drives the Menu, NewEndless and CrazyCup scenes through the test host frame by frame. Play sends
 * clicks, drags and waits; Engine runs frames. The tests then read positions, Spine animation
 * names and private fields to check game behavior. Every test begins at Play.Start or at
 * StartCrazyCup, which calls it. State shared across tests lives in statics:
 * GameManagers.instance, Play.Config, PlayerPrefs, the static events and the TeamUniform caches.
 * Handlers attached to static events are therefore removed in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The endless tutorial and play, the keepers, the Crazy Cup field, crates and team looks.
public class MatchTests
{
    /// <summary>
    /// Reads a non-public field by name through Wiring. The cast throws InvalidCastException if the
    /// field holds another type, which fails the test.
    /// </summary>
    static T Get<T>(object target, string field) => (T)Wiring.Get(target, field);

    static Vector3 Pos(string name) => Play.Named(name).transform.position;

    /// <summary>
    /// A property, so it is read anew on each access and follows the ball of whichever scene is
    /// current after a reload.
    /// </summary>
    static BallController Ball => GameManagers.instance.ball;

    // The console output of an action (the game's logs).
    static string Logs(Action action)
    {
        // The previous writer is kept so the finally block can restore it even when action throws;
        // otherwise later tests would keep writing into this StringWriter.
        TextWriter before = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(before);
        }
        // Everything written during action, one line per WriteLine, so callers can split on '\n'
        // to count log lines.
        return log.ToString();
    }

    // The tutorial from the menu to the ball's kick-off, checked step by step.
    static EndlessTutorial RunTutorialToKickOff()
    {
        Play.Start();
        Play.Do("click endlessBtn");
        var tutorial = Play.Find<EndlessTutorial>();
        var team = Play.Find<PlayerTeamController>();
        // Before the intro ends, the team is scaled to zero, the ball and the tutorial's dynamic
        // objects are hidden, and the camera starts high (y 34.5–35).
        Assert.Equal(Vector3.zero, team.transform.localScale);
        Assert.False(Play.Named("Ball").activeSelf);
        Assert.False(Get<GameObject>(tutorial, "dynamicObjects").activeSelf);
        Assert.InRange(Pos("Main Camera").y, 34.5f, 35f);
        // The camera is still above 0 at 4.9 s and settles at 0 (to 3 decimals) by 5.1 s, with the
        // team at full scale, so the intro pan ends between those two times.
        Play.Do("wait 4.9");
        Assert.True(Pos("Main Camera").y > 0);
        Play.Do("wait 0.2");
        Assert.Equal(0, Pos("Main Camera").y, 3);
        Assert.Equal(Vector3.one, team.transform.localScale);

        Play.Do("wait 5");
        Assert.True(Get<GameObject>(tutorial, "thumbsText").activeSelf);
        Assert.Equal("Swipe Cycle", Get<SkeletonGraphic>(tutorial, "tutorialAnimation").AnimationState.GetCurrent(0).AnimationName);
        Play.Do("click okBTN");
        Play.Do("wait 0.6");
        Assert.False(Get<GameObject>(tutorial, "thumbsText").activeSelf);
        // A drag of 1 moves the team to local x = 1. It is checked again at 84 to show that
        // dragging still works while the body-parts hint is up.
        Play.Do("drag 1");
        Assert.Equal(1, team.transform.localPosition.x, 3);
        Play.Do("wait 3");
        Assert.True(Get<GameObject>(tutorial, "bodyPartsText").activeSelf);
        Play.Do("drag 1");
        Assert.Equal(1, team.transform.localPosition.x, 3);
        // 8.5 s after the second drag, the tutorial animation has switched to "Angles".
        Play.Do("wait 8.5");
        Assert.Equal("Angles", Get<SkeletonGraphic>(tutorial, "tutorialAnimation").AnimationState.GetCurrent(0).AnimationName);
        Play.Do("click okBTN");
        Assert.False(Get<GameObject>(tutorial, "bodyPartsText").activeSelf);
        Play.Do("wait 2.7");
        Assert.Equal("Score Goal", Get<SkeletonGraphic>(tutorial, "tutorialAnimation").AnimationState.GetCurrent(0).AnimationName);
        Play.Do("click okBTN");
        Play.Do("wait 0.6");
        // "show" lists the visible UI. Once the last step is dismissed, no okBTN remains.
        Assert.DoesNotContain("okBTN", Play.Do("show"));
        Assert.True(Play.Named("Ball").activeSelf);
        // The match clock counts down with play: after a 2 s wait it has dropped by more than 1.9.
        float time = EndlessManager.instance.matchTime;
        Play.Do("wait 2");
        Assert.True(EndlessManager.instance.matchTime < time - 1.9f);
        // At kick-off the ball runs at 10.6 with its animator on and moves left (negative x).
        Assert.Equal(10.6f, GameManagers.instance.ballSpeed);
        Assert.True(Ball.GetComponent<Animator>().enabled);
        Assert.True(Ball.GetVelocity().x < 0);
        return tutorial;
    }

    [Fact]
    public void TutorialRunsItsStepsAndAGoalCompletesIt()
    {
        RunTutorialToKickOff();
        // The ball is put at (0, 6) moving straight up into the top goal.
        Ball.transform.position = new Vector3(0, 6);
        Ball.SetVelocity(Vector2.up);
        // The goal stops the ball, so it cannot come back and score again: one pop-up and one log.
        string logs = Logs(() => Play.Do("wait 10"));
        // Exactly one log line names both Firebase and goal_tutorial. A second goal would add a
        // second line.
        Assert.Single(logs.Split('\n'), l => l.Contains("Firebase") && l.Contains("goal_tutorial"));
        Assert.Equal(Vector2.zero, Ball.GetVelocity());
        Assert.True(Play.Named("PopUp").activeSelf);
        Assert.Contains("text: Tutorial completed", Play.Do("show"));
        // The "tutor" pref at 1 marks the tutorial as done. Other tests set it to 1 so endless
        // play skips the tutorial.
        Assert.Equal(1, PlayerPrefs.GetInt("tutor"));
        Play.Do("click okBtn");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    static SkeletonAnimation Anim(string name) => Play.Named(name).GetComponent<SkeletonAnimation>();

    static string Playing(string name) => Anim(name).state.GetCurrent(0).AnimationName;

    [Fact]
    public void EndlessPlayMovesUpAPartPerGoalAndEndsOnTime()
    {
        Play.Start();
        // With "tutor" already at 1, endless starts directly: the ball is active and the camera is
        // at y 0 at once.
        PlayerPrefs.SetInt("tutor", 1);
        int gates = 0, rounds = 0;
        // Counters on the static camera and round events. They are detached at 171 and 172 so they
        // stop counting once this test is over.
        NewCameraController.MoveGate gate = () => gates++;
        EndlessManager.EndlessEvent round = () => rounds++;
        NewCameraController.moveGate += gate;
        EndlessManager.NextRoundGame += round;
        try
        {
            Play.Do("click endlessBtn");
            Assert.Equal(GAMEMODE.NEWENDLESS, MainRoot.Instance.gameMode);
            Assert.True(Play.Named("Ball").activeSelf);
            Assert.Equal(0, Pos("Main Camera").y);
            Play.Do("wait 1.1");
            Assert.True(GameManagers.instance.IsStartGame);
            Assert.Equal(10.6f, Ball.GetVelocity().magnitude, 2);

            // The ball is dropped at (1.5, 7.8). Within 0.3 s this starts a camera move and raises
            // moveGate once, while the enemy keeper idles.
            Ball.transform.position = new Vector3(1.5f, 7.8f);
            Play.Do("wait 0.3");
            Assert.True(NewCameraController.isMovingCamera);
            Assert.Equal(1, gates);
            Assert.Equal("Idle", Playing("EnemyKeeper"));
            Play.Do("wait 1");
            // One second later the camera rests at y 9.48, the round event has fired once and one
            // part is recorded as passed.
            Assert.Equal(9.48f, Pos("Main Camera").y, 3);
            Assert.Equal((1, 1), (gates, rounds));
            Assert.Equal(1, Play.Config.nePartsPassed);
            Assert.Equal("Run", Playing("PlayerKeeper"));
            // The keeper bot's patrol point moves up with the camera: 5.5 + 9.48 = 14.98.
            Assert.Equal(5.5f + 9.48f, Get<Vector2>(Play.Find<GoalkeeperBot>(), "Pos1").y, 3);
            Assert.Equal(10.6f, Ball.GetVelocity().magnitude, 2);

            // A clock of 0.1 runs out within the 0.2 s wait. The ball stops, the player keeper
            // stays in place idling for a second, and the Menu scene is active 2 s later.
            EndlessManager.instance.matchTime = 0.1f;
            Play.Do("wait 0.2");
            Assert.Equal(Vector2.zero, Ball.GetVelocity());
            Vector3 keeper = Pos("PlayerKeeper");
            Play.Do("wait 1");
            Assert.Equal(keeper, Pos("PlayerKeeper"));
            Assert.Equal("Idle", Playing("PlayerKeeper"));
            Play.Do("wait 2");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }
        finally
        {
            NewCameraController.moveGate -= gate;
            EndlessManager.NextRoundGame -= round;
        }
    }

    // The ball dropped on a player's head (as if it came off a wall, not another player).
    static void OnHead(string player)
    {
        BallController.namePlayer = string.Empty;
        // The ball is placed 1.9 units above the player so it falls onto the head within the 0.1 s
        // wait.
        Ball.transform.position = (Vector2)Pos(player) + new Vector2(0, 1.9f);
        Play.Do("wait 0.1");
    }

    // A player's bounce animation goes back to Run while the NewEndless camera moves, else to Idle.
    [Fact]
    public void PlayersRunOnlyWhileTheEndlessCameraMoves()
    {
        Play.Start();
        PlayerPrefs.SetInt("tutor", 1);
        Play.Do("click endlessBtn");
        Play.Do("wait 1.1");
        // With the camera still, the header plays "Top" and is back to "Idle" 0.5 s later.
        OnHead("Player2");
        Assert.Equal("Top", Playing("Player2"));
        Play.Do("wait 0.5");
        Assert.Equal("Idle", Playing("Player2"));

        // The ball is placed in the top goal to start a camera move. Player1's header then returns
        // to "Run" while the camera moves, and the move is over 1.1 s after the goal.
        Ball.transform.position = new Vector3(1.5f, 7.8f);
        Play.Do("wait 0.1");
        OnHead("Player1");
        Assert.Equal("Top", Playing("Player1"));
        Play.Do("wait 0.5");
        Assert.True(NewCameraController.isMovingCamera);
        Assert.Equal("Run", Playing("Player1"));
        Play.Do("wait 0.5");
        Assert.False(NewCameraController.isMovingCamera);
    }

    // From the menu: the Crazy Cup menu, the team, the level, the match.
    static void StartCrazyCup(string team = null, int stage = 0)
    {
        Play.Start();
        Play.Do("click crazyBtn");
        Play.Do("click confirmChoiceBTN");
        // A null team keeps the stored Crazy Cup team id. The stage is written before confirmBtn
        // so that the level loaded on confirm uses it.
        Play.Config.ccPlayerTeamId = team ?? Play.Config.ccPlayerTeamId;
        Play.Config.levelStage = stage;
        Play.Do("click confirmBtn");
        Assert.Equal("CrazyCup", SceneManager.GetActiveScene().name);
        // The 0.1 s wait lets the match kick off before the caller checks anything.
        Play.Do("wait 0.1");
    }

    /// <summary>
    /// Pins the ball at a point with no velocity. Tests then aim it with SetVelocity or leave it
    /// still.
    /// </summary>
    static void Hold(Vector3 at)
    {
        Ball.transform.position = at;
        Ball.StopVelocityBall();
    }

    [Fact]
    public void CrazyCupFieldKicksOffWithTheStageBallAndFollowsIt()
    {
        // Stage 0 plays the FireBall, with its sprite, animator state and FireTrail, on a field 48
        // high, and the kick-off sends the ball upward.
        StartCrazyCup();
        Assert.Equal(GAMEMODE.CRAZY, MainRoot.Instance.gameMode);
        Assert.Equal("Red", Play.Config.ccPlayerTeamId);
        Assert.Equal("FireBall", Ball.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("FireBall", Ball.GetComponent<Animator>().CurrentState);
        Assert.True(Play.Named("FireTrail").activeSelf);
        Assert.True(Ball.GetComponent<Collider2D>().enabled);
        Assert.True(Ball.GetVelocity().y > 0);
        Assert.Equal(48f, Get<float>(Play.Find<CameraController>(), "heightSizeFields"));
        Play.Do("drag 2");
        Assert.Equal(2, Play.Find<PlayerTeamController>().transform.localPosition.x);
        // With the ball at y 8, the camera follows only in y (x stays 0) at size 16.5.
        Hold(new Vector3(5, 8));
        Play.Do("wait 0.05");
        Assert.Contains("\ncamera: (0.0, 8.0) size 16.5\n", Play.Do("show"));
        // On this wide screen too the camera follows up to the field height less its half-height (48 - 16.5).
        Hold(new Vector3(5, 31));
        Play.Do("wait 0.05");
        Assert.Contains("\ncamera: (0.0, 31.0) size 16.5\n", Play.Do("show"));
    }

    // A goal at either end stops the ball and both keepers; a second later the ball is back at kick-off and the keepers move again.
    [Fact]
    public void CrazyCupGoalStopsTheKeepersThenTheNextRoundKicksOff()
    {
        StartCrazyCup();
        int playerGoals = 0;
        // Counts goals credited to the player through the static event, detached in finally.
        CCManager.MatchEvent scored = () => playerGoals++;
        CCManager.ScoreGoalPlayer += scored;
        try
        {
            foreach (string keeper in new[] { "EnemyKeeper", "PlayerKeeper" })
            {
                // Puts the ball 2 units to the side of the keeper, opposite its x sign, at ±14.5
                // by its y sign, i.e. in the goal at that keeper's end. Example: an enemy keeper
                // at x > 0, y > 0 gives (-2, 14.5).
                Hold(new Vector3(Pos(keeper).x > 0 ? -2 : 2, Math.Sign(Pos(keeper).y) * 14.5f));
                Play.Do("wait 0.5");
                // The count stays 1 on both passes, so only the first goal (at the enemy keeper's
                // end) is credited to the player.
                Assert.Equal(1, playerGoals);
                Assert.Equal(Vector2.zero, Ball.GetVelocity());
                Assert.Equal(("Idle", "Idle"), (Playing("PlayerKeeper"), Playing("EnemyKeeper")));
                (Vector3, Vector3) at = (Pos("PlayerKeeper"), Pos("EnemyKeeper"));
                // The keepers hold still 0.9 s after the goal. By 1.1 s the ball is back at
                // kick-off (y between -13 and -12) and both keepers have moved, and 0.5 s later
                // the ball heads up.
                Play.Do("wait 0.4");
                Assert.Equal(at, (Pos("PlayerKeeper"), Pos("EnemyKeeper")));
                Play.Do("wait 0.2");
                Assert.InRange(Ball.transform.position.y, -13f, -12f);
                Assert.True(!at.Item1.Equals(Pos("PlayerKeeper")) && !at.Item2.Equals(Pos("EnemyKeeper")));
                Play.Do("wait 0.5");
                Assert.True(Ball.GetVelocity().y > 0);
            }
        }
        finally
        {
            CCManager.ScoreGoalPlayer -= scored;
        }
    }

    // Stage 4 plays the second level's ball on the middle field; with the tutorial done the camera eases after the ball.
    [Fact]
    public void CrazyCupLaterStageAndEasedCamera()
    {
        StartCrazyCup(null, 4);
        // Stage 4 swaps in the IceBall with its IceTrail and a field 67 high.
        Assert.Equal("IceBall", Ball.GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(Play.Named("IceTrail").activeSelf);
        Assert.Equal(67f, Get<float>(Play.Find<CameraController>(), "heightSizeFields"));
        // Only after "tutor" is set to 1 does the camera ease: 0.1 s after the ball is held at y 8
        // the camera is between 1 and 7, and it reaches 8 within 2 s.
        PlayerPrefs.SetInt("tutor", 1);
        Hold(new Vector3(5, 8));
        Play.Do("wait 0.1");
        Assert.InRange(Pos("Main Camera").y, 1f, 7f);
        Play.Do("wait 2");
        Assert.Equal(8, Pos("Main Camera").y, 1);
    }

    [Fact]
    public void KeepersPatrolFollowTheBallAndPassItSideways()
    {
        StartCrazyCup();
        // The ball is parked far away so the keeper patrols freely for 200 frames.
        Hold(new Vector3(5, 0));
        Transform keeper = Play.Named("PlayerKeeper").transform;
        float min = 0, max = 0;
        for (int i = 0; i < 200; i++)
        {
            float x = keeper.position.x;
            Engine.Frame();
            if (keeper.position.x != x)
            {
                // Each time the keeper moves, the sign of its x scale matches its direction, so it
                // always faces the way it walks.
                Assert.Equal(Math.Sign(keeper.position.x - x), Math.Sign(keeper.localScale.x));
            }
            Assert.Equal(-13, keeper.position.y);
            (min, max) = (Math.Min(min, keeper.position.x), Math.Max(max, keeper.position.x));
        }
        // Over those frames the patrol stays on y -13 and spans exactly x -2.5 to 2.5.
        Assert.Equal((-2.5f, 2.5f), (min, max));

        // The ball is held near the goal at x -1.5, and within 2 s the keeper has slid under it.
        Hold(new Vector3(-1.5f, -10.5f));
        Play.Do("wait 2");
        Assert.Equal(new Vector3(-1.5f, -13), keeper.position);
        // Moving the ball to x 1 turns the keeper to face right (scale 1) within 0.05 s.
        Hold(new Vector3(1, -10.5f));
        Play.Do("wait 0.05");
        Assert.Equal(1, keeper.localScale.x);

        // A ball coming down 0.5 right of the keeper leaves at 45° up and right at full ballSpeed,
        // and the keeper plays "Top".
        Hold(new Vector3(keeper.position.x + 0.5f, -10.5f));
        Ball.SetVelocity(Vector2.down);
        Play.Do("wait 0.1");
        Assert.Equal(new Vector2(1, 1).normalized * GameManagers.instance.ballSpeed, Ball.GetVelocity());
        Assert.Equal("Top", Playing("PlayerKeeper"));
    }

    // The enemy keeper sends the ball down, and to the left when it comes from the keeper's left.
    [Fact]
    public void EnemyKeeperPassesDownAway()
    {
        StartCrazyCup();
        Transform keeper = Play.Named("EnemyKeeper").transform;
        // Mirror case: 0.5 left of the keeper and moving up, the ball goes out at (-1, -1)
        // normalized, with the keeper facing left.
        Hold(new Vector3(keeper.position.x - 0.5f, 10.5f));
        Ball.SetVelocity(Vector2.up);
        Play.Do("wait 0.1");
        Assert.Equal(new Vector2(-1, -1).normalized * GameManagers.instance.ballSpeed, Ball.GetVelocity());
        Assert.Equal(-1, keeper.localScale.x);
    }

    /// <summary>
    /// TeamUniform's private static cache of built looks, read by reflection. Keys join the team id
    /// and role, e.g. "RedKeeperBottom".
    /// </summary>
    static System.Collections.Generic.Dictionary<string, Spine.Skin> Looks =>
        (System.Collections.Generic.Dictionary<string, Spine.Skin>)typeof(TeamUniform)
            .GetField("teamSkins", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

    [Fact]
    public void KeepersWearTheKitOfTheirModeAndSide()
    {
        Play.Start();
        PlayerPrefs.SetInt("tutor", 1);
        Play.Do("click endlessBtn");
        // In endless play only the player keeper gets a kit, and the enemy keeper's skin stays
        // null.
        Assert.Same(Looks["RedKeeperBottom"], Anim("PlayerKeeper").Skeleton.Skin);
        Assert.Null(Anim("EnemyKeeper").Skeleton.Skin);

        StartCrazyCup();
        Assert.Same(Looks["RedKeeperBottom"], Anim("PlayerKeeper").Skeleton.Skin);
        Assert.Same(Looks["BlueKeeperTop"], Anim("EnemyKeeper").Skeleton.Skin);
        // When the player's team is Blue, the enemy keeper switches to the BlueAlt top kit, which
        // must carry attachments.
        StartCrazyCup("Blue");
        Assert.Same(Looks["BlueKeeperBottom"], Anim("PlayerKeeper").Skeleton.Skin);
        Assert.Same(Looks["BlueAltKeeperTop"], Anim("EnemyKeeper").Skeleton.Skin);
        Assert.NotEmpty(Looks["BlueAltKeeperTop"].Attachments);
    }

    // The freeze buff turns the enemy keeper into a wider block that reflects the ball; it thaws when the freeze ends.
    [Fact]
    public void CrazyEnemyKeeperFreezesAndThaws()
    {
        StartCrazyCup();
        var keeper = Play.Named("EnemyKeeper").GetComponent<GoalkeeperBot>();
        // A FreezeBuff pickup is built by hand at (6, -6) with a trigger collider, and the ball is
        // held there to collect it.
        var buff = new GameObject("FreezeBuff");
        buff.transform.position = new Vector3(6, -6);
        buff.AddComponent<CircleCollider2D>().isTrigger = true;
        buff.AddComponent<FreezeBuff>();
        Hold(new Vector3(6, -6));
        Play.Do("wait 0.05");
        // Unity's overloaded == reports a destroyed object as null, so this checks that the pickup
        // was consumed.
        Assert.True(buff == null);
        GameObject overlay = keeper.transform.Find("FreezeBuff").gameObject;
        Assert.True(overlay.activeSelf);
        Assert.Equal("Snowfall3", overlay.GetComponent<SkeletonAnimation>().state.GetCurrent(0).AnimationName);
        // While frozen, the keeper's collider grows to (5, 6). The keeper stays put and sends an
        // upward ball back down.
        Assert.Equal(new Vector2(5, 6), keeper.coll.size);
        Vector3 at = keeper.transform.position;
        Hold(new Vector3(at.x, 6));
        Ball.SetVelocity(Vector2.up);
        Play.Do("wait 0.5");
        Assert.Equal(at, keeper.transform.position);
        Assert.True(Ball.GetVelocity().y < 0);

        Hold(new Vector3(6, -6));
        // Within 4.5 s the freeze is over: the collider is back to (2.45, 3.38), the keeper moves
        // again and the overlay plays "Disappear", hiding itself 0.6 s later.
        Play.Do("wait 4.5");
        Assert.Equal(new Vector2(2.45f, 3.38f), keeper.coll.size);
        Assert.NotEqual(at, keeper.transform.position);
        Assert.Equal("Disappear", overlay.GetComponent<SkeletonAnimation>().state.GetCurrent(0).AnimationName);
        Play.Do("wait 0.6");
        Assert.False(overlay.activeSelf);
    }

    [Fact]
    public void BallBreaksACrateOnItsSecondHit()
    {
        StartCrazyCup();
        // The crate taken is the last one in the object list at x 0.
        GameObject crate = Engine.Objects.Last(o => o.name == "Crate" && o.transform.position.x == 0);
        var crateAnim = crate.GetComponent<SkeletonAnimation>();
        Hold(new Vector3(0, 4));
        Ball.SetVelocity(Vector2.up);
        Play.Do("wait 0.1");
        // The first hit only bounces the ball back and plays "Hit".
        Assert.True(Ball.GetVelocity().y < 0);
        Assert.Equal("Hit", crateAnim.state.GetCurrent(0).AnimationName);
        Hold(new Vector3(0, 4));
        Ball.SetVelocity(Vector2.up);
        Play.Do("wait 0.1");
        // The ball is moved away after the second hit. The crate then shows "Broken" with its
        // collider off and is destroyed within 0.5 s.
        Hold(new Vector3(5, 0));
        Assert.Equal("Broken", crateAnim.state.GetCurrent(0).AnimationName);
        Assert.False(crate.GetComponent<BoxCollider2D>().enabled);
        Play.Do("wait 0.5");
        Assert.True(crate == null);
    }

    [Fact]
    public void BombBreaksCratesAndRemovesBotsInReach()
    {
        StartCrazyCup();
        GameObject near = Engine.Objects.First(o => o.name == "Crate");
        // One bot is placed near the bomb's reach and one far from it. The bomb is expected to
        // remove only the near one.
        GameObject bot = Bot("Bot1", new Vector3(1.5f, -2)), far = Bot("Bot2", new Vector3(5, -2));
        GameObject removed = null;
        // Records the bot passed to the static botRemoved event; detached in finally.
        Bomb.RemoveBot onRemoved = go => removed = go;
        Bomb.botRemoved += onRemoved;
        try
        {
            Hold(new Vector3(0, -3.5f));
            Ball.SetVelocity(Vector2.up);
            Play.Do("wait 0.1");
        }
        finally
        {
            Bomb.botRemoved -= onRemoved;
        }
        // Only the near bot is removed, both from the event and from listBots. It plays
        // "Disappearing" and is destroyed with the crate after 0.6 s, while two crates remain.
        Assert.Same(bot, removed);
        Assert.Equal(new[] { far }, GameManagers.instance.listBots);
        Assert.Equal("Disappearing", bot.GetComponent<SkeletonAnimation>().state.GetCurrent(0).AnimationName);
        Assert.Equal("Broken", near.GetComponent<SkeletonAnimation>().state.GetCurrent(0).AnimationName);
        Play.Do("wait 0.6");
        Assert.True(bot == null && near == null && far != null);
        Assert.Equal(2, Engine.Objects.Count(o => o.name == "Crate"));
    }

    /// <summary>
    /// The least a bot needs here: the Zombie layer, a trigger collider, a SkeletonAnimation for
    /// the removal animation, and an entry in listBots, the list the bomb prunes.
    /// </summary>
    static GameObject Bot(string name, Vector3 at)
    {
        var bot = new GameObject(name) { layer = LayerMask.NameToLayer("Zombie") };
        bot.transform.position = at;
        bot.AddComponent<BoxCollider2D>().isTrigger = true;
        bot.AddComponent<SkeletonAnimation>();
        GameManagers.instance.listBots.Add(bot);
        return bot;
    }

    [Fact]
    public void TeamLooksAreBuiltCachedAndFreeTheirSprites()
    {
        // Both TeamUniform caches are emptied so the looks in this test are built from scratch.
        Looks.Clear();
        ((System.Collections.IDictionary)typeof(TeamUniform).GetField("teamLoadInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        Play.Start("NewEndless");
        Spine.Skin look = Looks["RedPlayer"];
        // Players sharing a team share one Skin instance, with 12 attachments.
        Assert.Same(look, Anim("Player1").Skeleton.Skin);
        Assert.Same(look, Anim("Player3").Skeleton.Skin);
        Assert.Equal(12, look.Attachments.Count);
        Assert.Same(Looks["RedKeeperBottom"], Anim("PlayerKeeper").Skeleton.Skin);
        Sprite arm = ServiceSprites.Instance.GetTeamSkinByName("Red_arm");
        // A look already cached leaves the Red_arm sprite from ServiceSprites unchanged. Building
        // one not yet cached (RedKeeperTop) makes it hand out a different sprite.
        TeamUniform.ChangePlayerSkin("Red", Anim("EnemyKeeper"));
        Assert.Same(arm, ServiceSprites.Instance.GetTeamSkinByName("Red_arm"));
        TeamUniform.ChangePlayerSkinKeeperTop("Red", Anim("EnemyKeeper"));
        Assert.Same(Looks["RedKeeperTop"], Anim("EnemyKeeper").Skeleton.Skin);
        Assert.NotSame(arm, ServiceSprites.Instance.GetTeamSkinByName("Red_arm"));

        // Only the head is drawn for this team: the other slots keep the template.
        Resources.Register("Sprites/TeamSkins/Bald_head", arm);
        TeamUniform.ChangePlayerSkin("Bald", Anim("Player2"));
        Assert.Equal(new[] { "head" }, Anim("Player2").Skeleton.Skin.Attachments.Keys.Select(k => k.name));
        // A team with no registered sprites gets a look with no attachments.
        TeamUniform.ChangePlayerSkin("Plain", Anim("Player2"));
        Assert.Empty(Looks["PlainPlayer"].Attachments);
    }
}
