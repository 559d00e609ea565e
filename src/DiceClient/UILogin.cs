using System;
using System.Collections.Generic;
using UnityEngine;
using quicksdk;

namespace DiceClient
{
    public class UILogin : UIDialog
    {
        private string mChannelVersion = string.Empty;
        private string mChannelUID = string.Empty;
        private string mDownloadUrl = string.Empty;

        //保存登录相关信息
        private quicksdk.UserInfo mUserInfo;
        private int mChannelID;

        public GameObject window;
        public UIInput ipUserID;
        public GameObject goReEnterWaitPanel;
		int nReCheckLoginTimes;

        protected int mRetryTimes;

        //是否已经登录苹果的GameCenter
        private bool KTGameCenterLogged = false;

        public static int RetryTimes = 1;

        private void Awake()
        {
            Events.Subscribe(EventEnum.OnLoginAuth, OnLoginAuth);

            if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QUICKSDK)
            {
                Events.Subscribe<quicksdk.UserInfo>(EventEnum.OnLoginSuccess, OnQuickSdkLoginSuccess);
            }
            else if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.GooglePlayStore)
            {
                Events.Subscribe(EventEnum.OnLoginSuccess, GooglePlayLoginSuccess);
            }
            else if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.AppleGamecenter)
            {
                Events.Subscribe(EventEnum.OnLoginSuccess, AppleGamecenterLoginSuccess);
            }
        }

        private void OnDestroy()
        {
            Events.Unsubscribe(EventEnum.OnLoginAuth, OnLoginAuth);

            if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QUICKSDK)
            {
                Events.Unsubscribe<quicksdk.UserInfo>(EventEnum.OnLoginSuccess, OnQuickSdkLoginSuccess);
            }
            else if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.GooglePlayStore)
            {
                Events.Unsubscribe(EventEnum.OnLoginSuccess, GooglePlayLoginSuccess);
            }
            else if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.AppleGamecenter)
            {
                Events.Unsubscribe(EventEnum.OnLoginSuccess, AppleGamecenterLoginSuccess);
            }

        }

		public void DoLogin ()
		{
			Debug.Log("DoLogin");

			if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QQ_HALL) {
				if( false == Environment.Instance.bGetQQInfoSuccessed) {
					MonoSingleton<UIMgr>.Instance.ShowProgess(true);
					window.SetActive(false);
					RequestQQProfile();
				}
			}
			else if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.GooglePlayStore) {
				MonoSingleton<UIMgr>.Instance.ShowProgess(true);
				window.SetActive(false);
                if (false == Social.localUser.authenticated) {
					nReCheckLoginTimes = 0;
					RequestGooglePlayLogin();
				} else {
					Events.Invoke(EventEnum.OnLoginSuccess);
				}

			}
            else if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.AppleGamecenter)
            {
                MonoSingleton<UIMgr>.Instance.ShowProgess(true);
                window.SetActive(false);
				if (false == KTGameCenterLogged) {
					KTGameCenter.SharedCenter().Authenticate();
					KTGameCenterLogged = true;
					Events.Invoke(EventEnum.OnLoginSuccess);
				} else {
					Events.Invoke(EventEnum.OnLoginSuccess);
				}
            }
            else if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QUICKSDK)
			{
				window.SetActive(false);

				// Local Save 체크 후 이미 캐싱해둔 정보면, SDK 거치지 않고 바로 게임 입장.
				if ( !MonoSingleton<GameMgr>.Instance.ReadCacheUserInfo(ref mUserInfo, ref mChannelID, ref mChannelUID) )
				{
                    // log user in with quicksdk api
                    MonoSingleton<UIMgr>.Instance.ShowProgess(true);
					QuickSDK.getInstance().login();
				}
				else
				{
					OnQuickSdkLoginSuccess( mUserInfo );
				}

			}
			else
			{
				if (true == MonoSingleton<AppMgr>.Instance.ConfigData.standAlone)
				{
					ipUserID.value = "LocalVersionUser";
				}
				else
				{
					ipUserID.value = PlayerPrefs.GetString("PID", string.Empty);	
				}

				window.SetActive(true);
			}
		}

		public override void OnInit ()
		{
			base.OnInit ();

			if (MonoSingleton<GameMgr>.Instance.ReEnterInGame)
			{
				goReEnterWaitPanel.SetActive(true);
			}
			else
			{
				goReEnterWaitPanel.SetActive(false);
			}

			window.SetActive(true);
		}


        public void OnBtnNext()
        {
			if ( MonoSingleton<AppMgr>.Instance.ConfigData.standAlone )
			{
				UserInfo userInfo = new UserInfo();
				userInfo.SetLoginServerInfo( 123456789, "LocalVersionUser", Helper.GetSecondTime(DateTime.Now), -1 );
				MonoSingleton<GameMgr>.Instance.SetMyInfo( userInfo );
				OnLoginAuth();
			}
			else
			{
				if (ipUserID.value == string.Empty)
				{
					MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.OnlyOk, UIPopup.eMsgType.Notice, NJGLocalization.Get("ui_login_needid"));
					return;
				}

                ipUserID.value = ipUserID.value.Trim();
                PlayerPrefs.SetString("PID", ipUserID.value);
				PlayerPrefs.Save();

				Request_Login_Default( ipUserID.value );
			}
        }


        public void OnBtnPrev()
        {
        }

		protected void Request_Login_QuickSDK(string username, string token, EChannel ChannelID, string productCode)
		{
			MonoSingleton<ServerProxyMgr>.Instance.LoginServerProxy.ReqLSAuth( username, token, ChannelID, productCode );
		}

        protected void Request_Login_QQHall(string username, string qqPID, EChannel ChannelID, bool isBlueVip, bool isBlueSuperVip, bool isBlueExpandVip, bool isBlueYearVip, short blueVipLevel)
        {
            MonoSingleton<ServerProxyMgr>.Instance.LoginServerProxy.ReqLSAuth(username, qqPID, ChannelID, isBlueVip, isBlueSuperVip, isBlueExpandVip, isBlueYearVip, blueVipLevel);
        }

		protected void Request_Login_Default(string username)
		{
			MonoSingleton<ServerProxyMgr>.Instance.LoginServerProxy.ReqLSAuth( username, string.Empty, EChannel.Unknown, false, false, false, false, 0 );
		}

		protected void Request_Login_GooglePlay(string username)
		{
            MonoSingleton<ServerProxyMgr>.Instance.ConnectServer(ServerProxyMgr.eType.Login, () =>
            {
                MonoSingleton<ServerProxyMgr>.Instance.LoginServerProxy.ReqLSAuth(username, string.Empty, EChannel.Unknown, false, false, false, false, 0);
            });
        }

        protected void Request_Login_AppleGamecenter(string username)
        {
			MonoSingleton<ServerProxyMgr>.Instance.ConnectServer(ServerProxyMgr.eType.Login, () => 
			{
                MonoSingleton<ServerProxyMgr>.Instance.LoginServerProxy.ReqLSAuth(username, string.Empty, EChannel.Unknown, false, false, false, false, 0);
			}
			);
        }

		public void RequestQQProfile()
		{
			string openId = Environment.Instance.GetArgument("ID");
			if (string.IsNullOrEmpty (openId)) 
			{
				return;
			}

			string openKey = Environment.Instance.GetArgument("Key");
			if (string.IsNullOrEmpty(openKey)) 
			{
				return;
			}

			QQ.Instance.Login (openId, openKey);
			string pid = Environment.Instance.GetArgument("PID");
			if (!string.IsNullOrEmpty (pid)) 
			{
				QQ.Instance.GetAPI ().SetPID (pid);
			}

			QQ.Instance.GetAPI().RequestProfile();
		}

		public void RequestGooglePlayLogin()
		{
            Social.localUser.Authenticate((bool success) =>
			{
				if (success) 
				{
					Events.Invoke(EventEnum.OnLoginSuccess);
				}
				else 
				{
					if (3 > nReCheckLoginTimes) 
					{
						++nReCheckLoginTimes;
						RequestGooglePlayLogin();
						Debug.LogError("Authentication failed.");
					}
				}
			});
		}

		public void OnQuickSdkLoginSuccess(quicksdk.UserInfo userInfo)
        {
			mUserInfo = userInfo;
			mChannelID = QuickSDK.getInstance().channelType();
			mChannelVersion = QuickSDK.getInstance().channelVersion();
			mChannelUID = QuickSDK.getInstance().userId();

			string ProductCode = string.Empty;

			#if UNITY_ANDROID
			ProductCode = "YOUR_ANDROID_PRODUCT_CODE";
			#elif UNITY_IOS
			ProductCode = "YOUR_IOS_PRODUCT_CODE";
			#endif

			MonoSingleton<SDKStableLogic>.Instance.GetYouMengSDK().Init((EChannel)mChannelID);
			MonoSingleton<GameMgr>.Instance.CacheUserInfo( userInfo );
            Request_Login_QuickSDK(mChannelUID, mUserInfo.token, (EChannel)mChannelID, ProductCode);
			Debug.Log(string.Format("OnQuickSdkLoginSuccess, userInfo.uid: {0}\nuserInfo.userName: {1}\n", userInfo.uid, userInfo.userName));
        }

		public void HandleQQProfile(QQGameOpenAPI.Result result)
		{
			Environment.Instance.bGetQQInfoSuccessed = true;
			MonoSingleton<UIMgr>.Instance.ShowProgess(false);

			bool success = false;

			if (string.IsNullOrEmpty (result.Error)) 
			{
				var data = MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
				if (null != data && data.ContainsKey("ret"))
				{
					string ret = data["ret"].ToString();
					if (string.Compare(ret, "0", true) == 0)
					{
						string serverId = Environment.Instance.GetArgument("serverId");
						if (string.IsNullOrEmpty(serverId))
						{
							serverId = "1";
						}

						string username = Environment.Instance.GetArgument("ID");
						string userId = Environment.Instance.GetArgument("ID");
						string qqOpenId = "1";
						string token = Environment.Instance.GetArgument("Key");
						string qqPID = Environment.Instance.GetArgument("PID");
						// 是否是蓝钻
						bool isBlueVip = false;
						if (0 == string.Compare(data["is_blue_vip"].ToString(), "false", true))
						{
							isBlueVip = false;
						}
						else
						{
							isBlueVip = true;
						}
						// 是否是年费蓝钻
						bool isBlueYearVip = false;
						if (0 == string.Compare(data["is_blue_year_vip"].ToString(), "false", true))
						{
							isBlueYearVip = false;
						}
						else
						{
							isBlueYearVip = true;
						}
						// 蓝钻等级,(ps:0表示非年费用户或非蓝钻用户)
						short blueVipLevel = short.Parse(data["blue_vip_level"].ToString());
						// 是否超级蓝钻
						bool isBlueSuperVip = false;
						if (0 == string.Compare(data["is_super_blue_vip"].ToString(), "false", true))
						{
							isBlueSuperVip = false;
						}
						else
						{
							isBlueSuperVip = true;
						}
						bool isBlueExpandVip = false;

                        MonoSingleton<SDKStableLogic>.Instance.GetYouMengSDK().Init(EChannel.QQHALL);
                        Request_Login_QQHall(username, qqPID, EChannel.QQHALL,
                            isBlueVip, isBlueSuperVip, isBlueExpandVip, isBlueYearVip, blueVipLevel);
						success = true;

						if (QQ.Instance.IsLoggedIn())
						{
							QQ.Instance.GetAPI().RequestBlueVipInfo();
						}
					}
					else
					{
						string msg = string.Empty;
						if (data.ContainsKey("msg"))
						{
							msg = data["msg"].ToString();
						}

						Debug.Log(string.Format("Request QQ profile ret error({0} times), ret: {1}, msg: {2}.", mRetryTimes, ret, msg));
					}
				}
			}

			if (!success)
			{
				Debug.Log(string.Format("Request QQ profile failed({0} times).", mRetryTimes));
				if (!RetryRequestQQProfile())
				{
					MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.OnlyOk, UIPopup.eMsgType.Notice, NJGLocalization.Get("ui_login_qq_profile_request_failed"));
				}
			}
		}

		public void GooglePlayLoginSuccess()
		{
			Request_Login_GooglePlay(Social.localUser.id);
		}

		public void AppleGamecenterLoginSuccess()
		{
			Request_Login_AppleGamecenter(KTGameCenter.SharedCenter().PlayerId);
		}

        public void OnLoginAuth()
        {
            MonoSingleton<ServerProxyMgr>.Instance.ConnectServer(ServerProxyMgr.eType.Lobby, () => 
			{
				MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqWSAuth();
			}
			);
        }

		private void OnEnable()
		{
		}

		protected bool RetryRequestQQProfile()
		{
			mRetryTimes++;
			if (mRetryTimes < RetryTimes)
			{
				QQ.Instance.GetAPI().RequestProfile();
				return true;
			}
			return false;
		}
    }
}
