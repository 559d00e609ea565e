// Stand-in for the Umeng analytics SDK (namespace Umeng): every call is only logged and recorded, as
// one line in Analytics.Records; nothing is sent.
using System.Collections.Generic;
using System.Globalization;

namespace Umeng
{
    /// <summary>
    /// Each call becomes one line, its name then its arguments as invariant-culture text joined by
    /// ", " in parentheses (Buy with "gem", 3, 1.5 gives Buy(gem, 3, 1.5)), which goes to the Unity
    /// log and onto Records; GA shares Record.
    /// </summary>
    public class Analytics
    {
        public static readonly List<string> Records = new List<string>();

        protected static void Record(string call, params object[] args)
        {
            string[] parts = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
                parts[i] = System.Convert.ToString(args[i], CultureInfo.InvariantCulture);
            string line = call + "(" + string.Join(", ", parts) + ")";
            UnityEngine.Debug.Log("Umeng: " + line);
            Records.Add(line);
        }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Record("StartWithAppKeyAndChannelId", appKey, channelId);
        }

        public static void SetLogEnabled(bool value)
        {
            Record("SetLogEnabled", value);
        }

        public static void onPause()
        {
            Record("onPause");
        }

        public static void onResume()
        {
            Record("onResume");
        }

        public static void onKillProcess()
        {
            Record("onKillProcess");
        }
    }

    public class GA : Analytics
    {
        // Where a top-up was paid.
        public enum PaySource
        {
            应用宝,
            QQ大厅,
            九游,
            小米,
            奇虎360,
            百度,
            游戏4399
        }

        public static void Buy(string item, int amount, double price)
        {
            Record("Buy", item, amount, price);
        }

        public static void Pay(double cash, PaySource source, double coin)
        {
            Record("Pay", cash, source, coin);
        }

        public static void StartLevel(string level)
        {
            Record("StartLevel", level);
        }

        public static void FinishLevel(string level)
        {
            Record("FinishLevel", level);
        }

        public static void SetUserLevel(int level)
        {
            Record("SetUserLevel", level);
        }

        public static void ProfileSignIn(string userId, string provider)
        {
            Record("ProfileSignIn", userId, provider);
        }

        public static void ProfileSignOff()
        {
            Record("ProfileSignOff");
        }
    }
}
