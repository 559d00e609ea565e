/*
 * Runs the title screen as one coroutine. It plays a one-time logo intro, resets managers and
 * server links, optionally checks the server version, then downloads and loads asset bundles with
 * on-screen progress. Finally it loads atlases, tables, localization and sounds and waits for a
 * touch. The static mLoaded flag outlives the scene, so a return to the title releases the earlier
 * sound and resource loads before they are made again. A version mismatch stops the sequence at a
 * popup whose buttons either start an app update or quit.
 */
using System.Collections;
using DiceClient;
using System.Collections.Generic;

using UnityEngine;

namespace DiceClient
{
	public class TitleScene : MonoBehaviour
	{
		public AudioSource logoSound;
		/// <summary>
		/// Static, so it outlives this component. It is set after SoundManager.Oninit and checked
		/// on the next title visit.
		/// </summary>
		private static bool mLoaded = false;

		public GameObject goRoot;
		public GameObject goLogoWnd;
		public GameObject goAssetLoadingWnd;
		public GameObject titleParticle;
        

		public UITexture texLogoChina;
		public UITexture texLogoGlobal;

		public GameObject uiLoading;

		public UILabel lbABDownloaded;
		public UILabel lbABTotal;
		public UISlider sliderABProgress;
		public UILabel lbABProgress;

		public UILabel lbLoadMsg;
		public UILabel labelInit;

		public GameObject goTouchMsg;
		public UIButton touchButton;
		private bool isVersionCached = true;

		public GameObject goReEnterWaitPanel;

		private int downloadCount;
		private int downloadedCount;
		private int loadCount;
		private int loadedCount;

