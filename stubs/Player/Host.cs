// Stand-in for the host's part of the Unity player: the build's scene list and the player loop.
// The scenes are not written; each scene's root objects are built here as placeholders holding the
// scene's own script, so that its serialized fields get blank placeholder children.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using DiceClient;

namespace Player
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;

        /// <summary>The scenes by name, as the build's scene list would know them.</summary>
        public static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>
        {
            // UmengManager keeps itself across scenes: it is in the first scene.
            { "Title", new[] { typeof(TitleScene), typeof(UmengManager) } },
            { "Login", new[] { typeof(LoginScene) } },
            { "Loading", new[] { typeof(LoadingScene) } },
            { "Lobby", new[] { typeof(LobbyScene) } },
            { "Play", new[] { typeof(PlaySceneMgr) } },
        };

        /// <summary>Hands the scene table to the engine and loads "Title" first, as the build does.</summary>
        public static void Start()
        {
            foreach (KeyValuePair<string, Type[]> scene in Scenes)
            {
                Type[] scripts = scene.Value;
                SceneManager.SceneTable[scene.Key] = () => BuildScene(scripts);
            }
            SceneManager.LoadScene("Title");
        }

        private static void BuildScene(Type[] scripts)
        {
            GameObject camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            foreach (Type script in scripts)
            {
                GameObject go = (GameObject)UnityEngine.Object.Instantiate(GameObject.Placeholder(script.Name));
                go.name = script.Name;
                Component c = go.AddComponent(script);
                // A field that points at another script of the scene is the scene file's link,
                // which is not written: the scene's scripts find those objects themselves (the
                // login screen is the UI that UIMgr pushes), so no second copy is made here.
                foreach (FieldInfo field in script.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (field.FieldType.Assembly == script.Assembly && field.GetValue(c) is Component other)
                    {
                        UnityEngine.Object.DestroyImmediate(other.gameObject);
                        field.SetValue(c, null);
                    }
                }
            }
        }

        /// <summary>Runs the player loop for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds && !Engine.QuitRequested; t += FrameTime)
            {
                Engine.Step(FrameTime);
            }
        }
    }
}
