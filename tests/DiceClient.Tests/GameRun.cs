using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using DiceClient;

namespace DiceClient.Tests
{
    /// <summary>Starts the game as the Player does, on a fresh engine and a fresh saved-data folder.</summary>
    public static class GameRun
    {
        /// <summary>data: the saved-data folder of an earlier start, to start again on it.</summary>
        public static void Start(string data = null)
        {
            Engine.Reset();
            data = data ?? Path.Combine(Path.GetTempPath(), "dice-tests-" + Guid.NewGuid().ToString("N"));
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
                // Servers answer on the wall clock: the game runs at most about six times faster.
                System.Threading.Thread.Sleep(5);
            }
            return condition();
        }

        public static string Scene
        {
            get { return SceneManager.GetActiveScene().name; }
        }


        /// <summary>Runs one Player command line (call, type, click).</summary>
        public static void Do(string command)
        {
            float wait;
            global::Player.Commands.Execute(command, out wait);
        }

        /// <summary>From a fresh start to the login screen, waiting for the version check.</summary>
        public static void ToLogin(string data = null)
        {
            Start(data);
            RunUntil(() => UnityEngine.Object.FindObjectOfType<TitleScene>() != null
                && MonoSingleton<GameMgr>.Instance.GameTableData?.TutorialRewardData != null, 20f);
            RunUntil(() => false, 1f);
            Do("call TitleScene.OnTouchAndStart");
            RunUntil(() => Scene == "Login" && UnityEngine.Object.FindObjectOfType<UILogin>() != null, 10f);
            RunUntil(() => false, 2f);
        }

        /// <summary>Types the ID on the login screen and waits for the lobby.</summary>
        public static bool LogIn(string id, string data = null)
        {
            ToLogin(data);
            Do("type ipUserID " + id);
            Do("call UILogin.OnBtnNext");
            return RunUntil(() => Scene == "Lobby" && UnityEngine.Object.FindObjectOfType<UILobby>() != null, 30f)
                && RunUntil(() => false, 2f) == false;
        }
    }
}