		IEnumerator Start()
		{
			goRoot.SetActive(true);

			// The intro runs once per app session, tracked by AppMgr.
			if(!MonoSingleton<AppMgr>.Instance.IsShowedAppIntro)
			{
				float inTime = 0.8f;
				float outTime = 1f;
				goLogoWnd.SetActive(true);
				goAssetLoadingWnd.SetActive(false);
				titleParticle.SetActive(false);

				// All three Chinese language values get the China logo; any other language gets
				// the global one.
				if(MonoSingleton<AppMgr>.Instance.language == SystemLanguage.ChineseSimplified 
				   || MonoSingleton<AppMgr>.Instance.language == SystemLanguage.Chinese
				   || MonoSingleton<AppMgr>.Instance.language == SystemLanguage.ChineseTraditional)
				{
					NGUITools.SetActive(texLogoChina.gameObject, true);
					NGUITools.SetActive(texLogoGlobal.gameObject, false);
				}
				else
				{
					NGUITools.SetActive(texLogoChina.gameObject, false);
					NGUITools.SetActive(texLogoGlobal.gameObject, true);
				}

				// Starts fully transparent and waits one frame before the 0.8 s fade-in.
				goLogoWnd.GetComponent<UIWidget>().alpha = 0f;
				yield return null;
				
				TweenAlpha.Begin(goLogoWnd, inTime, 1f);

                // The logo plays at the stored effect level, defaulting to 1 the same way
                // SoundManager does, because Oninit has not run yet in this sequence.
                if (!PlayerPrefs.HasKey("EffectVolume"))
                {
                    PlayerPrefs.SetFloat("EffectVolume", 1);
                }
                
                float effectMasterVolume = PlayerPrefs.GetFloat("EffectVolume");
                logoSound.volume = effectMasterVolume;
				logoSound.Play();
				// The fade-in runs inside a 2.5 s hold, then a 1 s fade-out follows, so the logo
				// takes about 3.5 s plus two frames.
				yield return new WaitForSeconds(2.5f);

				TweenAlpha.Begin(goLogoWnd, outTime, 0f);
				yield return new WaitForSeconds(outTime);
				goLogoWnd.SetActive(false);
				yield return null;

				MonoSingleton<AppMgr>.Instance.IsShowedAppIntro = true;
			}

			if(MonoSingleton<GameMgr>.Instance.ReEnterInGame)
			{
				goReEnterWaitPanel.SetActive(true);
			}
			else
			{
				goReEnterWaitPanel.SetActive(false);
			}

			MonoSingleton<GameMgr>.Instance.Init();
			MonoSingleton<SDKStableLogic>.Instance.Init();
			
			MonoSingleton<UIMgr>.Instance.ShowBGRoot(true);

            titleParticle.SetActive(true);
			goAssetLoadingWnd.SetActive(true);

			// Later visits release what the previous pass loaded. This lets SoundManager.Oninit
			// rebuild its sources and refill its clip table without duplicate names.
			if(mLoaded)
			{
				SoundManager.Instance.Release();
				ResourceMgr.Instance.Release();
				mLoaded = false;
			}

			MonoSingleton<UIMgr>.Instance.Release();

			// All three server links are dropped so the login flow starts with no connection.
			MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Login);
			MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Lobby);
			MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Game);

			touchButton.enabled = true;

			uiLoading.SetActive(true);
			labelInit.text = string.Empty;

			NGUITools.SetActive(sliderABProgress.gameObject, true);
			goTouchMsg.SetActive(false);

			int oldVersion = MonoSingleton<AppMgr>.Instance.ConfigData.GetVersion();
			// Only server-hosted bundles need the version check, and the coroutine waits for the
			// server version data first.
			if (MonoSingleton<AppMgr>.Instance.ConfigData.resLoadType == Config.eResLoadType.AssetBundle_Server)
				{
					yield return StartCoroutine(MonoSingleton<AppMgr>.Instance.GetServerVersionData());

					// When the comparison fails, the popup is shown and the whole Start sequence
					// ends here, with nothing loaded.
					if (!Helper.CompareVersion(MonoSingleton<AppMgr>.Instance.ConfigData.version, MonoSingleton<AppMgr>.Instance.serverVersionData.version))
					{
						MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.CancelOK, UIPopup.eMsgType.Notice, NJGLocalization.Get("title_download_new_version"), OnVersionFailedButtonOK, OnVersionFailedButtonCancel);
						yield break;
					}
				}

			Config.eResLoadType loadType = MonoSingleton<AppMgr>.Instance.GetResLoadType();
			
			// Folder loading skips bundles entirely, and bundles that are already loaded are not
			// synced twice.
			if (loadType != Config.eResLoadType.Folder && !MonoSingleton<AssetBundleMgr>.Instance.IsLoaded())
			{
				yield return StartCoroutine(AssetBundleSync());
			}

			labelInit.text = string.Empty;
            
            MonoSingleton<UIMgr>.Instance.LoadAtlas();
			MonoSingleton<GameMgr>.Instance.GameTableData.LoadDatas();
			NJGLocalization.language = MonoSingleton<AppMgr>.Instance.language.ToString();
			// Must come after the bundle sync, because Oninit fills its clip table from the
			// "sound" bundle.
			SoundManager.Instance.Oninit();

			mLoaded = true;

			NGUITools.SetActive(sliderABProgress.gameObject, false);

			goTouchMsg.SetActive(true);
            
            SoundManager.Instance.PlayLoop("BGM_lobby", 0.5f);

			// Re-entry skips the touch prompt and goes straight on to Login.
			if(MonoSingleton<GameMgr>.Instance.ReEnterInGame)
			{
				OnTouchAndStart();
			}
		}
		
		/// <summary>
		/// Works in two phases, download and then bundle loading, each ticked once per frame and
		/// driving the same slider and percentage label. A failed version status ends it before the
		/// load phase, and Start then continues with its next steps.
		/// </summary>
		IEnumerator AssetBundleSync()
		{
			lbLoadMsg.text = NJGLocalization.Get("title_check_res_version");
			MonoSingleton<AssetBundleMgr>.Instance.StartUp();

			yield return StartCoroutine(MonoSingleton<AssetBundleMgr>.Instance.StartupDownLoad());

			AssetBundleMgr.DownloadInfo downloads = MonoSingleton<AssetBundleMgr>.Instance.downloadInfo;

			if (MonoSingleton<AssetBundleMgr>.Instance.versionStatus != AssetBundleMgr.VersionStatus.Failed && downloads.mTotalSize > 0)
			{
				lbLoadMsg.text = NJGLocalization.Get("title_download_res");
				while (!downloads.mFinished)
				{
					bool keepGoing = MonoSingleton<AssetBundleMgr>.Instance.TickDownload();
					// Leaves the loop when TickDownload reports it cannot continue, even if
					// mFinished is still false.
					if (!keepGoing)
						break;

					if (lbABDownloaded != null)
						lbABDownloaded.text = Helper.Italic((downloads.mTotalDownloaded / 1024).ToString("N0") + "KB");

					if (lbABTotal != null)
						lbABTotal.text = Helper.Italic((downloads.mTotalSize / 1024).ToString("N0") + "KB");

					// Fraction done: 512 of 2048 gives 0.25, shown as 25.0%. mTotalSize is above
					// zero in this branch.
					float r = downloads.mTotalDownloaded / (float)downloads.mTotalSize;
					sliderABProgress.value = r;
					lbABProgress.text = Helper.Bold((100f * r).ToString("0.0") + "%");
					yield return null;
				}
			}

			if (MonoSingleton<AssetBundleMgr>.Instance.versionStatus == AssetBundleMgr.VersionStatus.Failed)
				yield break;

			MonoSingleton<AssetBundleMgr>.Instance.FinishDownload();

			// Reset for the load phase, which reuses the download slider.
			lbLoadMsg.text = NJGLocalization.GetBold("ui_title_loadres");
			sliderABProgress.value = 0;
			lbABProgress.text = Helper.Bold("0%");
			yield return null;

			while (!MonoSingleton<AssetBundleMgr>.Instance.IsLoadedAssetBundles())
			{
				MonoSingleton<AssetBundleMgr>.Instance.TickAssetLoad();

				float r = MonoSingleton<AssetBundleMgr>.Instance.GetPercentLoadedAssetBundles();
				sliderABProgress.value = r;
				lbABProgress.text = Helper.Bold((100f * r).ToString("0.0") + "%");

				yield return null;
			}

			sliderABProgress.value = 1f;
			lbABProgress.text = Helper.Bold("100%");

			lbLoadMsg.text = string.Empty;
			// Holds the full bar for a second before Start continues.
			yield return new WaitForSeconds(1f);
		}

		/// <summary>
		/// Calls Test1 on the current Android activity with the app path. If the path is a Google
		/// Play link it is opened as a URL; otherwise the activity's updateApplication receives it
		/// along with the server version, with dots and colons turned into underscores (1.2.3
		/// becomes 1_2_3).
		/// </summary>
		void OnVersionFailedButtonOK()
		{
            AndroidJavaClass testCls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject testActivity = testCls.GetStatic<AndroidJavaObject>("currentActivity");
            testActivity.Call("Test1", MonoSingleton<AppMgr>.Instance.serverVersionData.appPath);

            if (MonoSingleton<AppMgr>.Instance.serverVersionData.appPath.Contains("play.google.com"))
            {
                Application.OpenURL(MonoSingleton<AppMgr>.Instance.serverVersionData.appPath);
            }
            else
            {
                AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
                activity.Call("updateApplication", MonoSingleton<AppMgr>.Instance.serverVersionData.appPath, MonoSingleton<AppMgr>.Instance.serverVersionData.version.Replace('.', '_').Replace(':', '_'),
                    "update_text");
            }
		}
		
		/// <summary>
		/// Declining the update closes the app.
		/// </summary>
		void OnVersionFailedButtonCancel()
		{
			Application.Quit();
		}
		
		public void AssetDownloadProgress(float value)
		{
			// value is read as a 0–1 fraction; for example, 0.42 gives 42.
			int percent = (int)((value / 1.0f) * 100.0f);
			
			lbLoadMsg.text = NJGLocalization.Get("ui_title_downloading_data");
		}
		
		public void AssetLoadProgress(float value)
		{
			int percent = (int)((value / 1.0f) * 100.0f);
			
			lbLoadMsg.text = NJGLocalization.Get("ui_title_loading_data");
		}
		
		bool isAssetBundleLoadError = false;
		List<string> assetbundleLoadErrorMsg = new List<string>();

		/// <summary>
		/// Sets the error flag and keeps each message in arrival order.
		/// </summary>
		public void AssetLoadError(string value)
		{
			isAssetBundleLoadError = true;
			assetbundleLoadErrorMsg.Add(value);
		}

		public void OnTouchAndStart()
		{
            // Start enables the button again on the next title visit.
            touchButton.enabled = false;

            MonoSingleton<UIMgr>.Instance.ChangeScene("Login", "Login", "Prefab/UI/Scene/Login/UILogin.prefab");
        }

        public void OnLoginAuth()
        {
            // Unsubscribes itself so it handles only one auth event per subscription, then
            // connects to the lobby with acc as the callback.
            Events.Unsubscribe(EventEnum.OnLoginAuth, OnLoginAuth);
            MonoSingleton<ServerProxyMgr>.Instance.ConnectServer(ServerProxyMgr.eType.Lobby, acc, null);
        }

        public void AndroidMsg(string msg)
        {
            Debug.Log(msg);
        }

        /// <summary>
        /// Static callback that asks the lobby proxy for WS auth; OnLoginAuth passes it to
        /// ConnectServer.
        /// </summary>
        static CallBack acc = new CallBack(() =>
        {
            MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqWSAuth();
        });
    }
}
