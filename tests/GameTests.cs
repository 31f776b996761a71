/*
 * Plays whole runs of the game scene from a fixed random seed. It checks player states and
 * positions, the camera, on-screen text, saved scores, and the audio and log lines written to the
 * console. Start seeds Random, builds the scene and finds the player and path controllers so their
 * private fields can be read by reflection. GameSceneBuilder.Play advances to an end time in
 * seconds while feeding time:action inputs. Later calls repeat the same Route with a later end
 * time, so each input stays tied to its time rather than to the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GamePlay;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the example's scene. With seed 1 the first obstacle stands at z 45.9 (reached at about
/// 8.75 s), the first junction at z 81.2 (13.2 s) and the first path ends at z 88.2 (14.1 s).
/// </summary>
public class GameTests : IDisposable {
    /// <summary>Seed 1: over the obstacles, left at the first junction, the same way as the warning
    /// at the second (a dead end), taps on the continue screens; no turn at the third.</summary>
    static readonly string[] Route = { "8.55:up", "10.8:left", "16.45:up", "19.7:up", "22.9:up", "24:left", "31.5:tap", "50:tap" };

    /// <summary>
    /// Collects every console line, such as "[audio] play jump" and "[log] End Game", for Contains
    /// checks and order checks.
    /// </summary>
    readonly StringWriter _output = new StringWriter();
    readonly TextWriter _console = Console.Out;
    PlayerController _player;
    PathController _path;

    public GameTests() {
        // Clearing preferences gives each test zero scores and gems and an unset sound setting, so
        // saved values cannot carry over from another test.
        PlayerPrefs.DeleteAll();
        Console.SetOut(_output);
    }

    public void Dispose() { Console.SetOut(_console); }

    void Start(int seed) {
        // The seed is set before the scene is built so every run with the same seed repeats
        // exactly.
        UnityEngine.Random.seed = seed;
        GameSceneBuilder.Build();
        _player = (PlayerController)UnityEngine.Object.FindObjectOfType(typeof(PlayerController));
        _path = (PathController)UnityEngine.Object.FindObjectOfType(typeof(PathController));
    }

    /// <summary>
    /// Joins the recorded GUI draws into one string so a test can look for texture names or quoted
    /// labels.
    /// </summary>
    static string Shown() { return string.Join("; ", GUI.drawn); }

    static T Field<T>(object target, string name) {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    GameObject Model { get { return Field<GameObject>(_player, "_playerModel"); } }

    [Fact]
    public void CountdownShowsThreeTwoOneGrowingFromTheCentreThenRuns() {
        // At 0.5 s the c3 image is centred on 384,640, the screen centre, and by 0.9 s it has
        // grown. c2 shows at 1.5 s and c1 at 2.5 s, and the state turns to Run only after 3 s.
        Start(1);
        GameSceneBuilder.Play(0.5f);
        GUIDraw half = GUI.drawn.Find(d => d.texture != null);
        Assert.Equal("c3", half.texture.name);
        Assert.Equal(384, half.rect.x + half.rect.width / 2, 2);
        Assert.Equal(640, half.rect.y + half.rect.height / 2, 2);
        GameSceneBuilder.Play(0.9f);
        Assert.True(GUI.drawn.Find(d => d.texture != null).rect.width > half.rect.width);
        GameSceneBuilder.Play(1.5f);
        Assert.Contains("texture c2", Shown());
        GameSceneBuilder.Play(2.5f);
        Assert.Contains("texture c1", Shown());
        Assert.Equal(PlayerState.Start, _player.state);
        GameSceneBuilder.Play(3.1f);
        Assert.Equal(PlayerState.Run, _player.state);
        Assert.DoesNotContain("texture", Shown());
    }

    [Fact]
    public void RunningScoresTheDistanceAndSpeedsUpAtOneHundred() {
        Start(1);
        // By 12 s the player is past z 70, and the score label shows z truncated to an integer.
        GameSceneBuilder.Play(12, Route);
        float z = _player.transform.position.z;
        Assert.InRange(z, 70, 73);
        Assert.Contains("\"Score: " + (int)z + "\"", Shown());
        // The ground pieces have moved ahead twice, and the junction piece stands at the junction.
        Assert.All(Field<List<GameObject>>(_path, "_paths"), g => Assert.True(g.transform.position.z > 56));
        Assert.Equal(84.7f, Field<GameObject>(_path, "_bg2").transform.position.z, 1);
        Assert.Equal(1, Model.animation["stick_Run"].speed);
        Assert.Equal(15, _path.obsDistanceNode);
        // By 17 s the score has passed 100. Speed is 8.2 instead of 8, the run animation plays at
        // 1.1, and obstacles are spaced 14 nodes apart instead of 15.
        GameSceneBuilder.Play(17, Route);
        Assert.Equal(8.2f, Field<float>(UnityEngine.Object.FindObjectOfType(typeof(GameController)), "_velocity"), 4);
        Assert.Equal(1.1f, Model.animation["stick_Run"].speed, 4);
        Assert.Equal(14, _path.obsDistanceNode);
    }

    [Fact]
    public void JumpClearsTheObstacleAndLandsBackInRunIgnoringSwipesInTheAir() {
        Start(1);
        // The swipes at 8.65 and 8.75 land while airborne, and the state stays Jump. At 9 s the
        // model is above height 1, and by 10 s it has landed at 0 past the obstacle at z 45.9.
        GameSceneBuilder.Play(8.6f, "8.55:up", "8.65:down", "8.75:up");
        Assert.Equal(PlayerState.Jump, _player.state);
        Assert.Contains("[audio] play jump", _output.ToString());
        GameSceneBuilder.Play(9, "8.65:down", "8.75:up");
        Assert.Equal(PlayerState.Jump, _player.state);
        Assert.True(Model.transform.localPosition.y > 1);
        GameSceneBuilder.Play(10);
        Assert.Equal(PlayerState.Run, _player.state);
        Assert.Equal(0, Model.transform.localPosition.y);
        Assert.True(_player.transform.position.z > 50);
    }

    [Theory]
    [InlineData(10, PlayerState.Grovel, 1f)]
    [InlineData(3, PlayerState.Roll, 0.73f)]
    public void SwipeDownPicksTheMoveForTheObstacleAheadAndRunsAgain(int seed, PlayerState move, float seconds) {
        Start(seed);
        // Seed 10 puts a grovel obstacle first, lasting 1 s, and seed 3 a roll obstacle, lasting
        // 0.73 s. In both cases the collider height drops to 0 and the roll sound plays. The
        // checks 0.03 s either side of the end show the move lasts exactly that long before Run
        // and height 0.3 return.
        GameSceneBuilder.Play(8.02f, "8:down");
        Assert.Equal(move, _player.state);
        Assert.Equal(0, Model.GetComponent<CapsuleCollider>().height);
        Assert.Contains("[audio] play roll", _output.ToString());
        GameSceneBuilder.Play(8.02f + seconds - 0.03f);
        Assert.Equal(move, _player.state);
        GameSceneBuilder.Play(8.02f + seconds + 0.03f);
        Assert.Equal(PlayerState.Run, _player.state);
        Assert.Equal(0.3f, Model.GetComponent<CapsuleCollider>().height);
    }

    [Theory]
    [InlineData("left", -1)]
    [InlineData("right", 1)]
    public void SwipeBeforeTheJunctionTurnsThePath(string way, int x) {
        Start(1);
        // The swipe at 10.8 s comes before the junction, which is reached at 13.2 s. By 15 s the
        // player runs along x more than 5 units out, facing -1 for left and 1 for right.
        GameSceneBuilder.Play(15, "8.55:up", "10.8:" + way);
        Assert.Equal(PlayerState.Run, _player.state);
        Assert.True(_player.transform.position.x * x > 5);
        Assert.Equal(x, _player.transform.forward.x, 3);
    }

    [Fact]
    public void NoTurnOrATurnOlderThanFiveSecondsDiesAtTheEnd() {
        Start(1);
        // A left swipe at 5 s is more than five seconds older than the path end at about 14.1 s,
        // so it is not honoured. The player dies there with x still 0.
        GameSceneBuilder.Play(15, "5:left", "8.55:up");
        Assert.Equal(PlayerState.Die, _player.state);
        Assert.Equal(0, _player.transform.position.x);
        Assert.Contains("[log] End Game", _output.ToString());
        Assert.Contains("[audio] play die", _output.ToString());
    }

    [Fact]
    public void ShortSwipeDoesNothing() {
        Start(1);
        GameSceneBuilder.Play(5);
        // The touch starts at 100,100. Moving 30 pixels up does nothing, but reaching 50 from the
        // start triggers a jump, so the length is taken from where the touch began and the
        // threshold lies between 30 and 50.
        Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(100, 100) });
        Host.Frame(1 / 60f);
        Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(100, 130) });
        Host.Frame(1 / 60f);
        Assert.Equal(PlayerState.Run, _player.state);
        Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(100, 150) });
        Host.Frame(1 / 60f);
        Assert.Equal(PlayerState.Jump, _player.state);
    }

    [Fact]
    public void WarningFromTheSecondPathAndTurningThatWayMeetsTheDeadEnd() {
        Start(1);
        // The route turns left at 24 s, the way the warning shows. By 28 s the player has stopped
        // within touching distance of the end obstacle, and every path piece is hidden.
        GameSceneBuilder.Play(24.5f, Route);
        Assert.Contains("\"turn left\"", Shown());
        GameSceneBuilder.Play(28, Route);
        Assert.Equal(PlayerState.DieEndObs, _player.state);
        GameObject obsEnd = Field<GameObject>(_path, "_obsEnd");
        Assert.True(Vector3.Distance(obsEnd.transform.position, _player.transform.position) < 0.5f);
        Assert.All(Field<List<GameObject>>(_path, "_paths"), g => Assert.False(g.activeInHierarchy));
    }

    [Theory]
    [InlineData(1, 8, "\"swipe up\"")]
    [InlineData(10, 9, "\"swipe down\"")]
    public void FirstPathHintsHowToPassTheObstacle(int seed, float seconds, string hint) {
        // Seed 1 starts with an obstacle to jump and seed 10 with one to grovel under, so the
        // first path shows a different hint for each.
        Start(seed);
        GameSceneBuilder.Play(seconds);
        Assert.Contains(hint, Shown());
    }

    [Fact]
    public void CameraFollowsBehindWithDampedYawPitchedTwentyDegrees() {
        Start(1);
        GameSceneBuilder.Play(5);
        Transform camera = Camera.main.transform;
        Vector3 offset = camera.position - _player.transform.position;
        // The camera is placed before this frame's step, so it is a step further behind.
        Assert.Equal(new Vector3(0, 1.5f, -3 - 8 / 60f).ToString("F3"), offset.ToString("F3"));
        Assert.Equal(20, camera.eulerAngles.x, 3);
        // After the left turn the player faces yaw 270, but the camera is still easing round, so
        // its yaw lies between 271 and 359. By 16 s it matches and sits behind on the +x side.
        GameSceneBuilder.Play(14, Route);
        Assert.Equal(270, _player.transform.eulerAngles.y, 1);
        Assert.InRange(camera.eulerAngles.y, 271, 359);
        GameSceneBuilder.Play(16, Route);
        Assert.Equal(270, camera.eulerAngles.y, 0);
        Assert.True(camera.position.x > _player.transform.position.x + 2.9f);
    }

    [Fact]
    public void HittingAnObstacleEndsTheRunAndOpensTheContinueScreenThreeSecondsLater() {
        Start(1);
        // With no jump the player hits the obstacle at z 45.9. The continue screen with score and
        // best appears between 11.5 s and 12 s, and the score of 45 is the hit position truncated.
        GameSceneBuilder.Play(9);
        Assert.Equal(PlayerState.DieObs, _player.state);
        Assert.Contains("[audio] play hit", _output.ToString());
        Assert.Contains("[audio] play die", _output.ToString());
        Assert.Contains("texture gameover", Shown());
        GameSceneBuilder.Play(11.5f);
        Assert.DoesNotContain("Best", Shown());
        GameSceneBuilder.Play(12);
        Assert.Contains("\"Score: 45\"", Shown());
        Assert.Contains("\"Best: 45\"", Shown());
        Assert.Equal(45, kCommon.getScore());
    }

    [Fact]
    public void BestScoreOnlyRisesOverSeveralRuns() {
        Start(1);
        // Both runs share saved preferences, because the constructor clears them only once. The
        // second run's 45 therefore leaves the best at 200.
        GameSceneBuilder.Play(31.2f, Route);
        Assert.Contains("\"Best: 200\"", Shown());
        Start(1);
        GameSceneBuilder.Play(12);
        Assert.Contains("\"Score: 45\"", Shown());
        Assert.Contains("\"Best: 200\"", Shown());
        Assert.Equal(200, kCommon.getBestScore());
    }

    [Fact]
    public void TapToContinueCountsDownAndRunsOnPastTheObstacleThatWasHit() {
        Start(1);
        // A tap on the continue screen returns to the game scene, keeps the score of 45 and
        // restarts the countdown. The run then carries on past the obstacle instead of hitting it
        // again.
        GameSceneBuilder.Play(12.6f, "12.5:tap");
        Assert.IsType<kGameScene>(kSceneManager.GetCurrentScene());
        Assert.Contains("texture c3", Shown());
        Assert.Contains("\"Score: 45\"", Shown());
        Assert.DoesNotContain("Best", Shown());
        Assert.Equal(PlayerState.Start, _player.state);
        GameSceneBuilder.Play(17);
        Assert.Equal(PlayerState.Run, _player.state);
        Assert.True(_player.transform.position.z > 50);
    }

    [Fact]
    public void ContinueClearsTheDeadEndAndAfterTheEndRebuildsThePathFromATurn() {
        Start(1);
        // After the tap at 31.5 s the dead-end obstacle is lowered to y -5 and path pieces 1 to 3
        // show again. With no turn at the third junction the player dies by 47 s. After the tap at
        // 50 s the player stands at node 1, and nodes 1 and 2 share a z, so the rebuilt path
        // starts with a sideways leg.
        GameSceneBuilder.Play(31.6f, Route);
        Assert.Equal(-5, Field<GameObject>(_path, "_obsEnd").transform.position.y);
        Assert.All(Field<List<GameObject>>(_path, "_paths").GetRange(1, 3), g => Assert.True(g.activeInHierarchy));
        GameSceneBuilder.Play(47, Route);
        Assert.Equal(PlayerState.Die, _player.state);
        Vector3 end = _player.transform.position;
        GameSceneBuilder.Play(50.1f, Route);
        Assert.Equal(1, _player.indexPath);
        Assert.Equal(_path.GetPosition(1), _player.transform.position);
        Assert.Equal(0, _path.GetPosition(2).z - _path.GetPosition(1).z, 3);
        GameSceneBuilder.Play(55, Route);
        Assert.Equal(PlayerState.Run, _player.state);
        Assert.True(Vector3.Distance(end, _player.transform.position) > 10);
    }

    [Fact]
    public void TouchingTheSpecialItemAddsAGemAndItComesAgainLater() {
        Start(1);
        // After the first left turn the item floats at height 0.4, more than 20 units further
        // along -x. Touching it by 20 s adds a gem, sinks the item to -5 and plays get_item. It is
        // placed again and collected a second time by 45 s.
        GameSceneBuilder.Play(17, Route);
        GameObject item = Field<GameObject>(_path, "_specialItem");
        Assert.Equal(0.4f, item.transform.position.y, 3);
        Assert.True(item.transform.position.x < _player.transform.position.x - 20);
        GameSceneBuilder.Play(20, Route);
        Assert.Equal(1, kCommon.getGem());
        Assert.Contains("\"Gems: 1\"", Shown());
        Assert.Equal(-5, item.transform.position.y);
        Assert.Contains("[audio] play get_item", _output.ToString());
        GameSceneBuilder.Play(45, Route);
        Assert.Equal(2, kCommon.getGem());
    }

    [Fact]
    public void SoundPlaysTheMusicAndEffectsAndStopsTheMusicOnTheContinueScreen() {
        Start(1);
        GameSceneBuilder.Play(31.6f, Route);
        string log = _output.ToString();
        // Each search starts one past the previous match, so the lines must appear in this order.
        // The second BGM line follows the tap that restarts the run.
        int at = 0;
        foreach (string line in new[] { "play BGM (loop)", "play jump", "play get_item", "play hit", "play die", "stop BGM", "play BGM (loop)" }) {
            at = log.IndexOf("[audio] " + line, at);
            Assert.True(at >= 0, line);
            at++;
        }
    }

    [Fact]
    public void SoundOffMakesNoAudioSourceAndPlaysNothing() {
        // The sound preference is set to 0 before the scene is built. No AudioSource is created
        // and no audio line is written, yet the run still reaches the countdown after the tap at
        // 31.5 s.
        PlayerPrefs.SetInt("kSound", 0);
        Start(1);
        GameSceneBuilder.Play(31.6f, Route);
        Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(AudioSource)));
        Assert.DoesNotContain("[audio]", _output.ToString());
        Assert.Equal(PlayerState.Start, _player.state);
    }
}
