/*
 * Bridges QuickSDK callbacks into the game's Events hub. At Start it registers itself as the SDK
 * listener and initializes the SDK only if no earlier init succeeded. Login success, login
 * failure, account switch, logout and exit are re-raised as EventEnum events, with user info where
 * the SDK supplies it. Pay and share callbacks only log.
 */
using UnityEngine;

public class QuickEventHandle : quicksdk.QuickSDKListener
{
    /// <summary>
    /// Static, so it is shared by every instance and set only by onInitSuccess; after a failed
    /// init, a later Start tries init again.
    /// </summary>
    static bool mInited = false;
    public static bool Useable
    {
        get { return mInited; }
    }

    private void Start()
    {
        // Registration happens on every Start even when init is skipped, so the newest instance
        // becomes the listener.
        quicksdk.QuickSDK.getInstance().setListener(this);
        if (!mInited)
            quicksdk.QuickSDK.getInstance().init();
    }

    public override void onInitSuccess()
    {
        mInited = true;
        Debug.Log("onInitSuccess");
    }
    public override void onInitFailed(quicksdk.ErrorMsg errMsg)
    {
        Debug.Log("onInitFailed");
    }

    public override void onLoginSuccess(quicksdk.UserInfo userInfo)
    {
        Debug.Log("onLoginSuccess");
        Events.Invoke<quicksdk.UserInfo>(EventEnum.OnLoginSuccess, userInfo);
    }

    public override void onLoginFailed(quicksdk.ErrorMsg errMsg)
    {
        Debug.Log("onLoginFailed");
        Events.Invoke(EventEnum.OnLoginFailed);
    }

    public override void onSwitchAccountSuccess(quicksdk.UserInfo userInfo)
    {
        Debug.Log("onSwitchAccountSuccess");
        // Raised as OnChangeAccountSuccess, the event QuickStableLogic uses to re-cache user info
        // and return to login.
        Events.Invoke<quicksdk.UserInfo>(EventEnum.OnChangeAccountSuccess, userInfo);
    }

    public override void onLogoutSuccess()
    {
        Debug.Log("onLogoutSuccess");
        Events.Invoke(EventEnum.OnLogoutSuccess);
    }

    public override void onPaySuccess(quicksdk.PayResult payResult)
    {
        Debug.Log("onPaySuccess");
    }

    public override void onPayCancel(quicksdk.PayResult payResult)
    {
        Debug.Log("onPayCancel");
    }

    public override void onPayFailed(quicksdk.PayResult payResult)
    {
        Debug.Log("onPayFailed");
    }

    public override void onExitSuccess()
    {
        Debug.Log("onExitSuccess");
        Events.Invoke(EventEnum.OnExitSuccess);
    }

    public override void onShareSuccess()
    {
        Debug.Log("onShareSuccess");
    }

    public override void onShareCancel()
    {
        Debug.Log("onShareCancel");
    }

    public override void onShareFiled(quicksdk.ErrorMsg errMsg)
    {
        Debug.LogError("onShareFiled");
    }
}
