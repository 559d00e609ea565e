/*
 * Runs the lobby scene. Start hides the two cameras and subscribes to tutorial, box-open,
 * battle-start and start-game events. It then settles the user info, building a local UserInfo in
 * stand-alone mode or otherwise disconnecting the game server, and calls OnUserInfo, which starts
 * PreLoad. PreLoad queues coroutines on LoadingScene that warm up UI screens, effects, the deck's
 * pawns and the shared lobby map, and EndPreLoad then sets up the tutorial overlay and lobby
 * music. Box-open events unwind the UI stack to the lobby and remember one screen to reopen in
 * OnFinishBoxOpen. OnStartGame hides the map and pawns before switching to the Play scene.
 */
using UnityEngine;
using System.Collections;
using DiceClient;
using System.Collections.Generic;

namespace DiceClient
{
    public class LobbyScene : MonoSingleton<LobbyScene>
    {
        public GameObject dicePos;
        public Camera DiceCamera;
        public Camera CardInfoCamera;

        /// <summary>
        /// Added and created in PreLoad; PlayExpParticle and StopExpParticle need PreLoad to have
        /// run first.
        /// </summary>
        private EffBlackHole blackHole = null;
        
        /// <summary>
        /// Found from the current UI in OnUserInfo; the preload coroutines write into it through
        /// the UILobby property, so it must be set before PreLoad.
        /// </summary>
        private UILobby uiLobby = null;
        /// <summary>
        /// Built once in EndPreLoad and kept, so later EndPreLoad runs reuse the same overlay.
        /// </summary>
        private UILobbyTutorial uiLobbyTuto = null;

        /// <summary>
        /// Tutorial position used by SetTutorial: 1 shows the comment panel, 2 opens the nickname
        /// screen, 0 and 3 do nothing. InitialProcess resets it and OnClickNextTutorialBtn raises
        /// it.
        /// </summary>
        private int tutorialStep = 0;
        /// <summary>
        /// InitialProcess resets this to false whenever the tutorial branch runs.
        /// </summary>
        public bool bOpenableTutorialBox = false;

        /// <summary>
        /// One slot per deck slot (MAX_PAWN_COUNT). Empty deck slots stay null. Null until LoadPawn
        /// first runs.
        /// </summary>
        private Pawn[] mlPawn = null;
        /// <summary>
        /// Either freshly built or the instance cached on ResourceMgr.goLobbyMap, so it can outlive
        /// this scene object.
        /// </summary>
        private GameObject map = null;
        private LobbyMapData mapData = null;
        /// <summary>
        /// Set by OnTimeBoxOpen to remember the screen that was open. OnFinishBoxOpen reopens it
        /// and clears the flag.
        /// </summary>
        private bool mIsReturnShopMgr = false;
        private bool mIsReturnBoxMgr = false;
        private bool mIsReturnMailMgr = false;

        public UILobby UILobby
        {
            get { return uiLobby; }
        }

        public Pawn[] lPawn
        {
            get { return mlPawn; }
        }

        public GameObject Map
        {
            get { return map; }
        }

        public LobbyMapData MapData
        {
            get { return mapData; }
        }

        // Use this for initialization
        void Start()
        {
            // Both cameras start hidden.
            CardInfoCamera.gameObject.SetActive(false);
			DiceCamera.gameObject.SetActive(false);


            // Handlers can fire any time after this. OnFinishBoxOpen and SetTutorial use uiLobby,
            // which is only set once OnUserInfo finds the lobby UI.
            Events.Subscribe<sbyte>(EventEnum.OnUserTutorialStep, OnUserTutorialStep);
            Events.Subscribe<int, UserInfo.sInvenInfo[]>(EventEnum.OnTimeBoxOpen, OnTimeBoxOpen);
            Events.Subscribe(EventEnum.OnFinishBoxOpen, OnFinishBoxOpen);
            Events.Subscribe(EventEnum.OnWSBattleStart, OnWSBattleStart);
            Events.Subscribe(EventEnum.OnStartGame, OnStartGame);

			// MyInfo's login fields are read into the new UserInfo before SetMyInfo replaces
			// MyInfo; swapping the order would copy from the new, empty object.
			if(MonoSingleton<AppMgr>.Instance.ConfigData.standAlone)
			{
				// [Request Info To LobbyServer] Stand Alone
                UserInfo tempUserInfo = new UserInfo();
                tempUserInfo.SetLoginServerInfo(MonoSingleton<GameMgr>.Instance.MyInfo.UID, 
                    MonoSingleton<GameMgr>.Instance.MyInfo.PID, 
                    MonoSingleton<GameMgr>.Instance.MyInfo.ServerDate, 
                    MonoSingleton<GameMgr>.Instance.MyInfo.standardTime);
                tempUserInfo.SetStandardAloneVersionData();
                MonoSingleton<GameMgr>.Instance.SetMyInfo(tempUserInfo);
				OnUserInfo();
			}
			else
			{				
				// Any previous game-server connection is dropped here; OnWSBattleStart opens a new
				// one when a battle starts.
				MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Game);
				OnUserInfo();
			}
        }

