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

        /// <summary>
        /// The arrays of the game's prefabs whose size a script relies on, where it is not the
        /// placeholder rule's three (the script's own comment says so).
        /// </summary>
        public static readonly Dictionary<string, int> PartCounts = new Dictionary<string, int>
        {
            { "UIItemCardPanel.m_uiItemCard", 2 },   // "Assumes at least two cards ... a third card would throw"
        };

        /// <summary>
        /// The parts of the game's prefabs that are hidden until the game shows them, where a
        /// script reads their active state as "shown" (UIPlay.IsChanceCardOpen, ...).
        /// </summary>
        public static readonly string[] HiddenParts =
        {
            "UIPlay.uiChanceCardPanel",
            "UIPlay.panelMoveSelect",
            "UIPlay.uiOrdering",
            "UIPlay.m_uiItemCardPanel",
            "UISkill.btnSkillOn",
        };

        /// <summary>
        /// The fields of the game's prefabs that are empty until the script sets them, where a
        /// blank part would count as real: a pawn under a player's object is tapped as his.
        /// </summary>
        public static readonly string[] EmptyFields =
        {
            "Player.AutoSkillTargetPawn",
            "Player.succeededAttackPawn",
        };

        /// <summary>
        /// The parts of the game's prefabs that sit beside the script's object, not inside it,
        /// where the script hides the one and not the other: a pawn card's skill card stays up
        /// while the pawn is on the board (UIPlayerInfo hides each of them apart).
        /// </summary>
        public static readonly string[] SideParts =
        {
            "UIPawn.uiSkill",
        };

        /// <summary>
        /// The layers of the game's prefabs that its raycasts look for (by the script they hold):
        /// a pawn is tapped on the Pawn layer (Player.SelectPawnOnBoard casts at layer 11).
        /// </summary>
        public static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            { "Pawn", (int)eLayer.Pawn },
        };

        /// <summary>Hands the scene table to the engine and loads "Title" first, as the build does.</summary>
        public static void Start()
        {
            foreach (KeyValuePair<string, int> part in PartCounts)
            {
                GameObject.PlaceholderPartCounts[part.Key] = part.Value;
            }
            GameObject.PlaceholderHiddenParts.UnionWith(HiddenParts);
            GameObject.PlaceholderEmptyFields.UnionWith(EmptyFields);
            GameObject.PlaceholderSideParts.UnionWith(SideParts);
            foreach (KeyValuePair<string, int> layer in Layers)
            {
                GameObject.PlaceholderLayers[layer.Key] = layer.Value;
            }
            foreach (KeyValuePair<string, Type[]> scene in Scenes)
            {
                Type[] scripts = scene.Value;
                string name = scene.Key;
                SceneManager.SceneTable[scene.Key] = () => BuildScene(name, scripts);
            }
            SceneManager.LoadScene("Title");
        }

        private static void BuildScene(string sceneName, Type[] scripts)
        {
            // The loading screen is UI only, and stays under the next scene while it loads (that
            // is loaded on top of it): it has no main camera of its own.
            if (sceneName == "Loading")
            {
                BuildScripts(scripts);
                return;
            }
            GameObject camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            if (sceneName == "Play")
            {
                // The match scene's camera looks down on the board (centred on the origin) from
                // the near side, so that the nodes are on the screen and a tap finds them.
                camera.transform.position = new Vector3(0f, 12f, -5f);
                camera.transform.rotation = Quaternion.Euler(67.4f, 0f, 0f);
            }
            BuildScripts(scripts);
        }

        private static void BuildScripts(Type[] scripts)
        {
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
