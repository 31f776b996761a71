/*
 * Builds a runner scene in code and then drives it frame by frame with scripted touches. Build
 * empties the host and creates the camera, the HUD, the path controller with its ground pieces and
 * prefabs, the player with its animated model, and the game controller, then fills their private
 * fields through Set. Play maps each "T:action" to a frame number and steps the host 1/60 s at a
 * time from the current clock. Each action becomes two touches on consecutive frames. _moving and
 * everySecond are static and carry over between frames and calls, so Build must run first and Play
 * can be called again to continue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using GamePlay;
using UnityEngine;

/// <summary>
/// Unity's part: builds the game scene in code, with the serialized fields set as the editor would,
/// and runs its frames with timed swipes and taps.
/// </summary>
public static class GameSceneBuilder {
    public static Action everySecond;
    /// <summary>
    /// Holds the action whose Began touch went out on the last frame; the next frame without a new
    /// action sends its Moved or Ended touch and clears it.
    /// </summary>
    static string _moving;

    /// <summary>
    /// Each script's Awake runs inside AddComponent, before the Set calls below, so only Start, on
    /// the first frame, sees the fields filled.
    /// </summary>
    public static void Build() {
        Host.Reset();
        _moving = null;
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 1.5f, -3);

        new GameObject("GameScene").AddComponent<kGameScene>();

        PathController path = new GameObject("PathController").AddComponent<PathController>();
        List<GameObject> grounds = new List<GameObject>();
        // The pieces sit at z 0, 7.058, 14.116 and 21.174.
        for (int i = 0; i < 4; i++) {
            grounds.Add(new GameObject("Ground"));
            grounds[i].transform.position = new Vector3(0, 0, 7.058f * i);
        }
        GameObject obsEnd = new GameObject("obsE");
        obsEnd.AddComponent<BoxCollider>();
        obsEnd.transform.position = new Vector3(0, -5, 0);
        GameObject item = new GameObject("SpecialItem");
        item.AddComponent<BoxCollider>().isTrigger = true;
        item.AddComponent<CoinAnimation>();
        item.transform.position = new Vector3(0, -5, 0);
        List<GameObject> obstacles = new List<GameObject>();
        for (int i = 0; i < 6; i++) {
            obstacles.Add(Prefab("Obstacle" + i));
        }
        Set(path, "_prefabObs", obstacles);
        Set(path, "_paths", grounds);
        Set(path, "_bg2", new GameObject("BG2"));
        Set(path, "_flagGate", new GameObject("FlagGate"));
        Set(path, "_sphere", new GameObject("Sphere"));
        Set(path, "_startObject", new GameObject("StartObject"));
        Set(path, "_obsEnd", obsEnd);
        Set(path, "_specialItem", item);

        GameObject playerObject = new GameObject("PlayerController");
        PlayerController player = playerObject.AddComponent<PlayerController>();
        playerObject.AddComponent<BoxCollider>();
        GameObject model = new GameObject("stick");
        model.transform.parent = playerObject.transform;
        Animation animation = model.AddComponent<Animation>();
        foreach (string clip in new[] { "Start", "Run", "Grovel", "Roll", "Die" }) {
            animation.AddClip(new AnimationClip(), "stick_" + clip);
        }
        model.AddComponent<Rigidbody>().mass = 0.5f;
        model.AddComponent<CapsuleCollider>();
        PlayerCollider playerCollider = model.AddComponent<PlayerCollider>();
        Set(player, "_playerModel", model);

        GameController game = new GameObject("GameController").AddComponent<GameController>();
        GameObject gameOver = Prefab("GameOver");
        kRotationAnimationTexture gameOverImage = gameOver.AddComponent<kRotationAnimationTexture>();
        Set(gameOverImage, "_filename", "Games/Images/gameover");
        Set(gameOverImage, "_duration", 0.5f);
        Set(gameOverImage, "_maxAngle", 20f);
        GameObject countdown = Prefab("Countdown");
        countdown.AddComponent<kCountDownAnimation>();
        Set(game, "_velocity", 8f);
        Set(game, "_path", path);
        Set(game, "_player", player);
        Set(game, "_distance", 100f);
        Set(game, "_increase", 2f);
        Set(game, "_prefabGameOver", gameOver);
        Set(game, "_prefabCountdown", countdown);
        Set(playerCollider, "_gameCTRL", game);
    }

    /// <summary>
    /// Runs 60 frames a second until the clock reads seconds. Each action is "T:up", "T:down",
    /// "T:left", "T:right" (a 200 pixel swipe) or "T:tap", starting at T seconds.
    /// </summary>
    public static void Play(float seconds, params string[] actions) {
        Dictionary<int, string> at = new Dictionary<int, string>();
        foreach (string action in actions) {
            string[] parts = action.Split(':');
            // For example, "1.5:up" gives frame 90; if two actions land on one frame, the last one
            // is kept.
            at[(int)Math.Round(float.Parse(parts[0], CultureInfo.InvariantCulture) * 60)] = parts[1];
        }
        // Counting starts after the current clock, so after Play(2), Play(3) runs frames 121 to
        // 180; a time that is not past the clock runs no frames.
        for (int frame = (int)Math.Round(Time.time * 60) + 1; frame <= Math.Round(seconds * 60); frame++) {
            float cx = Screen.width / 2, cy = Screen.height / 2;
            // A new action on the very next frame replaces the second touch still pending from the
            // previous action.
            if (at.TryGetValue(frame, out string action)) {
                Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(cx, cy) });
                _moving = action;
            } else if (_moving != null) {
                float dx = _moving == "right" ? 200 : _moving == "left" ? -200 : 0;
                float dy = _moving == "up" ? 200 : _moving == "down" ? -200 : 0;
                // For example, "right" ends as a Moved touch at (cx + 200, cy), and "tap" ends as
                // an Ended touch at the centre.
                TouchPhase phase = _moving == "tap" ? TouchPhase.Ended : TouchPhase.Moved;
                Input.SetTouches(new Touch { phase = phase, position = new Vector2(cx + dx, cy + dy) });
                _moving = null;
            }
            Host.Frame(1 / 60f);
            // Frame 60 is t = 1 s, and frame 120 is t = 2 s.
            if (frame % 60 == 0 && everySecond != null) {
                everySecond();
            }
        }
    }

    /// <summary>
    /// The object leaves the scene before any components are added, so they get no Awake or frame
    /// calls; only the copies the game makes get them.
    /// </summary>
    static GameObject Prefab(string name) {
        GameObject go = new GameObject(name);
        Host.MakePrefab(go);
        return go;
    }

    /// <summary>
    /// Only non-public instance fields visible on the runtime type are found; a name with no such
    /// field gives null, and SetValue then throws NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