        public void OnUserInfo()
        {
			// The lookup runs only while uiLobby is unset. If the current UI is not a UILobby, it
			// returns early and PreLoad does not run. Each call that gets past this check runs
			// PreLoad again.
			if( uiLobby == null )
            {
                uiLobby = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>();
                if (uiLobby == null)
                    return;
                
				uiLobby.IsPlayRewardGame = false;
			}

            PreLoad();
        }

        private void SetUserInfo(object obj)
        {
            // Unlike OnUserInfo, this looks up the lobby UI on every call before refreshing its
            // user display.
            uiLobby = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>();
            if (uiLobby == null)
                return;

            uiLobby.SetUserInfo(false);
        }

        void PreLoad()
        {
            blackHole = gameObject.AddComponent<EffBlackHole>();
            // Added as a component of this scene object, using the Exp prefab.
            blackHole.Create("Prefab/UI/Scene/Lobby/UIItems/Exp.prefab" ,100, Vector3.zero, Vector3.zero);

            // LoadUIArenaInfo, registered first, sets IsUIPreLoading, and LoadUIShopPopup,
            // registered last, clears it. LoadPawn, registered between them, activates pawns only
            // while that flag is set.
            MonoSingleton<LoadingScene>.Instance.Register(LoadUIArenaInfo);
            MonoSingleton<LoadingScene>.Instance.Register(LoadOutGameEffect);         
            MonoSingleton<LoadingScene>.Instance.Register(LoadUIGameResult);
            MonoSingleton<LoadingScene>.Instance.Register(LoadUIPlayerDetailInfo);
            MonoSingleton<LoadingScene>.Instance.Register(LoadUITeamMgr);
            MonoSingleton<LoadingScene>.Instance.Register(LoadUIBoxMgr);
            MonoSingleton<LoadingScene>.Instance.Register(LoadUILobbyUserInfo);      
            MonoSingleton<LoadingScene>.Instance.Register(LoadUIBoxOpen);            
            MonoSingleton<LoadingScene>.Instance.Register(LoadPawn);
            MonoSingleton<LoadingScene>.Instance.Register(LoadLobbyMap);
            MonoSingleton<LoadingScene>.Instance.Register(LoadUIShopPopup);            
            // EndPreLoad is passed as the completion callback.
            MonoSingleton<LoadingScene>.Instance.StartLoading(EndPreLoad);
        }

        public void RefreshPawn(CallBack callback, bool force=false) 
        {
            // Wraps the coroutine so callers without a coroutine context can refresh pawns.
            StartCoroutine(IERefreshPawn(callback,force));
        }

        public IEnumerator IERefreshPawn(CallBack callback,bool force) 
        {
            // Reloads only when the deck differs from the loaded pawns or force is set. The
            // progress indicator covers only the reload, and the callback runs in both cases.
            if (IsSameLoadedPawnNDeck() == false || force == true) 
            {
                MonoSingleton<UIMgr>. Instance.ShowProgess(true);
            
                // LoadPawn ignores both arguments; -1, -1 only fills the loader signature.
                yield return StartCoroutine(LoadPawn(-1, -1));

                MonoSingleton<UIMgr>.Instance.ShowProgess(false);
            }

            if(callback != null)
                callback();
        }

