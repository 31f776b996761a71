using System;
using System.Collections.Generic;
using GamePlay;
using UnityEngine;

/// <summary>
/// dotnet run --project example -- SECONDS [seed=N] [T:up|down|left|right|tap ...]
/// Prints once a second the time, the player's state and position and what the screen shows.
/// </summary>
static class Program {
    static void Main(string[] args) {
        List<string> actions = new List<string>();
        foreach (string arg in args) {
            if (arg.StartsWith("seed=")) {
                UnityEngine.Random.seed = int.Parse(arg.Substring(5));
            } else if (arg.Contains(":")) {
                actions.Add(arg);
            }
        }
        GameSceneBuilder.Build();
        PlayerController player = (PlayerController)UnityEngine.Object.FindObjectOfType(typeof(PlayerController));
        Rigidbody model = (Rigidbody)UnityEngine.Object.FindObjectOfType(typeof(Rigidbody));
        GameSceneBuilder.everySecond = () => Console.WriteLine(string.Format("t={0:F0}s {1} at {2} height {3:F2} | {4}",
            Time.time, player.state, player.transform.position, model.transform.localPosition.y, string.Join("; ", GUI.drawn)));
        GameSceneBuilder.Play(float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture), actions.ToArray());
    }
}
