/*
 * Application-wide singleton that configures the player on startup and answers configuration
 * queries for the rest of the client. Awake sets screen and sleep behaviour, loads the Config
 * asset through GetConfig, initialises the game manager, then restores the saved language and
 * quality from PlayerPrefs. Most other methods read ConfigData, so they rely on that load having
 * happened. Update sends the Escape key to CheckEscapeKey, which closes the top UI or asks to
 * quit. On quit, tracked objects are released and the three server connections are closed.
 * Addresses, ports and bundle paths are derived from Config.serverType and Config.resLoadType.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Reflection;

namespace DiceClient
{
    public class AppMgr : MonoSingleton<AppMgr>
    {
        public Config ConfigData { get; private set; }

        /// <summary>
        /// Objects registered through AddObject. When this list is non-empty, it limits what
        /// Cleaning destroys; DestroySaveObjs then destroys and empties it.
        /// </summary>
        List<UnityEngine.Object> listObject = new List<UnityEngine.Object>();

        public class ServerVersionData
        {
            public string version;
            public string appPath;
            public List<AssetBundleData> bundles;

            public ServerVersionData()
            {
                bundles = new List<AssetBundleData>();
            }

            /// <summary>
            /// Adds up the size of every listed bundle. For example, bundles of 100 and 250 bytes
            /// give 350, and an empty list gives 0.
            /// </summary>
            public ulong GetAssetBundlesSize()
            {
                ulong sum = 0;
                for (int i = 0; i < bundles.Count; i++)
                {
                    sum += bundles[i].size;
                }
                return sum;
            }
        }
        public ServerVersionData serverVersionData = new ServerVersionData();

        /// <summary>
        /// Replaced in Awake by the saved or detected language.
        /// </summary>
        public SystemLanguage language = SystemLanguage.Chinese;
        private float debugModeCheckTime = 0.0f;

        /// <summary>
        /// loginAddr is filled by GetLoginServerAddr. worldAddr and battleAddr are returned
        /// unchanged by the lobby and play address getters.
        /// </summary>
        public string loginAddr = string.Empty;
        public string worldAddr = string.Empty;
        public string battleAddr = string.Empty;

        public int testChannelNumber = 1;

        public bool GuestMode { get; set; }

        public bool ReplayMode { get; set; }

        private bool mIsShowedAppIntro = false;

        public bool IsShowedAppIntro
        {
            get { return mIsShowedAppIntro; }
            set { mIsShowedAppIntro = value; }
        }

        public int loginPort;
        public int worldPort;
        public int battlePort;

        public int loginKey;
        public int worldKey;
        public int battleKey;

        public bool bIsCreateRole;

        private int mPauseCount;
        public int PauseCount
        {
            get { return mPauseCount; }
        }

        private int mCombackCount;
        public int CombackCount
        {
            get { return mCombackCount; }
        }

        private bool mPause;
        public bool Pause
        {
            get { return mPause; }
        }

        public DateTime pauseTime;
        public DateTime comebackTime;

        public enum eQualityLevel
        {
            Low,
            Middle,
            High,
        }
        /// <summary>
        /// Index 1 is Middle in eQualityLevel, used when no quality has been saved.
        /// </summary>
        private int defualtQualityLevel = 1;

        public eQualityLevel QualityLevel { get; set; }

        // Use this for initialization
        void Awake()
        {
            // Keeps the player running without focus and gives background asset loading high
            // thread priority.
            Application.runInBackground = true;
            Application.backgroundLoadingPriority = ThreadPriority.High;

            Environment.Instance.ReadArguments();

            if (Application.platform == RuntimePlatform.Android ||  Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Mobile players are forced to fullscreen 16:9 based on the device height. For
                // example, a height of 1080 gives a width of 1920.
                Screen.SetResolution((int)((float)Screen.height * 16.0f / 9.0f), Screen.height, true);
            }
            else if(Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // The Windows standalone player runs windowed at 1280x720. Other platforms keep
                // their current resolution.
                Screen.SetResolution(1280, 720, false);
            }

            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            listObject.Clear();

            // Keeps this manager alive across scene loads before the config and the game manager
            // are set up.
            DontDestroyOnLoad();

            // Loaded at this point because the game manager init and most getters read ConfigData.
            GetConfig();

            debugModeCheckTime = 0f;

            MonoSingleton<GameMgr>.Instance.Init();

            MonoSingleton<AppMgr>.Instance.ReplayMode = false;

            // "None" marks a first run with no saved language.
            string language = PlayerPrefs.GetString("Language", "None");
            if (language == "None")
            {
                // A supported device language is used directly, with both Chinese variants folded
                // into Chinese. Any other language falls back to English.
                if (IsSupportLanguage())
                {
                    MonoSingleton<AppMgr>.Instance.language = Application.systemLanguage;
                    if (MonoSingleton<AppMgr>.Instance.language == SystemLanguage.ChineseTraditional || MonoSingleton<AppMgr>.Instance.language == SystemLanguage.ChineseSimplified)
                    {
                        MonoSingleton<AppMgr>.Instance.language = SystemLanguage.Chinese;
                    }
                }
                else
                {
                    MonoSingleton<AppMgr>.Instance.language = SystemLanguage.English;
                }

                // The choice is saved so later launches take the else branch, and the UI font is
                // switched to match it.
                PlayerPrefs.SetString("Language", MonoSingleton<AppMgr>.Instance.language.ToString());
                MonoSingleton<UIMgr>.Instance.SetCurrentLanguageFont();
            }
            else
            {
                // Enum.Parse throws if the saved string is not a SystemLanguage name. Re-saving
                // writes the same value back.
                MonoSingleton<AppMgr>.Instance.language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), language);
                PlayerPrefs.SetString("Language", MonoSingleton<AppMgr>.Instance.language.ToString());
                MonoSingleton<UIMgr>.Instance.SetCurrentLanguageFont();
            }

            // The quality chosen in the options (UIOptionMgr saves "Quality") comes back.
            QualityLevel = (eQualityLevel)PlayerPrefs.GetInt("Quality", defualtQualityLevel);
            // Both branches apply the saved level with expensive changes allowed. The enum value
            // is used directly as the quality index, so Low, Middle and High become indices 0, 1
            // and 2.
            if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                QualitySettings.SetQualityLevel((int)QualityLevel, true);
            }
            else
            {
                QualitySettings.SetQualityLevel((int)QualityLevel, true);
            }
        }

        public bool IsCurrentScene(string sceneName)
        {
            // Compares only the name of the active scene.
            if(SceneManager.GetActiveScene().name == sceneName)
            {
                return true;
            }
            return false;
        }

        void CheckEscapeKey()
        {
            // Escape is ignored while a progress display is shown, and during any tutorial step
            // other than NotLoadUserInfo.
            if (true == MonoSingleton<UIMgr>.Instance.IsProgress)
                return;

            if (true == MonoSingleton<GameMgr>.Instance.IsTutorial() && MonoSingleton<GameMgr>.Instance.MainTutorial != GameMgr.eMainTutorial.NotLoadUserInfo)
                return;

            // In the lobby, Escape acts in this order: an open popup is closed first; on the main
            // lobby screen it asks to quit; while a box or reward opening is showing, nothing
            // happens; otherwise it closes the shop's card-buy window or the current dialog.
            if (IsCurrentScene("Lobby"))
            {
                if (MonoSingleton<UIMgr>.Instance.IsShowPopup == true)
                {
                    MonoSingleton<UIMgr>.Instance.ClosePopup();
                }
                else
                {
                    UILobby ui_lobby = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>();

                    if (null != ui_lobby)
                    {
                        TryExit();
                    }
                    else
                    {
                        UIBoxOpen uiBoxOpen = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIBoxOpen>();
                        UIRewardOpen uiRewardOpen = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIRewardOpen>();

                        if (uiBoxOpen != null || uiRewardOpen != null)
                            return;

                        UIShopMgr ui_shop = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIShopMgr>();
                        if (null != ui_shop && ui_shop.uiShopCardBuyWindow.IsShow)
                        {
                            ui_shop.uiShopCardBuyWindow.OnBtnClose();
                        }
                        else
                        {
                            UIDialog ui_dialog = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIDialog>();
                            if (null != ui_dialog)
                            {
                                ui_dialog.OnBtnClose();
                            }
                        }
                    }
                }
            }
            else if (IsCurrentScene("Play"))
            {
                TryExit();
            }
            else
            {
                // In any other scene Escape asks to quit, except during Loading, where it is
                // ignored.
                if(!IsCurrentScene("Loading"))
                {
                    TryExit();
                }
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CheckEscapeKey();
            }
        }

        void TryExit()
        {
            // When the publisher is QUICKSDK and the channel provides its own exit dialog, that
            // dialog is used. Otherwise a Cancel/OK popup is shown with Escape as its confirm
            // callback.
            if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QUICKSDK &&
                quicksdk.QuickSDK.getInstance().isChannelHasExitDialog() == true)
            {
                quicksdk.QuickSDK.getInstance().exit();
            }
            else
            {
                MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.CancelOK, UIPopup.eMsgType.Notice, NJGLocalization.Get("ui_quitgame"), Escape);
            }
        }

        void Escape()
        {
            // A confirmed quit goes through the publisher SDK for QUICKSDK, and through
            // Application.Quit otherwise.
            if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QUICKSDK)
            {
                quicksdk.QuickSDK.getInstance().exitGame();
            }
            else
            {
                Application.Quit();
            }
        }

        protected override void OnApplicationQuit()
        {
            // Objects are released first, then the login, lobby and game connections are closed,
            // and the base handler runs last.
            Release();
            MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Login);
            MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Lobby);
            MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Game);
            base.OnApplicationQuit();
        }

        public void Release()
        {
            // Cleaning must run first because DestroyObjs uses listObject as its filter.
            // DestroySaveObjs then destroys whatever is still listed and clears the list.
            Cleaning();
            DestroySaveObjs();
        }

        /// <summary>
        /// 설정 파일 불러오기
        /// </summary>
        public void GetConfig()
        {
            // Loads only once; later calls keep the cached asset. The as cast yields null if the
            // loaded resource is not a Config.
            if (null != ConfigData)
                return;

            ConfigData = MonoSingleton<ResourceMgr>.Instance.LoadResourceFromCache("System/Config", typeof(Config)) as Config;
        }

        void DestroyObjs(Type type)
        {
            // With an empty listObject, every found object of the type is destroyed. Otherwise
            // only objects also present in listObject are destroyed, and the rest are skipped.
            UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(type);
            for (int i = 0; i < objs.Length; i++)
            {
                if (objs[i] == null)
                    continue;

                if (listObject.Count > 0)
                {
                    UnityEngine.Object obj2 = listObject.Find(x =>
                    {
                        // The bool test skips null or already destroyed Unity objects before
                        // comparing.
                        if (x && x == objs[i])
                            return true;

                        return false;
                    });

                    if (obj2 == null)
                        continue;
                }

                UnityEngine.Object.Destroy(objs[i]);
                objs[i] = null;
            }
        }

        void DestroySaveObjs()
        {
            for (int i = 0; i < listObject.Count; i++)
            {
                if (listObject[i] == null)
                    continue;

                UnityEngine.Object.Destroy(listObject[i]);
                listObject[i] = null;
            }
            listObject.Clear();
        }

        public void Cleaning()
        {
            DestroyObjs(typeof(GameObject));
            DestroyObjs(typeof(Texture2D));
            DestroyObjs(typeof(Texture));
            DestroyObjs(typeof(AudioClip));
            DestroyObjs(typeof(Mesh));
            DestroyObjs(typeof(Material));
        }

        public void AddObject(UnityEngine.Object obj)
        {
            // There is no duplicate check, so the same object can be listed more than once.
            listObject.Add(obj);
        }

        /// <summary>
        /// 리소스 로딩 타입 얻어오기
        /// </summary>
        /// <returns></returns>
        public Config.eResLoadType GetResLoadType()
        {
            // Reads ConfigData directly, so this and the other Config getters need GetConfig to
            // have loaded it.
            return ConfigData.resLoadType;
        }

        /// <summary>
        /// assetbundle 위치 얻어오기
        /// </summary>
        /// <returns></returns>
        public string GetDataPath(string name)
        {
            // Folder loading needs no bundle path, so an empty string is returned.
            if (ConfigData.resLoadType == Config.eResLoadType.Folder)
            {
                return string.Empty;
            }
            else if (ConfigData.resLoadType == Config.eResLoadType.AssetBundle_Local)
            {
                // Builds a jar:file URL into the assets/AssetBundles folder inside the application
                // package.
                return "jar:file://" + Application.dataPath + "!/assets/AssetBundles/" + name;
            }
            else if (ConfigData.resLoadType == Config.eResLoadType.AssetBundle_Server)
            {
                // For server loading, a fixed set of known bundle names is swapped for fixed
                // remote names. Any other name is kept as given, and the result is appended to the
                // server base path.
                if (name == "AssetBundles")
                {
                    name = "kaE6XCUl";
                }
                else if (name == "effect")
                {
                    name = "W1QcM2Q5";
                }
                else if (name == "font")
                {
                    name = "E8owNB4X";
                }
                else if (name == "material")
                {
                    name = "HHPCbV28";
                }
                else if (name == "model")
                {
                    name = "0DCKxtgJ";
                }
                else if (name == "prefab")
                {
                    name = "e3jBU7OY";
                }
                else if (name == "scene")
                {
                    name = "9MFJKQSB";
                }
                else if (name == "shader")
                {
                    name = "aMyxy69X";
                }
                else if (name == "sound")
                {
                    name = "dpPN3d7N";
                }
                else if (name == "sprite")
                {
                    name = "2f4ZTl14";
                }
                else if (name == "table")
                {
                    name = "N64SoVqn";
                }
                else if (name == "ui")
                {
                    name = "N4pOFwjs";
                }
                else if (name == "animation")
                {
                    name = "Z9YBu5tC";
                }
                
                return "http://cdn.example:5000/fbsharing/" + name;
            }
            // Reached only for a resLoadType outside the three handled values; returns name as
            // given.
            return name;
        }

        /// <summary>
        /// 버전파일 불러오기
        /// </summary>
        public IEnumerator GetServerVersionData()
        {
            // Clears bundles before fetching. This method does not refill them, so
            // GetAssetBundlesSize returns 0 afterwards.
            MonoSingleton<AppMgr>.Instance.serverVersionData.bundles.Clear();
            string mServer = "http://cdn.example/AssetBundles/";

            string mHost = string.Empty;
            mHost = mServer;

            // The version file is always read from the Android folder, whatever the current
            // platform.
            mHost += "Android/";
            using (WWW www = new WWW(mHost + "appversion.json"))
            {
                // Must be run as a coroutine; this yield waits for the download to finish.
                yield return www;

                // Stops without changing version or appPath when there is no text or it does not
                // parse to a non-null JSON value.
                if (www.text == null)
                    yield break;

                JSONObject json = new JSONObject(www.text);
                if (json == null || json.IsNull)
                    yield break;

                JSONObject jsonAppData = json["appdata"];
                JSONObject jsonAppPath = json["apppath"];
                JSONObject jsonAssetBundles = json["assetbundles"];
                // Copies appdata.version and apppath.path as strings into the shared
                // serverVersionData.
                MonoSingleton<AppMgr>.Instance.serverVersionData.version = jsonAppData.GetField("version").str;
                MonoSingleton<AppMgr>.Instance.serverVersionData.appPath = jsonAppPath.GetField("path").str;
            }
        }

        public int GetAssetBundleCount()
        {
            return ConfigData.listAssetBundleName.Count;
        }

        public string GetAssetBundleName(int index)
        {
            // An index out of range returns an empty string instead of throwing.
            if (index < 0 || index >= ConfigData.listAssetBundleName.Count)
                return string.Empty;

            return ConfigData.listAssetBundleName[index];
        }

        public string GetLoginServerAddr()
        {
            // Picks the login address for the configured server type and also stores it in
            // loginAddr. If the type matches no branch, the previous loginAddr is returned.
            if (ConfigData.serverType == Config.eServerType.Dev)
            {
                loginAddr = ConfigData.loginDevServerAddr;
            }
            else if (ConfigData.serverType == Config.eServerType.Test)
            {
                loginAddr = ConfigData.loginTestServerAddr;
            }
            else if (ConfigData.serverType == Config.eServerType.Test_Phone)
            {
                loginAddr = ConfigData.loginTestPhoneServerAddr;
            }
            else if (ConfigData.serverType == Config.eServerType.Chaina_Phone)
            {
                loginAddr = ConfigData.loginChainaServerPhoneAddr;
            }
            else if (ConfigData.serverType == Config.eServerType.China_Test_Phone)
            {
                loginAddr = ConfigData.loginChinaTestServerPhoneAddr;
            }
            else if (ConfigData.serverType == Config.eServerType.Tencent)
            {
                loginAddr = ConfigData.loginTencentServerAddr;
            }
            else if (ConfigData.serverType == Config.eServerType.Singapore)
            {
                loginAddr = ConfigData.loginSingaporeServerAddr;
            }

            return loginAddr;
        }

        public string GetLobbyServerAddr()
        {
            return worldAddr;
        }

        public string GetPlayServerAddr()
        {
            return battleAddr;
        }

        public int GetPort(ServerProxyMgr.eType type)
        {
            // Stays 0 for any eType or server type not handled below.
            int port = 0;

            switch (type)
            {
                case ServerProxyMgr.eType.Login:
                    {
                        // Login ports come from Config by server type, following the same branches
                        // as GetLoginServerAddr.
                        if (ConfigData.serverType == Config.eServerType.Dev)
                        {
                            port = ConfigData.loginDevServerPort;
                        }
                        else if (ConfigData.serverType == Config.eServerType.Test)
                        {
                            port = ConfigData.loginTestServerPort;
                        }
                        else if (ConfigData.serverType == Config.eServerType.Test_Phone)
                        {
                            port = ConfigData.loginTestPhoneServerPort;
                        }
                        else if (ConfigData.serverType == Config.eServerType.Chaina_Phone)
                        {
                            port = ConfigData.loginChainaServerPort;
                        }
                        else if (ConfigData.serverType == Config.eServerType.China_Test_Phone)
                        {
                            port = ConfigData.loginChinaTestServerPort;
                        }
                        else if (ConfigData.serverType == Config.eServerType.Tencent)
                        {
                            port = ConfigData.loginTencentServerPort;
                        }
                        else if (ConfigData.serverType == Config.eServerType.Singapore)
                        {
                            port = ConfigData.loginSingaporeServerPort;
                        }
                    }
                    break;
                // Lobby and game ports come from fields on this manager, not from Config.
                case ServerProxyMgr.eType.Lobby:
                    port = worldPort;
                    break;
                case ServerProxyMgr.eType.Game:
                    port = battlePort;
                    break;
            }
            return port;
        }

        public static bool IsSupportLanguage()
        {
            // Korean, English and all Chinese variants count as supported. Awake relies on this
            // only when no language has been saved.
            if (Application.systemLanguage == SystemLanguage.Korean ||
                Application.systemLanguage == SystemLanguage.Chinese ||
                Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                Application.systemLanguage == SystemLanguage.ChineseTraditional ||
                Application.systemLanguage == SystemLanguage.English)
                return true;
            return false;
        }

        void OnApplicationFocus(bool focus)
        {
            // Focus and pause events are only logged; the pause fields above are not changed here.
            Debug.Log("OnApplicationFocus");
        }

        void OnApplicationPause(bool pause)
        {
            Debug.Log("OnApplicationPause");
        }

        public ePublisher GetPublisherType()
        {
            return ConfigData.publisherType;
        }
    }
}