        /// <summary>
        /// Returns false as soon as one slot holds a character other than the deck's ID for that
        /// slot; a slot with no pawn counts as -1, the deck's empty slot.
        /// </summary>
        private bool IsSameLoadedPawnNDeck() 
        {
            // >> 덱정보가 변경되었을 경우 다시 로딩해야한다.                
            UserInfo.sDeckInfo di = MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck();
            
            bool ret = true;

            // Needs lPawn to exist, so LoadPawn must have run before. Example: deck IDs {5, -1, 7}
            // against pawns {5, null, 7} gives true, and a deck of {5, -1, 9} fails at slot 2 and
            // returns false.
            for (int i = 0; i < lPawn.Length; i++) 
            {
                int loadedID = (lPawn[i] == null) ? -1 : lPawn[i].CharacterID;
                if (loadedID != di.characterIDs[i]) 
                {
                    ret = false;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Destroys the old pawns, allocates a fresh array and loads one pawn per non-empty deck
        /// slot, waiting a frame after each.
        /// </summary>
        IEnumerator LoadPawn(int arg1, int arg2)
        {
            //기존펀 정보를 다시 불러오기 전에 미리 클리어
            if (lPawn != null)
            {
                for (int i = 0; i < lPawn.Length; i++)
                {
					if( lPawn[i] == null )
						continue;

                    lPawn[i].ResetPawn();
                    // DestroyImmediate removes the old objects at once, before new pawns are
                    // instantiated in the same frame.
                    DestroyImmediate(lPawn[i].gameObject);
                    lPawn[i] = null;
                }

				mlPawn = null;
            }
			
            mlPawn = new Pawn[Constants.MAX_PAWN_COUNT];
            
            UserInfo.sDeckInfo di = MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck();
            // 내 정보에 있는 덱인포로 카드ID 가져옴.
            // 카드 ID로 카드 프리팹 불러옴.
            for(int i=0; i<Constants.MAX_PAWN_COUNT; i++)
            {
                int id = di.characterIDs[i];
                if(id == -1)
                    continue;

                // If a character ID has no table row, loading stops here: the remaining slots stay
                // null and the activation pass below is skipped.
                CharacterTable.Base.Param haroParam = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindBase(id);
                if (haroParam == null)
                    yield break;

                // The pawn comes from the row's Model path, has its transform reset and is
                // parented to this scene object.
                lPawn[i] = MonoSingleton<ResourceMgr>.Instance.Instantiate<Pawn>(haroParam.Model);
                Helper.InitialTransform(lPawn[i].gameObject);
                lPawn[i].transform.parent = this.transform;
                lPawn[i].SetupAniEvent(haroParam);
                // Pawns start hidden and are shown only by the activation pass below or by code
                // outside this method.
                lPawn[i].Active(false);
                yield return null;
            }

            // IsUIPreLoading is true only inside the preload sequence. During a RefreshPawn reload
            // it is normally false, so those pawns stay hidden.
            if (MonoSingleton<UIMgr>.Instance.IsUIPreLoading)
            {
                for (int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
                {
                    if (lPawn[i] == null)
                        continue;

                    lPawn[i].Active(true);
                }
            }
        }

        IEnumerator LoadLobbyMap(int arg1, int arg2)
        {
            // The map is cached on ResourceMgr and parented to it, so later lobby loads reuse it
            // instead of building another copy.
            if (MonoSingleton<ResourceMgr>.Instance.goLobbyMap == null)
            {
                string strMapPath = "UI/Scene/Lobby/Map/LobbyMap01.prefab";
                
                map = MonoSingleton<ResourceMgr>.Instance.Instantiate(string.Format("Prefab/{0}", strMapPath), false);
                map.transform.parent = MonoSingleton<ResourceMgr>.Instance.transform;
                map.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
                MonoSingleton<ResourceMgr>.Instance.goLobbyMap = map;
            }
            else
                map = MonoSingleton<ResourceMgr>.Instance.goLobbyMap;

            // The map prefab's root must carry LobbyMapData, because its camera is used on the
            // next line.
            mapData = map.GetComponent<LobbyMapData>();
            mapData.lobbyMapCamera.depth = 3.0f;
            yield return null;
        }

        IEnumerator LoadUITeamMgr(int arg1, int arg2)
        {
            // Same warm-up pattern as the other UI loaders: skip if already loaded, otherwise push
            // to create it and pop at once, which leaves the instance loaded but off the stack.
            if (MonoSingleton<UIMgr>.Instance.IsLoadedUI("UITeamMgr", "Prefab/UI/Scene/Lobby/UITeamMgr.prefab"))
                yield break;

            // Stores the reference on the lobby UI, which works because PreLoad only runs after
            // uiLobby was found.
            UILobby.UITeamMgr = MonoSingleton<UIMgr>.Instance.PushUI<UITeamMgr>("UITeamMgr", "Prefab/UI/Scene/Lobby/UITeamMgr.prefab");
            MonoSingleton<UIMgr>.Instance.PopUI();
            yield return null;
        }

        IEnumerator LoadUIBoxMgr(int arg1, int arg2)
        {
            if (MonoSingleton<UIMgr>.Instance.IsLoadedUI("UIBoxMgr", "Prefab/UI/Scene/Lobby/UIBoxMgr.prefab"))
                yield break;

            UILobby.UIBoxMgr = MonoSingleton<UIMgr>.Instance.PushUI<UIBoxMgr>("UIBoxMgr", "Prefab/UI/Scene/Lobby/UIBoxMgr.prefab");
            MonoSingleton<UIMgr>.Instance.PopUI();
            yield return null;
        }
      
        IEnumerator LoadUILobbyUserInfo(int arg1, int arg2)
        {
            if (MonoSingleton<UIMgr>.Instance.IsLoadedUI("UILobbyUserInfo", "Prefab/UI/Scene/Lobby/UILobbyUserInfo.prefab"))
                yield break;

            UILobbyUserInfo uiLobbyUserInfo = MonoSingleton<UIMgr>.Instance.PushUI<UILobbyUserInfo>("UILobbyUserInfo", "Prefab/UI/Scene/Lobby/UILobbyUserInfo.prefab");
            MonoSingleton<UIMgr>.Instance.PopUI();
            yield return null;
        }

        IEnumerator LoadUIBoxOpen(int arg1, int arg2)
        {
            // The two screens are checked separately, so each one is created only if it is
            // missing.
            if (MonoSingleton<UIMgr>.Instance.IsLoadedUI("UIBoxOpen", "Prefab/UI/Scene/Lobby/UIBoxOpen.prefab") == false)
            {
                UIBoxOpen boxOpenBase = MonoSingleton<UIMgr>.Instance.PushUI<UIBoxOpen>("UIBoxOpen", "Prefab/UI/Scene/Lobby/UIBoxOpen.prefab");
                MonoSingleton<UIMgr>.Instance.PopUI();
            }
			if (MonoSingleton<UIMgr>.Instance.IsLoadedUI("UIRewardOpen", "Prefab/UI/Scene/Lobby/UIRewardOpen.prefab") == false) 
			{
				UIRewardOpen rewardOpenBase = MonoSingleton<UIMgr>.Instance.PushUI<UIRewardOpen>("UIRewardOpen", "Prefab/UI/Scene/Lobby/UIRewardOpen.prefab");
				MonoSingleton<UIMgr>.Instance.PopUI();
			}
            yield return null;
        }

        IEnumerator LoadUIArenaInfo(int arg1, int arg2)
        {
            if (MonoSingleton<UIMgr>.Instance.IsLoadedUI("UIArenaInfo", "Prefab/UI/Scene/Lobby/UIArenaInfo.prefab"))
                yield break;

            // Set only when UIArenaInfo is loaded here; if it was already loaded, the flag keeps
            // its previous value.
            MonoSingleton<UIMgr>.Instance.IsUIPreLoading = true;
            UIArenaInfo uiArenaInfo = MonoSingleton<UIMgr>.Instance.PushUI<UIArenaInfo>("UIArenaInfo", "Prefab/UI/Scene/Lobby/UIArenaInfo.prefab");
            MonoSingleton<UIMgr>.Instance.PopUI();
            yield return null;
        }

		IEnumerator LoadUIGameResult(int arg1, int arg2)
		{
            if (MonoSingleton<UIMgr>.Instance.IsLoadedUI("Result", "Prefab/UI/Scene/Play/UIPlayResult_2.prefab"))
				yield break;

            UIPlayResult_2 uiResult = MonoSingleton<UIMgr>.Instance.PushUI<UIPlayResult_2>("Result", "Prefab/UI/Scene/Play/UIPlayResult_2.prefab");
			MonoSingleton<UIMgr>.Instance.PopUI();
			yield return null;
		}

        IEnumerator LoadUIPlayerDetailInfo(int arg1, int arg2)
        {
            if (MonoSingleton<UIMgr>.Instance.IsLoadedUI("UIPlayerDetailInfo", "Prefab/UI/Scene/Play/UIPlayerDetailInfo.prefab"))
                yield break;

            UIPlayerDetailInfo uiPlayerDetailInfo = MonoSingleton<UIMgr>.Instance.PushUI<UIPlayerDetailInfo>("UIPlayerDetailInfo", "Prefab/UI/Scene/Play/UIPlayerDetailInfo.prefab");
            MonoSingleton<UIMgr>.Instance.PopUI();
            yield return null;
        }

        
        IEnumerator LoadOutGameEffect(int arg1, int arg2)
        {		
            // Registers each effect under a key with a count. PlayRandomStarEff later plays
            // FX_Toon_Circle_01 by this key.
            MonoSingleton<EffectMgr>.Instance.Create("FX_Result_Button", "Prefab/Effect/UI/OutGame/FX_Result_Button.prefab", 5);
            MonoSingleton<EffectMgr>.Instance.Create("FX_Result_Diamond", "Prefab/Effect/UI/OutGame/FX_Result_Diamond.prefab", 2);
            MonoSingleton<EffectMgr>.Instance.Create("FX_Result_Gold", "Prefab/Effect/UI/OutGame/FX_Result_Gold.prefab", 2);
        	MonoSingleton<EffectMgr>.Instance.Create("FX_Card_Glow", "Prefab/Effect/UI/OutGame/FX_Card_Glow.prefab", 2);
            MonoSingleton<EffectMgr>.Instance.Create("FX_Level_No", "Prefab/Effect/UI/OutGame/FX_Level_No.prefab", 2);
			MonoSingleton<EffectMgr>.Instance.Create("FX_Card_Level_UP_Circle", "Prefab/Effect/UI/OutGame/FX_Card_Level_UP_Circle.prefab", 2);
        	MonoSingleton<EffectMgr>.Instance.Create("LevelUp_CardDice", "Prefab/Effect/UI/OutGame/FX_LevelUp_CardDice.prefab", 2);
            MonoSingleton<EffectMgr>.Instance.Create("FX_Toon_Circle_01", "Prefab/Effect/UI/OutGame/FX_Toon_Circle_01.prefab", 8);
        	MonoSingleton<EffectMgr>.Instance.Create("FX_BoderLine_Legend_Open", "Prefab/Effect/UI/OutGame/FX_BoderLine_Legend_Open.prefab", 2);
            MonoSingleton<EffectMgr>.Instance.Create("FX_BoderLine_Legend_Result", "Prefab/Effect/UI/OutGame/FX_BoderLine_Legend_Result.prefab", 8);
            MonoSingleton<EffectMgr>.Instance.Create("FX_BoderLine_Rare_Open", "Prefab/Effect/UI/OutGame/FX_BoderLine_Rare_Open.prefab", 2);
            MonoSingleton<EffectMgr>.Instance.Create("FX_BoderLine_Rare_Result", "Prefab/Effect/UI/OutGame/FX_BoderLine_Rare_Result.prefab", 8);
            yield return null;
        }

        IEnumerator LoadUIShopPopup(int arg1, int arg2)
        {
            if (MonoSingleton<UIMgr>.Instance.IsLoadedUI("UIShopMgr", "Prefab/UI/Scene/Lobby/UIShopMgr.prefab"))
            {
                // The flag is cleared on both paths, so it ends the preload bracket even when the
                // shop screen was cached.
                MonoSingleton<UIMgr>.Instance.IsUIPreLoading = false;
                yield break;
            }            

            UIShopMgr uiShopMgr = MonoSingleton<UIMgr>.Instance.PushUI<UIShopMgr>("UIShopMgr", "Prefab/UI/Scene/Lobby/UIShopMgr.prefab");
            MonoSingleton<UIMgr>.Instance.PopUI();
            MonoSingleton<UIMgr>.Instance.IsUIPreLoading = false;
            yield return null;
        }

		void EndPreLoad()
        {
			// Marks preloading done and drops the loader's callbacks so they do not run again.
			MonoSingleton<UIMgr>.Instance.IsUIPreLoad = true;
				
			MonoSingleton<LoadingScene>.Instance.ClearCallBack();
            
			if( uiLobbyTuto == null )
			{                
				GameObject obj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UILobbyTutorial.prefab");
				obj.SetActive(true);
				obj.transform.parent = MonoSingleton<UIMgr>.Instance.UIRoot.transform;
				obj.transform.position = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				uiLobbyTuto = obj.GetComponent<UILobbyTutorial>();
                // The overlay calls back through the method name as a string, so renaming
                // OnClickNextTutorialBtn breaks the link.
                uiLobbyTuto.OnInit(gameObject, "OnClickNextTutorialBtn");
                Helper.ChangePanel(MonoSingleton<UIMgr>.Instance.UIFrontPanel, obj);
			}

			uiLobby.OnInit();
            MonoSingleton<LocalRePlay>.Instance.UploadLog();
			
			// Tutorial setup runs only after the lobby UI is initialized, because SetTutorial
			// reads uiLobby and uiLobbyTuto.
			InitialProcess(false);

            MonoSingleton<SoundManager>.Instance.PlayLoop("BGM_lobby",0.5f);
        }

        public void OnTimeBoxOpen(int boxID, UserInfo.sInvenInfo[] SIs)
        {
            RewardBoxTable.Base.Param boxData = MonoSingleton<GameMgr>.Instance.GameTableData.GetBoxInfo(boxID);
            
            // When another screen is on top, the else-if chain records only the first match among
            // shop, box and post. It then pops screens until the lobby is current again.
            if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>() == null)
            {
                if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIShopMgr>() != null)
                    mIsReturnShopMgr = true;
                else if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIBoxMgr>() != null)
                    mIsReturnBoxMgr = true;
                else if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIPostMgr>() != null)
                    mIsReturnMailMgr = true;

                while (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILobby>() == null)
                    MonoSingleton<UIMgr>.Instance.PopUI();
            }

            UIBoxOpen boxOpen = MonoSingleton<UIMgr>.Instance.PushUI<UIBoxOpen>("UIBoxOpen", "Prefab/UI/Scene/Lobby/UIBoxOpen.prefab");
            // The item array is copied into a new list for the box-open screen.
            boxOpen.SetShow(boxID, new List<UserInfo.sInvenInfo>(SIs));        
		}

