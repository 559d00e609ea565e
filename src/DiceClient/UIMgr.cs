/*
 * Keeps one UI layer alive across scene loads and manages a stack of screens on top of it. Awake
 * builds three roots in a fixed order: the main root, then the background and front roots, then
 * the modal popup. The front and popup steps read objects created by the earlier steps.
 * ChangeScene stores the target scene and starts an AsyncOperation, which Update polls every frame
 * to hold back activation, swap the background and push the scene's first screen. Screens come
 * from an ObjectPool, are parented under uiRoot, and are tracked in stackUIObj, whose top is the
 * current screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;

namespace DiceClient
{
	public class UIMgr : MonoSingleton<UIMgr>
	{
		public delegate void CallBackOnUserInfoUpdate();
		/// <summary>
		/// Subscribers are invoked together by ModifyUserInfo; a null delegate means nobody is
		/// listening.
		/// </summary>
		public CallBackOnUserInfoUpdate callBackUserInfoUpdate;
		public enum eLoadingState { None, Start, SceneLoading, };
		public enum eBGType { Flat = 1, Ground, };

		/// <summary>
		/// Written by ChangeScene and read by Update and ChangeBG while a load is in flight.
		/// sceneUIPath is emptied once its screen is pushed, so each ChangeScene pushes at most one
		/// scene screen.
		/// </summary>
		private string sceneName = string.Empty;
		private string sceneUIName = string.Empty;
		private string sceneUIPath = string.Empty;

		private GameObject uiRoot;
        private GameObject uiBGRoot;
        private GameObject uiFrontRoot;
		private UIPanel frontPanel;
		private UITextList		uiDebugTextList;

        private GameObject uiProgressPanel;
        private GameObject uiFrontProgressPanel;

        private UIPopupMessage uiPopupMessage;
		private GameObject goDebugWindow;
		private AppInfoDisplay	appInfoDisplay;

		private UIFont gameFont;
		private UIFont Arial;

		private Camera currentCamera;

		/// <summary>
		/// Top of the stack is the screen shown now. Entries are pooled objects that are
		/// deactivated, not destroyed, when popped.
		/// </summary>
		private Stack<GameObject>	stackUIObj = new Stack<GameObject>();

		private ObjectPool	pool = new ObjectPool();

		public UIAtlas Lobby_New;
		public UIAtlas BoxIcon;
		public UIAtlas CharacterPortrait;
		public UIAtlas DiceIcon;
		public UIAtlas DiceIcon_New;
		public UIAtlas SkillIcon;
		public UIAtlas ShopIcon;

		public GameObject UIRoot { get { return uiRoot; } }
        public GameObject UIFrontRoot { get { return uiFrontRoot; } }
        /// <summary>
        /// Looked up on first access and cached, so uiFrontRoot must already exist by then.
        /// </summary>
        public UIPanel UIFrontPanel { get { if(  frontPanel == null )  frontPanel = uiFrontRoot.GetComponent< UIPanel >(); return frontPanel; } }
		public UITextList DebugTextList { get { return uiDebugTextList; } }
        public AppInfoDisplay AppInfoDisplay { get { return appInfoDisplay; } }
        public Camera UICamera { get; private set; }
        private AsyncOperation asyncOperation = null;
        private eLoadingState loadingState = eLoadingState.None;

        public bool IsActive { get; private set; }

        public eLoadingState LoadingState {  get { return this.loadingState; } }

		/// <summary>
		/// In-use guide dots. ClearGuideDot moves them all to mUnusedGuideDot, which CreateGuideDot
		/// reuses from its end before instantiating new ones.
		/// </summary>
		List<UISprite>	mGuideDot = new List<UISprite>();
		List<UISprite>	mUnusedGuideDot = new List<UISprite>();

		public void			ModifyUserInfo()
		{
			if(callBackUserInfoUpdate != null) callBackUserInfoUpdate();
		}

        public void Awake()
		{
            // The order matters: CreateSubUIRoot reads ProgressPanel under uiRoot, and CreatePopup
            // takes uiFrontRoot's layer, so each step needs the ones before it.
            DontDestroyOnLoad();

            CreateUIRoot();

            CreateSubUIRoot();

            CreatePopup();

            IsActive = true;
        }

        /// <summary>
        /// Second stage of a two-step load. Once the "Loading" scene is up, the real scene is
        /// loaded additively with activation held back, and Update releases it later. Setting
        /// SceneLoading here is what sends Update down its SetActiveScene branch when this load
        /// completes.
        /// </summary>
        private IEnumerator LoadSceneAsync()
        {
            loadingState = eLoadingState.SceneLoading;

            this.asyncOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            this.asyncOperation.allowSceneActivation = false;

            MonoSingleton<LoadingScene>.Instance.SetDebugText("LoadSceneAsync Additive");
            yield return this.asyncOperation;
            MonoSingleton<LoadingScene>.Instance.SetDebugText("LoadSceneAsync Additive yield return");
        }

        /// <summary>
        /// Only the background and front roots are toggled; uiRoot and the pushed screens stay as
        /// they are.
        /// </summary>
        public void ToggleActive()
        {
            IsActive = !IsActive;
            uiBGRoot.SetActive(IsActive);
            uiFrontRoot.SetActive(IsActive);
        }

        /// <summary>
        /// Drives scene transitions from the state ChangeScene leaves. Trace for "Lobby": the
        /// Loading scene finishes while in Start, so the background is swapped, the event fires and
        /// the additive load begins. That load reaches 0.9 and is released, the stack is cleared
        /// and the scene screen is pushed. It then finishes in SceneLoading, so it becomes the
        /// active scene and the state is None. On the next frame the last branch swaps the
        /// background, fires the event again and drops the operation. A plain scene skips straight
        /// to the release and that last branch.
        /// </summary>
        private void Update()
		{
            if (this.asyncOperation == null)
            {
                return;
            }

            if (this.asyncOperation.isDone)
            {
                if (loadingState == eLoadingState.Start)
                {
                    ChangeBG();
                    Events.Invoke(EventEnum.OnChangeSceneLoadingStart);

                    StartCoroutine(LoadSceneAsync());
                }
                else if (loadingState == eLoadingState.SceneLoading)
                {
                    SceneManager.SetActiveScene(SceneManager.GetSceneByName(this.sceneName));
                    loadingState = eLoadingState.None;
                }
                else
                {
                    ChangeBG();
                    Events.Invoke(EventEnum.OnChangeSceneLoadingStart);

                    asyncOperation = null;
                }
            }
            else
            {
                if(asyncOperation.allowSceneActivation == false)
                {                    
                    // With allowSceneActivation false, Unity stops progress at 0.9 until
                    // activation is allowed, so this is the point where the scene is fully loaded
                    // but not yet activated.
                    if (asyncOperation.progress >= 0.9f)
                    {
                        System.GC.Collect();
                        this.asyncOperation.allowSceneActivation = true;
                        // Old screens are deactivated before the new scene's screen is pushed, so
                        // the stack holds only the new scene's UI.
                        ClearStack();

                        if (!string.IsNullOrEmpty(sceneUIPath))
                        {
                            // Pushed with OnInit skipped, through the overload that does not hide
                            // the previous top.
                            PushUI(sceneUIName, sceneUIPath, false);
                            sceneUIPath = string.Empty;
                        }
                    }
                }
            }
		}

        /// <summary>
        /// If the prefab or its instance is missing, this returns with uiRoot left null and every
        /// later field unset.
        /// </summary>
        private void CreateUIRoot()
		{

			uiRoot = null;
			UnityEngine.Object res = ResourceMgr.Instance.LoadResourceFromCache("Prefab/UIMgr");
			if( res == null )
				return;

			uiRoot = ResourceMgr.Instance.Instantiate( ref res ) as GameObject;
			if( uiRoot == null )
				return;

			goDebugWindow = uiRoot.transform.FindChild("DebugWindow").gameObject;
			// Activated before the search because GetComponentInChildren without includeInactive
			// skips inactive children. The window is hidden again right after.
			goDebugWindow.gameObject.SetActive(true);

			uiDebugTextList = uiRoot.GetComponentInChildren<UITextList>();

			if(goDebugWindow != null)
				goDebugWindow.gameObject.SetActive(false);

			GameObject goInfo = uiRoot.transform.FindChild("AppInfomation").gameObject;
			goInfo.gameObject.SetActive(true);

			appInfoDisplay = goInfo.GetComponent<AppInfoDisplay>();

			ResourceMgr.Instance.DontDestroyGameObjectOnLoad(uiRoot);
            stackUIObj.Clear();

            // font
            gameFont = Resources.Load< UIFont >("Prefab/GameFont");
            Arial = Resources.Load<UIFont>("Prefab/Arial");

            // Text drawn with the GameFont reference font is redirected to Arial.
            this.gameFont.replacement = Arial;

			UICamera = uiRoot.GetComponentInChildren<Camera>();
			// Fetched once here; EnableRootDisable assumes it was found.
			mRootDisable = uiRoot.GetComponentInChildren<UIRootDisable>();
		}

		UIRootDisable mRootDisable;

		public void EnableRootDisable(bool enable)
		{
			mRootDisable.Enable(enable);
		}


		/// <summary>
		/// The language is read, but Arial is set as the replacement whatever its value.
		/// </summary>
		public void SetCurrentLanguageFont()
		{
			SystemLanguage		lang = MonoSingleton<AppMgr>.Instance.language;

			{
				this.gameFont.replacement = Arial;
			}
		}

		/// <summary>
		/// The background root is created hidden and only shown by ChangeBG or ShowBGRoot. A
		/// missing prefab stops the method early, leaving the later objects unset.
		/// </summary>
		public void CreateSubUIRoot()
		{

			UnityEngine.Object res = null;

			res = ResourceMgr.Instance.LoadResourceFromCache("Prefab/UIBG");
			if( res == null )
				return;
			uiBGRoot = ResourceMgr.Instance.Instantiate( ref res ) as GameObject;
			if( uiBGRoot == null )
				return;
			ResourceMgr.Instance.DontDestroyGameObjectOnLoad( uiBGRoot );
            ShowBGRoot( false );

            res = ResourceMgr.Instance.LoadResourceFromCache("Prefab/UIFront");
			if(res == null)
				return;
			uiFrontRoot = ResourceMgr.Instance.Instantiate(ref res) as GameObject;
			if(uiFrontRoot == null)
				return;
			ResourceMgr.Instance.DontDestroyGameObjectOnLoad(uiFrontRoot);

            // Load popupMessage prefab
            res = ResourceMgr.Instance.LoadResourceFromCache("Prefab/UIPopupMessage");
            GameObject popupMessage = ResourceMgr.Instance.Instantiate(ref res) as GameObject;
            uiPopupMessage = popupMessage.GetComponent<UIPopupMessage>();
            if(uiPopupMessage == null)
				return;
            Helper.ChangeLayers( uiPopupMessage.gameObject, uiFrontRoot.layer );
            // Moved under the front root with that root's layer, so it is drawn by the same camera
            // as the rest of the front UI.
            uiPopupMessage.transform.parent = uiFrontRoot.transform;
			uiPopupMessage.transform.position = Vector3.zero;
			uiPopupMessage.transform.localScale = Vector3.one;
            uiPopupMessage.gameObject.SetActive( true );

            // load progress
            uiProgressPanel = uiRoot.transform.FindChild("ProgressPanel").gameObject;
            // Both progress panels are switched on and then handed to ShowProgess(false), which
            // sets their layers and hides them.
            uiProgressPanel.SetActive(true);

            uiFrontProgressPanel = uiFrontRoot.transform.FindChild("ProgressPanel").gameObject;
            uiFrontProgressPanel.SetActive(true);

            ShowProgess(false);
        }

        /// <summary>
        /// With the Conditional attribute, calls to this method are removed from builds where
        /// TRACE_ON is not defined.
        /// </summary>
        [System.Diagnostics.Conditional("TRACE_ON")]
        public void ToggleDebugModeWindow()
		{
			if(goDebugWindow != null)
			{
				goDebugWindow.gameObject.SetActive( !goDebugWindow.gameObject.activeSelf );
				if(goDebugWindow.gameObject.activeSelf)
				{
					// The text list is rebuilt only when the window becomes visible.
					DebugTextList.Rebuild();
				}
			}
		}

		private UIPopup popup;

		/// <summary>
		/// Depends on uiFrontRoot from CreateSubUIRoot for both its layer and its parent. The popup
		/// starts inactive until a ShowPopup call.
		/// </summary>
		private void CreatePopup()
		{
			UnityEngine.Object res = ResourceMgr.Instance.LoadResourceFromCache("Prefab/UIPopup");
			GameObject goPopup = ResourceMgr.Instance.Instantiate( ref res ) as GameObject;
			popup = goPopup.GetComponent<UIPopup>();
			if( popup == null )
				return;
			Helper.ChangeLayers( popup.gameObject, uiFrontRoot.layer );
			popup.transform.parent = uiFrontRoot.transform;
			popup.transform.position = Vector3.zero;
			popup.transform.localScale = Vector3.one;

			goPopup.SetActive( false );
		}

		/// <summary>
		/// Takes one instance from the pool (count 1) and places it under uiRoot with a reset
		/// transform. OnInit runs only when bCallOinit is true. Unlike PushUI&lt;T&gt;, the
		/// previous top is left active.
		/// </summary>
		public GameObject PushUI(string name, string path, bool bCallOinit = true)
		{
			ClearGuideDot();

			GameObject res = pool.Create( name, path, 1 );
			
			// uiRoot 더미 오브젝트를 parent로 삼겠습니다.
			
			res.transform.SetParent( uiRoot.transform );
			
			Helper.InitialTransform( res );
			
			if( bCallOinit == true )
			{
				if( res.GetComponent<UIDialog> () != null )
				{
					res.GetComponent<UIDialog>().OnInit();
				}

				return PushUI( res );
			}
			else
			{
				return PushUI( res );
			}
		}

        /// <summary>
        /// Only records the object as the new top; it changes no visibility.
        /// </summary>
        private GameObject PushUI(GameObject uiObj)
		{
			stackUIObj.Push( uiObj );

			return uiObj;
		}

		/// <summary>
		/// Same pooled creation as the string overload, but OnInit is never called here. Hiding of
		/// the screen below is left to the private PushUI&lt;T&gt;.
		/// </summary>
		public T PushUI<T>(string name, string path) where T: UnityEngine.Component
		{
			ClearGuideDot();

			GameObject res = pool.Create( name, path, 1 );

			// uiRoot 더미 오브젝트를 parent로 삼겠습니다.

			res.transform.SetParent( uiRoot.transform );

			Helper.InitialTransform( res );

			return PushUI<T>( res );
        }

        /// <summary>
        /// The stack must be non-empty here, since Stack.Peek throws on an empty stack. When not
        /// preloading and the new dialog has IsShowBackground false, the old top is hidden and told
        /// OnDisableUI. A dialog that shows its background leaves the screen below visible. Returns
        /// null when the object has no T component.
        /// </summary>
        private T PushUI<T>(GameObject uiObj) where T: UnityEngine.Component
        {
            var currentUI = stackUIObj.Peek();

            if(MonoSingleton<UIMgr>.Instance.IsUIPreLoading == false)
            {
                if (uiObj != null)
                {
                    UIDialog dlg = uiObj.GetComponent<UIDialog>();
                    if (dlg != null)
                    {
                        if(dlg.IsShowBackground == false)
                        {
                            currentUI.SetActive(false);

                            UIDialog currentUIDlg = currentUI.GetComponent<UIDialog>();
                            if(currentUIDlg != null)
                            {
                                currentUIDlg.OnDisableUI();
                            }
                        }

                    }
                }
            }
			
			stackUIObj.Push( uiObj );

            return uiObj.GetComponent<T>();
        }

		/// <summary>
		/// The stack must be non-empty, since Stack.Pop throws otherwise. When not preloading, the
		/// newly exposed top is reactivated and re-initialized only if it carries a UIDialog. A top
		/// without one stays in whatever active state it had.
		/// </summary>
		public void PopUI()
		{
			ClearGuideDot();


			GameObject topUI = stackUIObj.Pop();
			
			topUI.SetActive( false );

            UIDialog topUIDlg = topUI.GetComponent<UIDialog>();
            if(topUIDlg != null)
            {
                topUIDlg.OnDisableUI();
            }

            if(MonoSingleton<UIMgr>.Instance.IsUIPreLoading == false)
            {
                var UITransform = GetCurrentUI<Transform>();
                if (UITransform != null)
                {
                    var contents = UITransform.GetComponent<UIDialog>();
                    if (contents != null)
                    {
                        UITransform.gameObject.SetActive(true);
                        contents.OnInit();
                        contents.SetImmedUserInfo();
                    }
                }
            }
		}

		public void ClearStack()
		{
			// Every popped screen is deactivated but stays in the pool, so a later PushUI of the
			// same name can reuse it.
			while( stackUIObj.Count > 0 )
			{
				GameObject uiObj = stackUIObj.Pop();
				uiObj.SetActive( false );
			}
			stackUIObj.Clear();
		}

		/// <summary>
		/// "Lobby" and "Play" go through the Loading scene first, in Start state with activation
		/// allowed. Other scenes load directly with activation held back until Update sees 0.9
		/// progress. The direct Update call at the end runs the first poll in the same frame.
		/// </summary>
		public void ChangeScene(string sceneName, string sceneUIName, string sceneUIPath)
        {
            this.sceneName = sceneName;
            this.sceneUIName = sceneUIName;
            this.sceneUIPath = sceneUIPath;

            if (sceneName == "Lobby" || sceneName == "Play") //If Destination scene is 'huge'
            {
                loadingState = eLoadingState.Start;
                this.asyncOperation = SceneManager.LoadSceneAsync("Loading");
                this.asyncOperation.allowSceneActivation = true;
            }
            else
            {
                this.asyncOperation = SceneManager.LoadSceneAsync(sceneName);
                this.asyncOperation.allowSceneActivation = false;
            }

            // When leaving the Lobby for another scene, the lobby's mission-goal widget is reset
            // while the lobby UI still exists.
            if ((sceneName != "Lobby") && MonoSingleton<AppMgr>.Instance.IsCurrentScene("Lobby"))
            {
                MonoSingleton<LobbyScene>.Instance.UILobby.ResetWidget_MissionGoal();
            }

            Update();
        }

        /// <summary>
        /// Lobby and Title show the background as it is, Login also forces the Flat variant, and
        /// any other scene hides it.
        /// </summary>
        private void ChangeBG()
        {
            if (sceneName == "Lobby" || sceneName == "Title")
            {
                ShowBGRoot(true);
            }
            else if (sceneName == "Login")
            {
                ShowBGRoot(true);
                SetBGType(UIMgr.eBGType.Flat);
            }
            else
            {
                ShowBGRoot(false);
            }
        }

		/// <summary>
		/// Reads the top screen without removing it. Returns null for an empty stack, a null top,
		/// or a top without a T component.
		/// </summary>
		public T GetCurrentUI<T>() where T : Component
		{
			if (stackUIObj.Count > 0)
			{
				GameObject UIObj = stackUIObj.Peek();
				if (UIObj != null)
				{
					return (T)UIObj.GetComponent(typeof(T));
				}
			}
			return null;
		}

		/// <summary>
		/// True only while the top screen has a UIPlay component; a UIPlay lower in the stack does
		/// not count.
		/// </summary>
		public bool IsInGame()
		{
			UIPlay uiPlay = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIPlay>();
			if (uiPlay != null)
			{
				return true;
			}

			return false;
		}

		bool mShowPopup = false;
		/// <summary>
		/// Read only by ShowPopup and ShowNetErrorPopup in this class; whoever opens another popup
		/// is expected to set it.
		/// </summary>
		public bool IsShowPopup
		{
			get { return mShowPopup; }
			set { mShowPopup = value; }
		}

		public void ShowPopup(UIPopup.eType popupType, UIPopup.eMsgType msgType, string msg, Action callbackOk = null, Action callbackCancel = null)
		{
			// This overload and ShowNetErrorPopup do nothing while IsShowPopup is set. The title
			// overload below shows regardless.
			if( MonoSingleton<UIMgr>.Instance.IsShowPopup == true ) return;

			popup.SetShow(popupType, msgType, msg, callbackOk, callbackCancel);
		}

		public void ShowPopup(UIPopup.eType popupType, string title, string msg, Action callbackOk = null, Action callbackCancel = null)
		{
			popup.SetShow(popupType, title, msg, callbackOk, callbackCancel);
		}

		public void ClosePopup()
		{
			popup.Close();
		}

		public void ClosePopupImmediate()
		{
			popup.CloseImmediate();
		}

		public void AutoOkPopup()
		{
			popup.OnBtnPopupOk();
		}
				
		public void ShowNetErrorPopup(ushort errCode, Action callbackOk = null, Action callbackCancel = null)
		{
			if( MonoSingleton<UIMgr>.Instance.IsShowPopup == true ) return;
			// The message is the eNetErrorCode member name for errCode. A value with no named
			// member prints as its number, which is how Enum.ToString behaves.
			popup.SetShow(UIPopup.eType.OnlyOk, UIPopup.eMsgType.Error, ((eNetErrorCode)errCode).ToString(), callbackOk, callbackCancel);
		}

        public void ShowPopupMessage(string msg)
        {
            uiPopupMessage.Add(msg, Color.white, Color.black, 0.0f);
        }

        /// <summary>
        /// IsProgress reports the requested state even while a loading screen is up, although both
        /// panels are forced hidden then. Outside loading, the layers are 5 for the root panel and
        /// 15 for the front panel.
        /// </summary>
        public void ShowProgess(bool bShow)
        {
            bProgress = bShow;

            // 메세지 창보다 하위 레이어로 조정 (프로그래스바, 로딩화면이 메세지창 보다 상위로 올라오도록)
            if(MonoSingleton<LoadingScene>.Instance.IsLoading())
            {
                // 로딩이면 가장 상위라는 10 부여 (메세지창보다만 아래)
                Helper.SetLayer(uiProgressPanel, 10, true);
                NGUITools.SetActive(uiProgressPanel, false);

                Helper.SetLayer(uiFrontProgressPanel, 10, true);
                NGUITools.SetActive(uiFrontProgressPanel, false);
            }
            else
            {
                Helper.SetLayer(uiProgressPanel, 5, true);
                Helper.SetLayer(uiFrontProgressPanel, 15, true);

                NGUITools.SetActive(uiProgressPanel, bShow);
                NGUITools.SetActive(uiFrontProgressPanel, bShow);
            }
        }

		bool bProgress = false;
		public bool IsProgress
		{
			get
			{
				return bProgress;
			}
		}

		public void ShowRewardPopupTest(string title, int count, CallBack callBackOk = null)
		{
			// Always pushed from the same pooled prefab, so repeated calls reuse the one
			// UIPopupReward instance once it is back in the pool.
			UILobbyGetItemDlg uiRewardDlg = MonoSingleton<UIMgr>.Instance.PushUI<UILobbyGetItemDlg>( "UIPopupReward", "Prefab/UI/Scene/Lobby/UIPopupReward.prefab" );
			uiRewardDlg.SetShowTest( title, count, callBackOk );
		}

		public void ShowRewardPopup(string title, List<RewardData> lRewardData, CallBack callBackOk = null)
		{
			UILobbyGetItemDlg uiRewardDlg = MonoSingleton<UIMgr>.Instance.PushUI<UILobbyGetItemDlg>( "UIPopupReward", "Prefab/UI/Scene/Lobby/UIPopupReward.prefab" );
			uiRewardDlg.SetShow( title, lRewardData, callBackOk );
		}

		public void ShowRewardPopup(string title, List<UserInfo.sInvenInfo> SIs, CallBack callBackOk = null)
		{
			UILobbyGetItemDlg uiRewardDlg = MonoSingleton<UIMgr>.Instance.PushUI<UILobbyGetItemDlg>( "UIPopupReward", "Prefab/UI/Scene/Lobby/UIPopupReward.prefab" );
			uiRewardDlg.SetShow( title, SIs, callBackOk );
		}



		/// <summary>
		/// A no-op before CreateSubUIRoot has created the background root.
		/// </summary>
		public void ShowBGRoot( bool flag )
		{
			if( uiBGRoot != null ) 
				uiBGRoot.SetActive( flag );
		}

		/// <summary>
		/// Assumes children named exactly "Flat" and "Ground" under the background root. Exactly
		/// one of them ends up active.
		/// </summary>
		public void SetBGType( eBGType type )
		{
			switch( type )
			{
			case eBGType.Flat:
				uiBGRoot.transform.FindChild( eBGType.Flat.ToString() ).gameObject.SetActive(true);
				uiBGRoot.transform.FindChild( eBGType.Ground.ToString() ).gameObject.SetActive(false);
				break;
			case eBGType.Ground:
				uiBGRoot.transform.FindChild( eBGType.Flat.ToString() ).gameObject.SetActive(false);
				uiBGRoot.transform.FindChild( eBGType.Ground.ToString() ).gameObject.SetActive(true);
				break;
			}

		}

		public void ShowGuideDot(GameObject go)
		{
		}

		/// <summary>
		/// Runs at the start of every PushUI and PopUI, so dots never outlive a screen change.
		/// Cleared dots are hidden and kept for reuse rather than destroyed.
		/// </summary>
		public void ClearGuideDot()
		{
			for(int i = 0; i < mGuideDot.Count; ++i)
			{
				NGUITools.SetActive(mGuideDot[i].gameObject, false);
			}

			mUnusedGuideDot.AddRange(mGuideDot);
			mGuideDot.Clear();
		}

		/// <summary>
		/// Reuses the last unused dot (LIFO) when one exists. Otherwise a new one is instantiated
		/// under uiRoot with a reset transform. Either way the dot is added to mGuideDot.
		/// </summary>
		UISprite CreateGuideDot()
		{
			UISprite sprite = null;
			if(mUnusedGuideDot.Count > 0)
			{
				sprite = mUnusedGuideDot[mUnusedGuideDot.Count-1];
				NGUITools.SetActive(sprite.gameObject, true);
				mUnusedGuideDot.RemoveAt(mUnusedGuideDot.Count-1);

				mGuideDot.Add(sprite);

				return sprite;
			}
			
			GameObject go = ResourceMgr.Instance.Instantiate("Prefab/UI/Scene/Lobby/GuideDot.prefab", false);
			go.transform.parent = uiRoot.transform;
			go.transform.position = Vector3.zero;
			go.transform.rotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;

			sprite = go.GetComponent<UISprite>();

			mGuideDot.Add(sprite);
			return sprite;
		}


		/// <summary>
		/// Each atlas comes from a prefab in the "ui" asset bundle. The public atlas fields are
		/// filled here, which GetAtlas then relies on.
		/// </summary>
		public void LoadAtlas()
		{
			GameObject go = null;

			go = ResourceMgr.Instance.LoadFromAssetBundle("ui", "UI/Atlas/Lobby/Lobby_New.prefab")as GameObject;
			Lobby_New = go.GetComponent<UIAtlas> ();

			go = ResourceMgr.Instance.LoadFromAssetBundle("ui", "UI/Atlas/Icon/BoxIcon.prefab")as GameObject;
			BoxIcon = go.GetComponent<UIAtlas> ();
			
			go = ResourceMgr.Instance.LoadFromAssetBundle("ui", "UI/Atlas/Icon/CharacterPortrait.prefab")as GameObject;
			CharacterPortrait = go.GetComponent<UIAtlas> ();
			
			go = ResourceMgr.Instance.LoadFromAssetBundle("ui", "UI/Atlas/Icon/DiceIcon.prefab")as GameObject;
			DiceIcon = go.GetComponent<UIAtlas> ();

			go = ResourceMgr.Instance.LoadFromAssetBundle("ui", "UI/Atlas/Icon/SkillIcon.prefab")as GameObject;
			SkillIcon = go.GetComponent<UIAtlas> ();
			
			go = ResourceMgr.Instance.LoadFromAssetBundle("ui", "UI/Atlas/Icon/ShopIcon.prefab")as GameObject;
			ShopIcon = go.GetComponent<UIAtlas> ();

		}

		/// <summary>
		/// Matches names exactly and case-sensitively. Any other name, or an atlas not yet loaded
		/// by LoadAtlas, returns null.
		/// </summary>
		public UIAtlas GetAtlas(string atlasName)
		{
			UIAtlas atlas = null;
			
			if(atlasName == "CharacterPortrait")
			{
				atlas = CharacterPortrait;
			}
			else if(atlasName == "Lobby_New")
			{
				atlas = Lobby_New;
			}
			else if(atlasName == "DiceIcon")
			{
				atlas = DiceIcon;
			}
			else if(atlasName == "BoxIcon")
			{
				atlas = BoxIcon;
			}
			else if(atlasName == "SkillIcon")
			{
				atlas = SkillIcon;
			}
			else if(atlasName == "ShopIcon")
			{
				atlas = ShopIcon;
			}
			
			return atlas;
		}



		/// <summary>
		/// While IsUIPreLoading is true, PushUI&lt;T&gt; and PopUI skip hiding and reactivating
		/// screens, so screens can be stacked without visual changes. IsUIPreLoad is only stored
		/// here.
		/// </summary>
		private bool isUIPreLoading = false;
		private bool isUIPreLoad = false;
		public bool IsUIPreLoading
		{
			get
			{
				return isUIPreLoading;
			}
			set
			{
				isUIPreLoading = value;
			}
		}
		public bool IsUIPreLoad
		{
			get
			{
				return isUIPreLoad;
			}
			set
			{
				isUIPreLoad = value;
			}
		}

		/// <summary>
		/// Clears the pool behind PushUI and IsLoadedUI.
		/// </summary>
		public void Release()
		{
			if(pool != null)
				pool.Clear();
		}
		/// <summary>
		/// Only "UIShopMgr_Gold" and "UIShopMgr_Dia" are handled; other names do nothing. If a shop
		/// is on top, its type is switched and it is re-initialized. If the lobby is on top, its
		/// purchase handler runs. Otherwise screens are popped until the lobby surfaces, which
		/// needs a UILobby somewhere in the stack.
		/// </summary>
		public void OpenDirectUI(string uiName)
		{

			if(uiName == "UIShopMgr_Gold")
			{
				if(MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIShopMgr>() != null)
				{
					MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIShopMgr>().shopType = ShopType.Gold;							
					MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIShopMgr>().OnInit();
					
				}
				else if(MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>() != null)
				{
					MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>().OnBtnPurchaseGold();
				}
				else
				{
					// Change to Lobby
					while(MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>() == null)
					{
						MonoSingleton<UIMgr>.Instance.PopUI();
					}						
					MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>().OnBtnPurchaseGold();
				}
			}
			else if(uiName == "UIShopMgr_Dia")
			{
				if(MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIShopMgr>() != null)
				{
					MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIShopMgr>().shopType = ShopType.Dia;							
					MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIShopMgr>().OnInit();
				}
				else if(MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>() != null)
				{
					MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>().OnBtnUIDiaShopMgrDlgOpen();
				}
				else
				{
					// Change to Lobby
					while(MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>() == null)
					{
						MonoSingleton<UIMgr>.Instance.PopUI();
					}						
					MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>().OnBtnUIDiaShopMgrDlgOpen();
				}
			}

		}
		public bool IsLoadedUI( string name,  string path )
		{
			// Uses the same count of 1 as PushUI, so it reports whether that pooled entry already
			// exists.
			return 	pool.Contain( name, path, 1 );
		}
	protected override void OnDestroy()
	{
		
		base.OnDestroy();
	}
	}
}
