// Stand-in for the Unity player program: the start. It plays the game's scenes, runs the player
// loop and reads the user's input from standard input, one command a line:
//   click NAME            what NGUI does on a tap: OnClick on the active object NAME (and so its UIButton.onClick);
//                         on an object of the 3D scene (not under the UI) also the touch at its place on the
//                         screen, which the game's own board code reads
//   call TYPE.METHOD ...  the handler a scene's button is wired to (or an SDK stand-in's window), on the live component
//   type NAME TEXT        UIInput.value of the active object NAME (a slider's value, 0 to 1)
//   show                  the open dialogs and the text of the active labels, the characters and the marked
//                         board nodes
//   wait SECONDS          lets the game run that long before the next command
//   quit
// The clock follows the wall clock; --speed N (or DICE_SPEED) runs it N times faster.
// The stand-in servers start in the same process on 127.0.0.1 (login on port 3320, as the shipped
// Config names it; the QQ open web API's stand-in on 3321, where WWW sends that API's host);
// --no-server leaves them out, for servers started apart. --tutorial starts a new account at
// tutorial step 0 (into the in-game tutorial) in place of the Config table's StartTutorial row.
// --publisher NAME loads the Config asset System/Config.NAME (e.g. QUICKSDK, QQ_HALL) in place of
// System/Config. A first argument that is no option is the QQ hall's launch argument
// (ID:openid,Key:openkey,PID:pid), which the game reads itself.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            float speed = 1f;
            string speedSetting = Environment.GetEnvironmentVariable("DICE_SPEED");
            int speedArg = Array.IndexOf(args, "--speed");
            if (speedArg >= 0 && speedArg + 1 < args.Length)
            {
                speedSetting = args[speedArg + 1];
            }
            if (!string.IsNullOrEmpty(speedSetting))
            {
                speed = float.Parse(speedSetting, CultureInfo.InvariantCulture);
            }

            int publisherArg = Array.IndexOf(args, "--publisher");
            if (publisherArg >= 0 && publisherArg + 1 < args.Length)
            {
                string config = "System/Config." + args[publisherArg + 1];
                if (!System.IO.File.Exists(System.IO.Path.Combine(Application.dataPath, "Resources", config + ".json")))
                {
                    Console.Error.WriteLine("no Config asset " + config);
                    return 2;
                }
                Resources.Replacements["System/Config"] = config;
            }

            BlockingCollection<string> input = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    input.Add(line);
                }
                input.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            DiceServer.Servers servers = Array.IndexOf(args, "--no-server") < 0 ? DiceServer.Servers.Start() : null;
            if (servers != null && Array.IndexOf(args, "--tutorial") >= 0)
            {
                servers.Store.StartTutorial = (int)DiceClient.GameMgr.eMainTutorial.NoTutorial;
            }
            WWW.HostRedirects[new Uri(DiceClient.QQGameOpenAPI.API_BASE_URLS[0]).Host] = "127.0.0.1:" + (servers != null ? servers.QQApiPort : 3321);
            Host.Start();
            Stopwatch clock = Stopwatch.StartNew();
            double gameTime = 0;
            float waitLeft = 0f;
            while (!Engine.QuitRequested)
            {
                string command;
                if (waitLeft <= 0f && input.TryTake(out command))
                {
                    if (Commands.Execute(command, out waitLeft) == false)
                    {
                        break;
                    }
                    continue;
                }
                if (waitLeft <= 0f && input.IsCompleted)
                {
                    break;
                }

                Engine.Step(Host.FrameTime);
                waitLeft -= Host.FrameTime;
                gameTime += Host.FrameTime;
                double ahead = gameTime / speed - clock.Elapsed.TotalSeconds;
                if (ahead > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
            }
            Engine.Quit();
            if (servers != null)
            {
                servers.Stop();
            }
            return 0;
        }
    }

    public static class Commands
    {
        /// <summary>Runs one command line; false on quit. A wait hands back its length.</summary>
        public static bool Execute(string line, out float wait)
        {
            wait = 0f;
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            string rest = parts.Length > 1 ? parts[1] : "";
            try
            {
                switch (parts[0])
                {
                    case "click": Click(rest); break;
                    case "call": Call(rest); break;
                    case "type": Type(rest); break;
                    case "show": Console.Write(Show()); break;
                    case "wait": wait = float.Parse(rest, CultureInfo.InvariantCulture); break;
                    case "quit": return false;
                    default: Console.WriteLine("unknown command: " + parts[0]); break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("command failed: " + (e.InnerException ?? e).Message);
            }
            return true;
        }

        public static void Click(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go == null)
            {
                Console.WriteLine("no active object " + name);
                return;
            }
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            Camera camera = Camera.main;
            if (camera != null && !UnderPanel(go.transform))
            {
                Input.Tap(camera.WorldToScreenPoint(go.transform.position));
            }
        }

        // An object of the UI: under the game's UI root (UIMgr) or an NGUI widget or panel.
        private static bool UnderPanel(Transform t)
        {
            DiceClient.UIMgr ui = UnityEngine.Object.FindObjectOfType<DiceClient.UIMgr>();
            GameObject root = ui != null ? ui.UIRoot : null;
            for (; t != null; t = t.parent)
            {
                if (t.gameObject == root || t.gameObject.GetComponents<UIRect>().Length > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// TYPE.METHOD on the first live TYPE; TYPE[TEXT].METHOD on the live TYPE that shows TEXT
        /// in one of its labels (a row of a list: a card, a mail, a ranking line).
        /// </summary>
        public static void Call(string text)
        {
            string row = null;
            Match rowMatch = Regex.Match(text, @"^(\w+)\[(.*?)\](\..*)$");
            if (rowMatch.Success)
            {
                row = rowMatch.Groups[2].Value;
                text = rowMatch.Groups[1].Value + rowMatch.Groups[3].Value;
            }
            string[] parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int dot = parts[0].LastIndexOf('.');
            string typeName = parts[0].Substring(0, dot);
            string methodName = parts[0].Substring(dot + 1);
            // The game's types first, then the SDK stand-ins' (e.g. the QuickSDK account window).
            System.Type type = typeof(DiceClient.GameMgr).Assembly.GetTypes().Concat(typeof(quicksdk.QuickSDK).Assembly.GetTypes())
                .FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
            if (type == null)
            {
                Console.WriteLine("no type " + typeName);
                return;
            }
            object target = !typeof(Component).IsAssignableFrom(type) ? Held(type)
                : row == null ? UnityEngine.Object.FindObjectOfType(type)
                : UnityEngine.Object.FindObjectsOfType(type).FirstOrDefault(c => ((Component)c).GetComponentsInChildren<UILabel>()
                    .Any(l => Regex.Replace(l.text, @"\[[^\]]*\]", "").Contains(row)));
            if (target == null || target is UnityEngine.Object o && !o)
            {
                Console.WriteLine("no live " + typeName + (row == null ? "" : " showing " + row));
                return;
            }
            string[] args = parts.Skip(1).ToArray();
            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                Console.WriteLine("no method " + methodName + " with " + args.Length + " arguments on " + typeName);
                return;
            }
            ParameterInfo[] ps = method.GetParameters();
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                System.Type pt = ps[i].ParameterType;
                values[i] = pt.IsEnum ? Enum.Parse(pt, args[i]) : Convert.ChangeType(args[i], pt, CultureInfo.InvariantCulture);
            }
            object result = method.Invoke(method.IsStatic ? null : target, values);
            if (result is System.Collections.IEnumerator routine)
            {
                ((MonoBehaviour)target).StartCoroutine(routine);
            }
            else if (method.ReturnType != typeof(void))
            {
                Console.WriteLine(result);
            }
        }

        /// <summary>
        /// A part of the game that is no component, as a live component holds it in a property
        /// or field (the server links that ServerProxyMgr holds).
        /// </summary>
        private static object Held(System.Type type)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (MonoBehaviour holder in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                object part = holder.GetType().GetProperties(flags).Where(p => p.PropertyType == type && p.GetIndexParameters().Length == 0)
                    .Select(p => p.GetValue(holder)).Concat(holder.GetType().GetFields(flags).Where(f => f.FieldType == type)
                    .Select(f => f.GetValue(holder))).FirstOrDefault(v => v != null);
                if (part != null)
                {
                    return part;
                }
            }
            return null;
        }

        public static void Type(string text)
        {
            string[] parts = text.Split(' ', 2);
            GameObject go = GameObject.Find(parts[0]);
            if (go == null)
            {
                Console.WriteLine("no active object " + parts[0]);
                return;
            }
            string value = parts.Length > 1 ? parts[1] : "";
            UIProgressBar bar = go.GetComponents<UIProgressBar>().FirstOrDefault();
            if (bar != null)
            {
                bar.value = float.Parse(value, CultureInfo.InvariantCulture);
                return;
            }
            UIInput field = go.GetComponentInChildren<UIInput>();
            field.value = value;
        }

        /// <summary>The open dialogs, the text of every active label, sliders and toggles, then the characters on screen.</summary>
        public static string Show()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (DiceClient.UIDialog dialog in UnityEngine.Object.FindObjectsOfType<DiceClient.UIDialog>())
            {
                sb.AppendLine("[dialog] " + dialog.name);
            }
            string last = null;
            foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
            {
                // The blank parts of a placeholder's label array repeat one text: it is shown once.
                string line = label.transform.parent + "/" + label.text;
                if (!string.IsNullOrEmpty(label.text) && line != last)
                {
                    sb.AppendLine(label.name + ": " + label.text);
                }
                last = line;
            }
            // Sliders by their value and the toggles that are on (the options screen shows its
            // settings this way).
            foreach (UIProgressBar bar in UnityEngine.Object.FindObjectsOfType<UIProgressBar>())
            {
                sb.AppendLine("[slider] " + bar.name + " " + bar.value.ToString("0.##", CultureInfo.InvariantCulture));
            }
            foreach (UIToggle toggle in UnityEngine.Object.FindObjectsOfType<UIToggle>())
            {
                if (toggle.value)
                {
                    sb.AppendLine("[on] " + toggle.name);
                }
            }
            // The 3D characters on screen (the lobby shows the deck in use this way); in a match,
            // the seat and the board node of each, and the name a click taps it by.
            foreach (DiceClient.Pawn pawn in UnityEngine.Object.FindObjectsOfType<DiceClient.Pawn>())
            {
                DiceClient.Node node = pawn.Owner != null ? pawn.GetCurNode() : null;
                sb.AppendLine("[character] " + pawn.CharacterID + (pawn.Owner != null ? " seat " + pawn.Owner.Slot : "")
                    + (node != null ? " on " + node.name + " (" + pawn.transform.parent.name + "/" + pawn.name + ")" : ""));
            }
            // The chance boxes on the board, by the node they stand on.
            DiceClient.Node[] nodes = UnityEngine.Object.FindObjectsOfType<DiceClient.Node>();
            foreach (DiceClient.ChanceCardBox box in UnityEngine.Object.FindObjectsOfType<DiceClient.ChanceCardBox>())
            {
                Vector3 at = box.transform.position;
                DiceClient.Node node = nodes.FirstOrDefault(n => Mathf.Abs(n.transform.position.x - at.x) < 0.01f && Mathf.Abs(n.transform.position.z - at.z) < 0.01f);
                if (node != null)
                {
                    sb.AppendLine("[chance box] on " + node.name);
                }
            }
            // The marks on the board's nodes: the number of a node a pawn may move to.
            foreach (tk2dSprite mark in UnityEngine.Object.FindObjectsOfType<tk2dSprite>())
            {
                Transform parent = mark.transform.parent;
                if (parent != null && parent.gameObject.GetComponents<DiceClient.Node>().Length > 0 && !string.IsNullOrEmpty(mark.CurrentSpriteName))
                {
                    sb.AppendLine("[node] " + parent.name + ": " + mark.CurrentSpriteName);
                }
            }
            // The nodes marked as places for a mine or a spring.
            foreach (DiceClient.Node node in nodes.Where(n => n.IsPossibleToInstall))
            {
                sb.AppendLine("[node] " + node.name + ": install");
            }
            return sb.ToString();
        }
    }
}