        public void OnFinishBoxOpen()
        {
            // OnTimeBoxOpen sets at most one flag per call, and each flag is cleared after its
            // screen reopens, so it takes effect once.
            if (mIsReturnShopMgr)
            {
                uiLobby.OnBtnUIShopMgrDlgOpen();
                mIsReturnShopMgr = false;
            }

            if (mIsReturnBoxMgr)
            {
                uiLobby.OnBtnChest();
                mIsReturnBoxMgr = false;
            }

            if (mIsReturnMailMgr)
            {
                uiLobby.OnBtnPost();
                mIsReturnMailMgr = false;
            }            
        }

        public void PlayExpParticle( Vector3 blackHolePos ,Vector3 startCenterPos, CallBack arrivalPaticle, CallBack endParticle )
        {
            blackHole.Play(0, 10, true, blackHolePos , startCenterPos, 300, 500, arrivalPaticle, endParticle);
        }

        public void PlayRandomStarEff()
        {            
            float offset = 10.0f;
			// Each effect lands in a random quadrant. For example, on a 1280x720 screen, X is
			// drawn from -10 to 630 and Y from -10 to 350, then each is negated half the time.
			for(int i = 0 ; i < Constants.EFF_FX_Toon_Circle_COUNT ; i++)
			{                
				// The int overload of Random.Range excludes the upper bound, so it returns 0 or 1,
				// an even sign choice.
				int betweenX = Random.Range(0, 2) != 0 ? -1 : 1;
				int betweenY = Random.Range(0, 2) != 0 ? -1 : 1;

 
				float randomPosX = Random.Range( 0, Screen.width / 2.0f) - offset;

				float randomPosY = Random.Range( 0, Screen.height / 2.0f) - offset;
    
				Vector3 pos = new Vector3(randomPosX * betweenX , randomPosY * betweenY, 0);

				MonoSingleton<EffectMgr>.Instance.Play("FX_Toon_Circle_01", pos, false, true);
			}

            // Returns all started effects under that key after 1.5 seconds.
            MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Toon_Circle_01", 1.5f);
        }

