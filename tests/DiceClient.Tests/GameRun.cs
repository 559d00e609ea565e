using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DiceClient.Tests
{
    /// <summary>Starts the game as the Player does, on a fresh engine and a fresh saved-data folder.</summary>
    public static class GameRun
    {
        public static void Start()
        {
            Engine.Reset();
            string data = Path.Combine(Path.GetTempPath(), "dice-tests-" + Guid.NewGuid().ToString("N"));
            System.Environment.SetEnvironmentVariable("DICE_PERSISTENT", data);
            global::Player.Host.Start();
        }

        /// <summary>Runs frames until the condition holds or the game time runs out.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            for (float t = 0f; t < seconds; t += global::Player.Host.FrameTime)
            {
                if (condition())
                {
                    return true;
                }
                Engine.Step(global::Player.Host.FrameTime);
                System.Threading.Thread.Sleep(1);
            }
            return condition();
        }

        public static string Scene
        {
            get { return SceneManager.GetActiveScene().name; }
        }
    }
}
