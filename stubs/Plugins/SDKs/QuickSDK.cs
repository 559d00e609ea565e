// Stand-in for the QuickSDK sign-in and payment service (namespace quicksdk). Nothing leaves the
// machine: init succeeds, login signs in the user named by the environment variable QUICKSDK_USER
// (default "quickuser"), pay answers unpaid (cancelled), logout and exit succeed; the role reports
// (createRole, enterGame, updateRole) are logged and kept in RoleReports. Every answer reaches the
// listener on the next frame, from the hidden "[QuickSDK]" object's QuickSDKWindow, which also
// stands for the SDK's own account window: its SwitchAccount is the user switching account there.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace quicksdk
{
    public class UserInfo
    {
        public string uid;
        public string userName;
        public string token;
    }

    public class ErrorMsg
    {
    }

    public class PayResult
    {
    }

    public class OrderInfo
    {
        public string goodsID;
        public string goodsName;
        public string goodsDesc;
        public string quantifier;
        public string cpOrderID;
        public string callbackUrl;
        public string extrasParams;
        public double price;
        public double amount;
        public int count;
    }

    public class GameRoleInfo
    {
        public string serverName;
        public string serverID;
        public string gameRoleName;
        public string gameRoleID;
        public string gameRoleBalance;
        public string vipLevel;
        public string gameRoleLevel;
        public string partyName;
        public string roleCreateTime;
        public string partyId;
        public string gameRoleGender;
        public string gameRolePower;
        public string partyRoleId;
        public string partyRoleName;
        public string professionId;
        public string profession;
        public string friendlist;
    }

    /// <summary>
    /// The game's receiver of SDK answers (a component in the scene).
    /// </summary>
    public abstract class QuickSDKListener : MonoBehaviour
    {
        public abstract void onInitSuccess();
        public abstract void onInitFailed(ErrorMsg message);
        public abstract void onLoginSuccess(UserInfo userInfo);
        public abstract void onLoginFailed(ErrorMsg errMsg);
        public abstract void onSwitchAccountSuccess(UserInfo userInfo);
        public abstract void onLogoutSuccess();
        public abstract void onPaySuccess(PayResult payResult);
        public abstract void onPayCancel(PayResult payResult);
        public abstract void onPayFailed(PayResult payResult);
        public abstract void onExitSuccess();
        public abstract void onShareSuccess();
        public abstract void onShareCancel();
        public abstract void onShareFiled(ErrorMsg errMsg);
    }

    public class QuickSDK
    {
        // The debug channel (the game's EChannel.QUICK_DEBUG).
        private const int DebugChannel = 0;

        private static QuickSDK instance;

        /// <summary>One line per role report: "createRole|enterGame|updateRole id name level".</summary>
        public static readonly List<string> RoleReports = new List<string>();

        private QuickSDKListener listener;
        private UserInfo user;

        public static QuickSDK getInstance()
        {
            if (instance == null)
                instance = new QuickSDK();
            return instance;
        }

        public void setListener(QuickSDKListener listener)
        {
            this.listener = listener;
        }

        public void init()
        {
            Send(l => l.onInitSuccess());
        }

        public void login()
        {
            string name = System.Environment.GetEnvironmentVariable("QUICKSDK_USER");
            if (string.IsNullOrEmpty(name))
                name = "quickuser";
            UserInfo info = SignIn(name);
            Send(l => l.onLoginSuccess(info));
        }

        /// <summary>The user switched to another account in the SDK's own window.</summary>
        internal void switchAccount(string name)
        {
            UserInfo info = SignIn(name);
            Send(l => l.onSwitchAccountSuccess(info));
        }

        private UserInfo SignIn(string name)
        {
            UserInfo info = new UserInfo();
            info.uid = name;
            info.userName = name;
            info.token = "token-" + name;
            user = info;
            Debug.Log("QuickSDK: signed in " + name);
            return info;
        }

        public void logout()
        {
            user = null;
            Send(l => l.onLogoutSuccess());
        }

        // No money moves here: every order comes back as not paid.
        public void pay(OrderInfo orderInfo, GameRoleInfo roleInfo)
        {
            Debug.Log("QuickSDK: pay " + orderInfo.goodsName + " " + orderInfo.amount + ": not paid");
            Send(l => l.onPayCancel(new PayResult()));
        }

        public void exit()
        {
            Send(l => l.onExitSuccess());
        }

        public void exitGame()
        {
            Application.Quit();
        }

        public void createRole(GameRoleInfo info)
        {
            Report("createRole", info);
        }

        public void enterGame(GameRoleInfo info)
        {
            Report("enterGame", info);
        }

        public void updateRole(GameRoleInfo info)
        {
            Report("updateRole", info);
        }

        private void Report(string call, GameRoleInfo info)
        {
            string line = call + " " + info.gameRoleID + " " + info.gameRoleName + " " + info.gameRoleLevel;
            Debug.Log("QuickSDK: " + line);
            RoleReports.Add(line);
        }

        public int channelType()
        {
            return DebugChannel;
        }

        public string channelVersion()
        {
            return "1.0";
        }

        public string userId()
        {
            return user != null ? user.uid : string.Empty;
        }

        public bool isChannelHasExitDialog()
        {
            return false;
        }

        private void Send(Action<QuickSDKListener> call)
        {
            QuickSDKListener target = listener;
            QuickSDKWindow.Post(() =>
            {
                if (target != null)
                    call(target);
            });
        }
    }

    /// <summary>
    /// The hidden "[QuickSDK]" object: delivers SDK answers one frame after they were posted, and
    /// stands for the SDK's own account window.
    /// </summary>
    public class QuickSDKWindow : MonoBehaviour
    {
        private struct Pending
        {
            public int frame;
            public Action call;
        }

        private static QuickSDKWindow driver;
        private static readonly List<Pending> queue = new List<Pending>();

        internal static void Post(Action call)
        {
            if (driver == null)
            {
                GameObject go = new GameObject("[QuickSDK]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<QuickSDKWindow>();
            }
            queue.Add(new Pending { frame = Time.frameCount, call = call });
        }

        /// <summary>The user switches to the account name in the SDK's window.</summary>
        public void SwitchAccount(string name)
        {
            QuickSDK.getInstance().switchAccount(name);
        }

        private void Update()
        {
            int frame = Time.frameCount;
            List<Pending> due = queue.FindAll(p => p.frame != frame);
            queue.RemoveAll(p => p.frame != frame);
            foreach (Pending p in due)
                p.call();
        }
    }
}
