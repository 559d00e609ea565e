/*
 * Turns account events from the Events hub into scene changes. Switching account replaces the
 * cached user info, logging out clears it, and in both cases, as with a failed login, the player
 * returns to the login scene. A successful exit quits the game through QuickSDK. Handlers are
 * subscribed in Awake and removed in OnDestroy with the same delegates, so the two lists must stay
 * matched.
 */
using System;
using UnityEngine;


namespace DiceClient
{
    public class QuickStableLogic : MonoBehaviour
    {
        private void Awake()
        {
            Events.Subscribe<quicksdk.UserInfo>(EventEnum.OnChangeAccountSuccess, OnChangeRole);
            Events.Subscribe(EventEnum.OnLogoutSuccess, OnLogout);
            Events.Subscribe(EventEnum.OnLoginFailed, OnLoginFailed);
            Events.Subscribe(EventEnum.OnExitSuccess, OnExitSuccess);
        }
        private void OnDestroy()
        {
            Events.Unsubscribe<quicksdk.UserInfo>(EventEnum.OnChangeAccountSuccess, OnChangeRole);
            Events.Unsubscribe(EventEnum.OnLogoutSuccess, OnLogout);
            Events.Unsubscribe(EventEnum.OnLoginFailed, OnLoginFailed);
            Events.Unsubscribe(EventEnum.OnExitSuccess, OnExitSuccess);
        }
        private void OnChangeRole(quicksdk.UserInfo uInfo)
        {
            // Clearing first ensures the new account's info replaces the old rather than mixing
            // with it.
            MonoSingleton<GameMgr>.Instance.ClearCacheUserInfo();
            MonoSingleton<GameMgr>.Instance.CacheUserInfo(uInfo);
            ReturnToLogin();
        }
        private void OnLogout()
        {
            MonoSingleton<GameMgr>.Instance.ClearCacheUserInfo();
            ReturnToLogin();
        }
        private void OnLoginFailed()
        {
            ReturnToLogin();
        }
        private void OnExitSuccess()
        {
            quicksdk.QuickSDK.getInstance().exitGame();
        }

        /// <summary>
        /// Disconnects the lobby and game servers only where a proxy exists, pops the current UI
        /// and disables the lobby UI if there is one. It then loads the Login scene with its
        /// UILogin prefab.
        /// </summary>
        private void ReturnToLogin()
        {
            if (MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy != null)
                MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Lobby);
            if (MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy != null)
                MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Game);

            MonoSingleton<UIMgr>.Instance.PopUI();
            if (null != MonoSingleton<LobbyScene>.Instance.UILobby)
                MonoSingleton<LobbyScene>.Instance.UILobby.OnDisableUI();
            MonoSingleton<UIMgr>.Instance.ChangeScene("Login", "Login", "Prefab/UI/Scene/Login/UILogin.prefab");
        }

    }
}