        public void StopRandomStarEff()
        {            
            MonoSingleton<EffectMgr>.Instance.Stop("FX_Toon_Circle_01");
            // StopCoroutine with a string stops only EffectMgr coroutines started under that same
            // method name.
            MonoSingleton<EffectMgr>.Instance.StopCoroutine("FX_Toon_Circle_01");
        }

        public void StopExpParticle()
        {
            blackHole.Stop();
        }

        public Camera GetDiceCamera()
        {
            return DiceCamera;
        }


        public void OnWSBattleStart()
        {
            // Ignored while the waiting screen is up. Otherwise it connects to the game server and
            // sends the auth request only after the connection succeeds.
            if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIWaitingGame>() != null)
                return;

            MonoSingleton<ServerProxyMgr>.Instance.ConnectServer(
                ServerProxyMgr.eType.Game,
                new CallBack(
                    () =>
                    {
                        // >> BattleServer 인증 요청
                        MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqBSAuth();
                    }
                    )
                );
        }

        void OnStartGame()
        {
            // Returns without changing scene while the waiting screen is up or before the map and
            // pawns exist.
            if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIWaitingGame>() != null)
            {
                return;
            }

            if (Map == null)
            {
                return;
            }

            if (lPawn == null)
            {
                return;
            }

            // The map is hidden, not destroyed, because it is the ResourceMgr-cached instance that
            // a later lobby load reuses.
            Map.SetActive(false);
            for (int i = 0; i < lPawn.Length; ++i)
            {
                if (lPawn[i] == null)
                {
                    continue;
                }
                lPawn[i].Active(false);
            }

            MonoSingleton<UIMgr>.Instance.ChangeScene("Play", "Play", "Prefab/UI/Scene/Play/UIPlay.prefab");
        }

        public void InitialProcess(bool callLobby)
        {
			// Tutorial steps run only for players who have not gone past the skill-play tutorial;
			// bOpenableTutorialBox is reset so no tutorial box opens early.
			if (MonoSingleton<GameMgr>.Instance.MainTutorial <= GameMgr.eMainTutorial.UseSkillPlayTutorial_End)
            {               
			    bOpenableTutorialBox = false;
                
				tutorialStep = 0;
				SetTutorial();
			}
        }

        void SetTutorial()
        {
            // The box tutorial takes priority and does nothing here. Steps run only when the main
            // tutorial is exactly UseSkillPlayTutorial_End.
            if (MonoSingleton<GameMgr>.Instance.IsOpenBoxTutorial())
            {
            }
            else if (MonoSingleton<GameMgr>.Instance.MainTutorial == GameMgr.eMainTutorial.UseSkillPlayTutorial_End)
            {
                // Step 0 advances to 1 by itself unless a reward game is playing. Example: a fresh
                // lobby shows the comment at step 1, the first click opens the nickname screen at
                // step 2, and later clicks match no work.
                if (tutorialStep == 0 && uiLobby.IsPlayRewardGame == false)
                    tutorialStep = 1;

			    switch(tutorialStep)
			    {
				    case 0:
					    break;
				    case 1:
					    uiLobbyTuto.tutorialPanel_comment.gameObject.SetActive(true);
						UILabel Comment = uiLobbyTuto.tutorialPanel_comment.transform.FindChild("Comment").GetComponent<UILabel>();
						Comment.text = NJGLocalization.Get("tutorial_insertnickname_001");
					    break;
				    case 2:
					    uiLobbyTuto.tutorialPanel_comment.gameObject.SetActive(false);
						UIInsertNickname uiInsertNickname = MonoSingleton<UIMgr>.Instance.PushUI<UIInsertNickname>("UIInsertNickname", "Prefab/UI/Scene/Lobby/UIInsertNickname.prefab");
						
						uiInsertNickname.SetShow(true);
					    break;
				    case 3:
					    break;
			    }
            }
        }

        public void OnClickNextTutorialBtn()
        {
            // The counter has no upper limit; values above 3 match no case in SetTutorial.
            tutorialStep++;
            SetTutorial();
        }


        public void ReqCompleteOutGameTutorial(GameMgr.eMainTutorial completeTutorialStep )
        {
			// The enum is cast to sbyte for the request, so tutorial values must fit between -128
			// and 127.
			MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep((sbyte)completeTutorialStep);
        }

		public void OnUserTutorialStep( sbyte tutorial )
		{
			
		}
    }
}
