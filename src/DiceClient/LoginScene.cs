using UnityEngine;

#if UNITY_IPHONE
#endif

namespace DiceClient
{
	public class LoginScene : MonoSingleton<LoginScene>
	{
        public UILogin uiLogin;
        protected string url = string.Empty;
        protected string version = string.Empty;

        void Awake()
        {            
            Events.Subscribe<sResLSVersionVerify>(EventEnum.OnVersionVerify, OnVersionVerify);
        }

		void Start ()
		{
            uiLogin = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILogin>();

            RequestVersionVerify();
        }

        void RequestVersionVerify()
        {           
            RuntimePlatform curPlatform = Application.platform;

            int channel = 0;
            if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QUICKSDK)
                channel = (int)quicksdk.QuickSDK.getInstance().channelType();
			else
				channel = 12000;

			MonoSingleton<ServerProxyMgr>.Instance.ConnectServer(
				ServerProxyMgr.eType.Login, 
				new CallBack(
					() =>
					{
                        MonoSingleton<ServerProxyMgr>.Instance.LoginServerProxy.ReqLSVersionVerify(Application.platform, channel, MonoSingleton<AppMgr>.Instance.ConfigData.version);
					}
				)
			);
        }

        void OnVersionVerify(sResLSVersionVerify resVerify)
        {
			if( resVerify.errorCode != 0)
			{
				url = resVerify.url;
				version = resVerify.version;
                MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.CancelOK, version, NJGLocalization.Get("update_msg"), OnVersionFailedOK, OnVersionFailedCancel);
			}
			else
			{
				uiLogin.DoLogin();
			}
        }

        void OnVersionFailedOK()
        {
            Debug.Log("OnVersionFailedOK");

			if (url.Contains("play.google.com"))
			{
				Application.OpenURL(url);
			}
			else
			{
				#if UNITY_ANDROID
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo =  (AndroidJavaObject)jc.GetStatic<AndroidJavaObject>("currentActivity");
				jo.Call("updateApplication", new object[]{url, version, NJGLocalization.Get("update_text")});
				#endif
			}
        }

        void OnVersionFailedCancel()
        {
            Debug.Log("OnVersionFailedCancel");
			if( MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QUICKSDK)
			{
				quicksdk.QuickSDK.getInstance().exitGame();
			}
			else
			{
				Application.Quit();
			}
        }
	}
}
