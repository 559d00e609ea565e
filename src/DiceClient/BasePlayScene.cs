/*
 * Builds and runs one board-game match on the client through an abstract scene singleton that
 * subclasses extend through virtual hooks. Start only registers loading jobs (players, common
 * effects, map, chance-card boxes) with LoadingScene and hands it SetupAllPlayer as the completion
 * callback, which then picks the reconnect, normal-intro or tutorial path. After that, public
 * handlers take server message structs, find players by slot and carriages by index, and drive
 * Player, Pawn, Carriage, Board and UIPlay animations. Many handlers finish by calling
 * GameServerUnlock, either directly, from EndCollect through Invoke, or at the end of a coroutine.
 * The shared state is listPlayer, listCarriage, currentPlayer and the skill fields
 * UsingSkillPlayer, UsingSkillPawn and TargetPlayer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

using static ChannelTable;

// Battle Scene

namespace DiceClient
{
	/// <summary>
	/// Other code reaches the scene through MonoSingleton&lt;BasePlayScene&gt;.Instance, as EndGame
	/// itself does. The empty virtual hooks below are what subclasses override.
	/// </summary>
	public abstract class BasePlayScene : MonoSingleton<BasePlayScene>
	{
	// Dice.cs places a die by its slot and a centre throw by its owner's index.
	public enum eDiceSlotIndex
	{
		Left = 0,
		Right = 1,
		Center = 2,
	}

	/// <summary>
	/// Filled in load order by LoadPlayer. A list position is the index used for colours, dice
	/// anchors and PlayDirector, while the lookups by slot search Info.slot.
	/// </summary>
	protected List<Player> listPlayer = new List<Player>();
	/// <summary>
	/// Live carriages, found by their Index. Entries are removed when a carriage completes, dies,
	/// is hit by a skill or is merged into another, so a later message for that index finds
	/// nothing.
	/// </summary>
	protected List<Carriage> listCarriage = new List<Carriage>();

	protected GameObject map;

	/// <summary>
	/// Set by StartBeginTurn and ReEnterGame. OnUseMoveSkill looks up pawns on it and EndChanceCard
	/// shows the card to it, so both need a turn to have started.
	/// </summary>
	private Player currentPlayer;

	protected UIPlay uiPlay = null;
	private UIPlayResult_2 uiResult = null;

	/// <summary>
	/// Written only by ReEnterGame, which also copies it into GameMgr.Ante.
	/// </summary>
	protected long ante;
	protected long bettingMoney;

	/// <summary>
	/// Counts OnSelectOrderingCard calls in the current round and goes back to 0 once it reaches
	/// the room's player count.
	/// </summary>
	private int orderingCardCount = 0;
	/// <summary>
	/// Set when CheckAutoTime runs out. After that, CancelSelectOrderingCard picks a card
	/// automatically again straight away. Only Start clears it.
	/// </summary>
	private bool autoSelectOrderingCard = false;
	/// <summary>
	/// Handle to the running CheckAutoTime coroutine. ShowOrderingCards uses it to avoid starting a
	/// second timer, and BeginTurn stops the timer and clears the handle.
	/// </summary>
	private Coroutine crAutoSelectOrderingCard = null;

	// skill target
	public Pawn UsingSkillPawn { get; private set; }

	/// <summary>
	/// EndCollect, SetDiceCurse and SetNoUseSkill call EndUseSkill(false) on this player when it is
	/// set. None of them clears it.
	/// </summary>
	public Player UsingSkillPlayer { get; set; }
	/// <summary>
	/// PlayerMana compares the receiving player with this to schedule the longer mana-effect
	/// unlock. EndCollect resets it to null, but only when UsingSkillPlayer is set.
	/// </summary>
	public Player TargetPlayer { get; set; }
	/// <summary>
	/// gameTurnCount is the round shown in the UI. playerTurnCount counts turns inside a round and
	/// wraps at the player count in BeginTurn.
	/// </summary>
	private int gameTurnCount = 0;
	private int playerTurnCount = 0;

	sOnUseChanceCard backupOnUseChanceCard;

	int askKeepCardCount = 0;
	int askKeepCardTotalCount = 0;
	/// <summary>
	/// Holds the pawns on the target node from the last PositionChange call.
	/// </summary>
	List<Pawn> listTargetPawn = null;

	bool bEndGame = false;

	/// <summary>
	/// Pool of chance-box objects created during loading with OBJECT_POOL_SIZE_ChanceCardBox
	/// entries. EndChanceCard returns one box to it and ReEnterGame returns all of them.
	/// </summary>
	ObjectPool poolChanceCardBox = new ObjectPool();
	Dictionary<int, GameObject> dicChanceCardBox = new Dictionary<int, GameObject>();
	/// <summary>
	/// Shows the item models on nodes and runs the end-of-card animation that calls back into
	/// EndChanceCard.
	/// </summary>
	ChanceCardBoxMgr chanceCardBoxMgr = new ChanceCardBoxMgr();

		/// <summary>
		/// Indexed by list position in LoadPlayer, so it needs at least one entry per player.
		/// </summary>
		public Color[] color
		{
			get;
			set;
		}

		public Color[] teamColor
		{
			get;
			set;
		}

		/// <summary>
		/// player1DicesPos to player4DicesPos are chosen by list position 0 to 3 in SetupAllPlayer
		/// and passed to Player.Setup.
		/// </summary>
		public GameObject[] player1DicesPos
		{
			get;
			set;
		}

		public GameObject[] player2DicesPos
		{
			get;
			set;
		}
		
		public GameObject[] player3DicesPos
		{
			get;
			set;
		}
		
		public GameObject[] player4DicesPos
		{
			get;
			set;
		}
		
		public GameObject bgDark
		{
			get;
			set;
		}
		
		/// <summary>
		/// Set to PositionChange by PositionChange.
		/// </summary>
		public eAttackType AttackType
		{
			get;
			set;
		}
		
	/// <summary>
	/// Returns 0 in the base scene. Subclasses can override it.
	/// </summary>
	public virtual int LoopCount
		{
			get { return 0; }
		}
		
	/// <summary>
	/// Returns Vector3.zero in the base scene. Subclasses that lay out nodes override it.
	/// </summary>
	public virtual Vector3 GetNodeNGUIPos(int nodeId)
	{
		return Vector3.zero;
	}

	public virtual void HideFinger() {}

	/// <summary>
	/// Called before the tutorial intro, in SetupAllPlayer.
	/// </summary>
	public virtual void SetBoard() {}

	/// <summary>
	/// Called when the tutorial has to move on: after MapIntro, or straight from SetupAllPlayer
	/// when the intro is skipped.
	/// </summary>
	public virtual void NextState() {}

	public virtual void EndComment() {}

	public virtual void OnEndTutorialStep(ResUserTutorialStep resUserTutorialStep) {}

	/// <summary>
	/// Null until the LoadMap coroutine has created the map and read its StartMap component.
	/// </summary>
	public StartMap StartMap { get; private set; }

	/// <summary>
	/// If no UIPlay is current, Start returns before anything is registered, so the scene never
	/// loads.
	/// </summary>
	protected virtual void Start()
	{
		bEndGame = false;
		uiPlay = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIPlay>();
		if (uiPlay == null) {
			return;
		}
		gameTurnCount = 0;
		StartMap = null;

		MonoSingleton<SoundManager>.Instance.PlayLoop( "BGM_play" );

		// These calls only register coroutines with LoadingScene. No object exists until the
		// loading run has executed them.
		LoadAllPlayer();
		LoadCommonEffects();
		LoadMap();
		LoadChanceCardBox();

		orderingCardCount = 0;
		autoSelectOrderingCard = false;
		crAutoSelectOrderingCard = null;

		MonoSingleton<CameraController>.Instance.ResetPos();

		// LoadingScene runs the registered jobs and then calls SetupAllPlayer, so SetupAllPlayer
		// can rely on listPlayer and the map.
		MonoSingleton<LoadingScene>.Instance.StartLoading(SetupAllPlayer);
	}

	/// <summary>
	/// Registers the coroutine overload as a loading job. An override that does not call the base
	/// skips the map entirely.
	/// </summary>
	protected virtual void LoadMap()
	{
		MonoSingleton<LoadingScene>.Instance.Register(LoadMap);
	}

	/// <summary>
	/// The two int parameters are ignored and only match the Register delegate. The map's model and
	/// fog settings are read from the channel table row for GameMgr.MapId.
	/// </summary>
	private IEnumerator LoadMap(int arg1, int arg2)
	{
		string mapName = string.Empty;

		int mapId = 0;
		mapId = MonoSingleton<GameMgr>.Instance.MapId;

		UnityEngine.Debug.Log("******* MapId : " + mapId);

		if (mapId == 0)
		{
			mapId = 1; // 지도 정보 비정상시 하드코딩
		}
		ChannelTable.Map.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.ChannelData.FindMap(mapId);
		mapName = param.MapModel;

		// Only the value 1 turns fog on, as linear fog between Linear_Start and Linear_End with
		// alpha 255. Any other value turns fog off, so fog from an earlier scene does not carry
		// over.
		if (param.IsFog == 1)
		{
			RenderSettings.fog = true;
			RenderSettings.fogColor = Helper.GetColor(param.FogColor_R, param.FogColor_G, param.FogColor_B, 255);
			RenderSettings.fogStartDistance = param.Linear_Start;
			RenderSettings.fogEndDistance = param.Linear_End;
		}
		else
		{
			RenderSettings.fog = false;
		}

		// The instance is kept in map so MapIntro can later read its StartMap component.
		map = MonoSingleton<ResourceMgr>.Instance.Instantiate(mapName);
		StartMap = map.GetComponent<StartMap>();
		yield return null;
	}

	/// <summary>
	/// Clears the list first, then registers one LoadPlayer job per room player and passes the room
	/// index as the first argument.
	/// </summary>
	protected virtual void LoadAllPlayer()
	{
		listPlayer.Clear();
		int count = MonoSingleton<GameMgr>.Instance.GetPlayerCount();
		for (int i = 0; i < count; i++) {
			MonoSingleton<LoadingScene>.Instance.Register(LoadPlayer, i);
		}
	}

	/// <summary>
	/// If the room has no player at this index or the prefab fails to load, the entry is skipped.
	/// listPlayer then holds fewer entries than GetPlayerCount, and later list positions no longer
	/// match room indexes.
	/// </summary>
	private IEnumerator LoadPlayer(int index, int arg2)
	{
		RoomPlayer roomPlayer = MonoSingleton<GameMgr>.Instance.GetPlayer(index);
		if (roomPlayer != null)
		{
			Player player = MonoSingleton<ResourceMgr>.Instance.Instantiate<Player>("Prefab/Play/Player.prefab");
			if (player != null) {
				// The player receives the colour and index of its room position.
				player.Init(roomPlayer, color[index], transform, index);
				listPlayer.Add(player);
			}
		}

		yield return null;
	}

	const int OBJECT_POOL_SIZE_ChanceCardBox = 2;

	/// <summary>
	/// Two jobs: one creates the box pool and one builds the item models.
	/// </summary>
	private void LoadChanceCardBox()
	{
		MonoSingleton<LoadingScene>.Instance.Register(LoadChanceCardBox);
		MonoSingleton<LoadingScene>.Instance.Register(LoadChanceCardItems);
	}

	private IEnumerator LoadChanceCardBox(int arg1, int arg2)
	{
		dicChanceCardBox.Clear();

		poolChanceCardBox.Create("ChanceCardBox", "Prefab/Play/ChanceBox.prefab", OBJECT_POOL_SIZE_ChanceCardBox, true, null);

		yield return null;
	}

	private IEnumerator LoadChanceCardItems(int arg1, int arg2)
	{
		chanceCardBoxMgr.CreateBox();
		yield return null;
	}

	/// <summary>
	/// The dice anchors are chosen by list position. With a fifth player, dicesPos still holds
	/// player4DicesPos, so that player shares the fourth player's anchors.
	/// </summary>
	protected virtual void SetupAllPlayer()
	{
		GameObject[] dicesPos = null;
		for (int i=0; i<listPlayer.Count; i++)
		{
			if (i == 0)
			{
				dicesPos = player1DicesPos;
			}
			else if (i == 1)
			{
				dicesPos = player2DicesPos;
			}
			else if (i == 2)
			{
				dicesPos = player3DicesPos;
			}
			else if (i == 3)
			{
				dicesPos = player4DicesPos;
			}
			listPlayer[i].Setup(dicesPos);
		}

		// In replay mode the local replay is told that loading has finished.
		if( MonoSingleton<AppMgr>.Instance.ReplayMode )
		{
			MonoSingleton<LocalRePlay>.Instance.PlaySceneLoadEnd();
		}

		// Outside the tutorial: with no game-server proxy, a popup sends the user back to the
		// title. On reconnect, the match is rebuilt from the proxy's snapshot. Otherwise loading
		// end is reported and the intro layout is prepared.
		if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
		{
			GameServerProxy gsp = MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy;
			
			if (gsp == null)
			{
				// 로컬 Replay, 연결이 끊김
				MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);
				MonoSingleton<UIMgr>.Instance.ShowPopup(UIPopup.eType.OnlyOk, UIPopup.eMsgType.Warning, NJGLocalization.Get("ui_disconnect_reenter"), ServerProxyMgr.EnterTitleScene, null);
				return;
			}
			else
			{
				if (gsp.ReEnter)
				{
					// 게임 도중 재접속.
					MonoSingleton<PlayDirector>.Instance.Init();
					
					// PlayDirector is initialised first because ReEnterGame calls EffManaHideAll
					// on it.
					ReEnterGame(gsp.BattleInfo, gsp.CarriageInfos, gsp.VisionInfos, gsp.MineOnNodeIds, gsp.SpringOnNodeIds, gsp.ChanceCardNodeIds, gsp.ChanceCardIds, gsp.FlypaperInfos, gsp.PlayerInfos);
				}
				else
				{
					// Loading end is reported before InitIntro moves the panels. StartIntro runs
					// the intro later.
					MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqEndLoading();
					
					InitIntro();
				}
			}
		}
		else
		{
			// The board is set before both tutorial branches.
			SetBoard();

			// In the tutorial, steps before FirstPlayTutorial_End play the map intro. Later steps skip the intro
			// and go straight to the next state.
			if (MonoSingleton<GameMgr>.Instance.MainTutorial < GameMgr.eMainTutorial.FirstPlayTutorial_End)
			{
				InitIntro();
				StartCoroutine(MapIntro());
			}
			else
			{
				MonoSingleton<PlayDirector>.Instance.Init();

				uiPlay.SkipIntro();
				NextState();
			}
		}
	}

	/// <summary>
	/// Registers one LoadEff job per non-null entry in the common effect table and passes its name,
	/// path and pool count.
	/// </summary>
	protected void LoadCommonEffects()
	{
		var bases = MonoSingleton<GameMgr>.Instance.GameTableData.CommonEffectData.Bases;
		for(int i = 0; i < bases.Count; ++i)
		{
			var baseData = bases[i];
			if(baseData == null)
			{
				continue;
			}
			MonoSingleton<LoadingScene>.Instance.Register( LoadEff, baseData.Name, baseData.Path, baseData.Count );
		}
	}

	/// <summary>
	/// Creates one effect pool. The frame yield lets the loading run spread the work over frames.
	/// </summary>
	protected IEnumerator LoadEff( string name, string path, int count )
	{
		MonoSingleton<EffectMgr>.Instance.Create(name, path, count);
		yield return null;
	}

	/// <summary>
	/// Takes a list position, not a slot. Returns null when the position is out of range.
	/// </summary>
	public Player GetPlayerByIndex(int index)
	{

		if (index < 0 || index >= listPlayer.Count)
		{
			return null;
		}
		return listPlayer[index];
	}

	/// <summary>
	/// The range check compares the slot with the list size, so slots must run from 0 to the player
	/// count minus one. For example, with two players in slots 0 and 2, asking for slot 2 returns
	/// null.
	/// </summary>
	public Player GetPlayerBySlot(int slot)
	{
		if (slot < 0 || slot >= listPlayer.Count)
		{
			return null;
		}
		
		// Returns the first player whose Info.slot matches, or null.
		return listPlayer.Find(x => x.Info.slot == slot);
	}

	/// <summary>
	/// Picks uniformly among players whose slot is not the local one. Random.Range with ints
	/// excludes the upper bound, so the result is always a valid position.
	/// </summary>
	public Player GetRandomOtherPlayer() {
		List<Player> listCandidatePlayer = listPlayer.FindAll(x => x.Slot != MonoSingleton<GameMgr>.Instance.MySlot);
		if (listCandidatePlayer.Count <= 0) {
			return null;
		}
		return listCandidatePlayer[UnityEngine.Random.Range(0, listCandidatePlayer.Count)];
	}

	/// <summary>
	/// Uses the same range check as GetPlayerBySlot. Returns -1 when the slot is out of range or
	/// not found. UpdateCoin uses this to turn a slot into the index PlayDirector expects.
	/// </summary>
	public int GetPlayerListIndex(int slot)
	{
		if (slot < 0 || slot >= listPlayer.Count)
		{
			return -1;
		}
		for (int i = 0; i < listPlayer.Count; i++)
		{
			if (listPlayer[i].Info.slot == slot)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the first player on the team other than mySlot, or null when the team has no other
	/// player.
	/// </summary>
	public Player GetMyTeamPlayer(int teamIndex, int mySlot)
	{
		Player player = listPlayer.Find(x => x.Slot != mySlot && x.TeamIndex == teamIndex);
		if (player == null)
		{
		}
		return player;
	}

	/// <summary>
	/// FindAll returns an empty list, never null, when no player is on the team.
	/// </summary>
	public List<Player> GetMyTeamPlayers(int teamIndex)
	{
		List<Player> list = listPlayer.FindAll(x => x.TeamIndex == teamIndex);
		if (list != null && list.Count <= 0)
		{
		}
		return list;
	}

	/// <summary>
	/// Every player whose team index differs from teamIndex, or an empty list.
	/// </summary>
	public List<Player> GetOpponentPlayers(int teamIndex)
	{
		List<Player> list = listPlayer.FindAll(x => x.TeamIndex != teamIndex);
		if (list != null && list.Count <= 0)
		{
		}
		return list;
	}
	#region Action

	/// <summary>
	/// Only the false case does anything: it clears the UIPlay message. Calling it with true has no
	/// effect.
	/// </summary>
	public void ActiveBgDark(bool active)
	{
		if (!active) {
			uiPlay.SetMsg(string.Empty, 0);
		}
	}

	/// <summary>
	/// Returns the scene's own list, not a copy, so a caller that adds or removes entries changes
	/// the scene's players.
	/// </summary>
	public List<Player> GetAllPlayers()
	{
		return listPlayer;
	}

	public void ResetAllPlayerTurn()
	{
		for (int i = 0; i < listPlayer.Count; i++ )
		{
			listPlayer[i].ResetTurn();
		}
	}

	/// <summary>
	/// The ordering-card timer is stopped first, because once turns begin it must not fire
	/// AutoOrderingCardSelect.
	/// </summary>
	public void BeginTurn(sOnSimplePlayerSlot onBeginTurn)
	{
		if (crAutoSelectOrderingCard != null) {
			StopCoroutine(crAutoSelectOrderingCard);
			crAutoSelectOrderingCard = null;
		}

		// With three players the counter goes 1, 2, then on the third call reaches 3, wraps to 0
		// and moves gameTurnCount up by one.
		playerTurnCount++;
		if (playerTurnCount >= listPlayer.Count) {
			playerTurnCount = 0;
			gameTurnCount++;
		}
		uiPlay.SetGameTurn(gameTurnCount);

		// StartBeginTurn may wait for the ordering cards. The dimming and the my-turn banner below
		// run at once, before the player's own BeginTurn.
		StartCoroutine(StartBeginTurn(onBeginTurn));

		bool mine = onBeginTurn.playerSlot == MonoSingleton<GameMgr>.Instance.MySlot;
		// Only the turn owner's info panel stays undimmed.
		for (int i = 0; i < listPlayer.Count; i++)
		{
			if (listPlayer[i].Slot == onBeginTurn.playerSlot)
			{
				listPlayer[i].GetUIPlayerInfo().ShowDark(false);
			}
			else
			{
				listPlayer[i].GetUIPlayerInfo().ShowDark(true);
			}
		}

		if (mine && !MonoSingleton<GameMgr>.Instance.IsTutorial())
		{
			uiPlay.ShowMyturn();
		}
	}

	#endregion Action

	/// <summary>
	/// Gives mana to the player with the given slot and, in up to three independent cases, locks
	/// the server and schedules EndCollect to unlock it: a consumed mana-charge card (1.2 s), this
	/// player being the skill target (EFF_Mana_DURATION), or the previous message being a
	/// begin-turn (1.2 s).
	/// </summary>
	public void PlayerMana(int playerSlot, float mana) {
		ActiveBgDark(false);

		Player player = GetPlayerBySlot(playerSlot);
		if (player == null) {
			return;
		}

		bool targetPlayer = false;
		bool manaCharge = false;
		if (uiPlay.uiChanceCardPanel.IsManaChargeCard) {
			manaCharge = true;
			// The flag is consumed here, so only the first mana update after the card counts as a
			// charge.
			uiPlay.uiChanceCardPanel.IsManaChargeCard = false;

			MonoSingleton<ServerProxyMgr>.Instance.GameServerLock();

			// Invoke looks up EndCollect by its name string, so renaming that method silently
			// stops the unlock.
			Invoke("EndCollect", 1.2f);
		}
		if (TargetPlayer == player) {
			targetPlayer = true;

			MonoSingleton<ServerProxyMgr>.Instance.GameServerLock();

			Invoke("EndCollect", Constants.EFF_Mana_DURATION);
		}

		player.AddMana(mana, targetPlayer, manaCharge);

		if (MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.BeforeProtocol == eNetMessageID.MSG_BS_ON_BEGIN_TURN) {
			MonoSingleton<ServerProxyMgr>.Instance.GameServerLock();
			
			Invoke("EndCollect", 1.2f);
		}
	}

	/// <summary>
	/// Outside the tutorial this coroutine waits frame by frame before the turn starts. It then
	/// resets every player's turn state, starts the new player's turn and unlocks the server. If
	/// the slot is unknown, currentPlayer becomes null but the unlock still happens.
	/// </summary>
	public IEnumerator StartBeginTurn(sOnSimplePlayerSlot onSimplePlayerSlot)
	{
		if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
		{
			while ( !uiPlay.IsEndOrderingCard() ) // 순서카드가 완전히 회수가 될 때까지 대기.
			{
				yield return null;
			}
		}

		ResetAllPlayerTurn();

		currentPlayer = GetPlayerBySlot(onSimplePlayerSlot.playerSlot);
		if (currentPlayer != null)
		{
			bool mine = onSimplePlayerSlot.playerSlot == MonoSingleton<GameMgr>.Instance.MySlot;
			currentPlayer.BeginTurn(mine);
		}
		
		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	/// <summary>
	/// Starts the dice timer (longer for beginners). The local player gets the roll UI, and other
	/// players only show a status text.
	/// </summary>
	public void ShowUIRollTheDice(sOnSimplePlayerSlot onSimplePlayerSlot)
	{
		bool mine = onSimplePlayerSlot.playerSlot == MonoSingleton<GameMgr>.Instance.MySlot;

		Player player = GetPlayerBySlot(onSimplePlayerSlot.playerSlot);
		if (player == null)
		{
			return;
		}

		if (MonoSingleton<GameMgr>.Instance.IsBeginner) {
			uiPlay.StartTimer(player, Constants.ROLL_THE_DICE_TIME_FOR_BEGINNER);
		}else{
			uiPlay.StartTimer(player, Constants.ROLL_THE_DICE_TIME);
		}

		if (mine)
		{
			player.ShowUIRollTheDice(true, 0.5f);
		}
		else
		{
			player.ShowStatus(NJGLocalization.Get("ui_player_status_dice"));
		}
	}

		/// <summary>
		/// Hides the turn banner and plays the lucky animation only for a local, non-auto player
		/// whose luckyNumber is not -1. It then hides the roll UI after 0.2 s (0.5 s when a lucky
		/// item card was used), sets DoubleDice and shows both dice. diceNumber needs at least two
		/// entries: {3,3} sets DoubleDice, {3,4} clears it.
		/// </summary>
		public IEnumerator ShowDices(sOnDiceNumber onDiceNumber)
		{
			Player player = GetPlayerBySlot(onDiceNumber.playerSlot);
			if (player != null)
			{
				uiPlay.HideMyTurn();

				if (player.IsMine && onDiceNumber.luckyNumber != -1 && player.IsAuto == false)
				{
					yield return StartCoroutine(uiPlay.ShowLucky()); // 행운수정
				}

				// x초간 보여준 후 팝업을 숨김.
				float delay = 0.2f;
				if (uiPlay.uiRollTheDicePanel.uiRollTheDice.useLuckyItemCard)
				{
					delay = 0.5f;
				}
				uiPlay.HideUIRollTheDice(delay);
				yield return new WaitForSeconds(delay);

				if (onDiceNumber.diceNumber[0] == onDiceNumber.diceNumber[1])
				{
					player.DoubleDice = true;
				}
				else
				{
					player.DoubleDice = false;
				}
				player.ShowDices(new int[] { onDiceNumber.diceNumber[0], onDiceNumber.diceNumber[1] }, onDiceNumber.chanceCardIds);
			}
		}

		/// <summary>
		/// Prepares the intro layout: hides every pawn icon and skill widget, and moves the first
		/// player's panel root down by 200 and every other player's up by 150. It reads
		/// GetPlayerByIndex for each room player, so every room player has to be loaded.
		/// </summary>
		public void InitIntro()
	{
		Vector3 v;
		float y = 200f;
		float yMinus = -150f;

		for (int i = 0, iMax = MonoSingleton<GameMgr>.Instance.GetPlayerCount(); i < iMax; i++)
		{
			Player player = GetPlayerByIndex(i);
			UIPlayerInfo uiPlayerInfo = player.GetUIPlayerInfo();

			for (int j = 0; j < uiPlayerInfo.lUIPawn.Length; j++) {
				uiPlayerInfo.lUIPawn[j].gameObject.SetActive(false);
				
				if (uiPlayerInfo.lUIPawn[j].uiSkill != null) {
					uiPlayerInfo.lUIPawn[j].uiSkill.Active(false);
				}
			}

			if (i == 0)
			{
				v = uiPlayerInfo.animRoot.transform.localPosition;
				v.y -= y;
				uiPlayerInfo.animRoot.transform.localPosition = v;
			}
			else
			{
				v = uiPlayerInfo.animRoot.transform.localPosition;
				// Subtracting yMinus, which is -150, raises the panel by 150.
				v.y -= yMinus;
				uiPlayerInfo.animRoot.transform.localPosition = v;
			}
		}
	}

	public void StartIntro()
	{
		uiPlay.ShowWaiting(false);
		StartCoroutine(StartPlayIntro());
	}

	/// <summary>
	/// Waits one frame end so the hidden waiting screen is drawn away before the intro starts. The
	/// intro is started with the maximum turn count and time 0.
	/// </summary>
	private IEnumerator StartPlayIntro()
	{
		yield return new WaitForEndOfFrame();
		
		StartCoroutine(PlayIntro(Constants.MAX_GAME_TURN, 0));
	}

	/// <summary>
	/// Plays the map's StartMap animation if the map has one and polls IsPlaying every frame. In
	/// the tutorial it then waits 0.5 s and moves to the next state.
	/// </summary>
	private IEnumerator MapIntro()
	{
		StartMap startMap = map.GetComponent<StartMap>();
		if (startMap != null)
		{
			startMap.Play();

			while (startMap.IsPlaying)
			{
				yield return null;
			}
		}

		if (MonoSingleton<GameMgr>.Instance.IsTutorial())
		{
			yield return new WaitForSeconds(0.5f);
			NextState();
		}
	}

	/// <summary>
	/// The map intro is awaited, but the UI intro that follows is only started and not awaited, so
	/// PlayIntro ends as soon as the UI intro begins.
	/// </summary>
	public IEnumerator PlayIntro(int turn, long time)
	{
		MonoSingleton<PlayDirector>.Instance.Init();

		yield return StartCoroutine(MapIntro());

		StartCoroutine(uiPlay.IEPlayIntro(turn, time));
	}

	/// <summary>
	/// The auto-pick timer starts only when no handle is held. Because CheckAutoTime does not clear
	/// the handle when it ends, only BeginTurn lets a new timer start.
	/// </summary>
	public void ShowOrderingCards()
	{
		uiPlay.ShowOrderingCards();

		if (crAutoSelectOrderingCard == null) {
			crAutoSelectOrderingCard = StartCoroutine(CheckAutoTime());
		}
	}

		/// <summary>
		/// Counts selections against the room's player count. With four players, the fourth call
		/// ends the selection and sets the count back to 0. ReEnterGame also replays cards that
		/// were already chosen through here, so they count too.
		/// </summary>
		public void OnSelectOrderingCard(sOnSelectOrderingCard onSelectOrderingCard)
		{
			uiPlay.OnSelectOrderingCard(onSelectOrderingCard);

			orderingCardCount++;
			if (orderingCardCount >= MonoSingleton<GameMgr>.Instance.GetPlayerCount()) {
				orderingCardCount = 0;
				
				uiPlay.EndSelectOrderingCardIndex();
			}
		}

	/// <summary>
	/// After SELECT_ORDERING_CARD_TIME the flag is set and a card is picked automatically.
	/// </summary>
	private IEnumerator CheckAutoTime() {
		yield return new WaitForSeconds(Constants.SELECT_ORDERING_CARD_TIME);
		autoSelectOrderingCard = true;
		
		uiPlay.AutoOrderingCardSelect();
	}

	/// <summary>
	/// After a cancel, if the auto-pick time has already run out, a card is picked again at once.
	/// This step is skipped if the local player is not loaded.
	/// </summary>
	public void CancelSelectOrderingCard()
	{
		uiPlay.CancelSelectOrderingCard();

		Player player = GetPlayerBySlot(MonoSingleton<GameMgr>.Instance.MySlot);
		if (player == null)
		{
			return;
		}

		if (autoSelectOrderingCard) {
			uiPlay.AutoOrderingCardSelect();
		}

	}

	/// <summary>
	/// Returns the first carriage with the given Index, or null.
	/// </summary>
	public Carriage GetCarriage(int index)
	{
		Carriage carriage = listCarriage.Find(x => x.Index == index);
		if (carriage == null)
		{
			return null;
		}
		return carriage;
	}

	/// <summary>
	/// If a carriage with this index already exists, the message is ignored (see the existing
	/// comment). With onlyCreate the carriage is only added and does not start moving.
	/// </summary>
	public void CreateCarriage(sOnGAMoveDiceStart onGAMoveDiceStart, bool onlyCreate = false)
	{
		// 중복 예외 처리
		Carriage carriage = listCarriage.Find(x => x.Index == onGAMoveDiceStart.carriageIndex);
		if (carriage != null)
		{
			return;
		}

		carriage = new Carriage(onGAMoveDiceStart);
		listCarriage.Add(carriage);
		if (!onlyCreate) {
			StartMove(carriage);
		}
	}

	/// <summary>
	/// Splits the pawn's current group starting from its origin main pawn, adds a new carriage
	/// built from the message and jumps the new carriage's origin pawn to nodeId with the skill
	/// flag off.
	/// </summary>
	public void CreateCarriage(sOnGAMoveSeparate onGAMoveSeparate)
	{
		Player player = GetPlayerBySlot(onGAMoveSeparate.playerSlot);
		if (player == null)
		{
			return;
		}

		Pawn pawn = player.GetPawn(onGAMoveSeparate.pawnSlot);
		if (pawn == null)
		{
			return;
		}

		pawn.MyCarriage.OriginMainPawn.MyCarriage.Separate();

		Carriage carriage = new Carriage(onGAMoveSeparate);
		listCarriage.Add(carriage);
		carriage.OriginMainPawn.JumpToNode(onGAMoveSeparate.nodeId, false);
	}

	/// <summary>
	/// The source is removed from the list before it is merged, so later messages can only reach
	/// the merged pawns through the destination index.
	/// </summary>
	public void CombineCarriage(sOnGACombine onGACombine)
	{
		Carriage destCarriage = GetCarriage(onGACombine.destCarriageIndex);
		if (destCarriage == null) {
			return;
		}

		Carriage srcCarriage = GetCarriage(onGACombine.srcCarriageIndex);
		if (srcCarriage == null) {
			return;
		}

		listCarriage.Remove(srcCarriage);

		destCarriage.Combine(srcCarriage);

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	/// <summary>
	/// Starts the action timer (longer for beginners). The local player gets an arrow on its panel,
	/// and other players show their movable nodes.
	/// </summary>
	public void ShowMovableNode(sOnSimplePlayerSlot onSimplePlayerSlot)
	{
		Player player = GetPlayerBySlot(onSimplePlayerSlot.playerSlot);
		if (player == null)
		{
			return;
		}

		if (MonoSingleton<GameMgr>.Instance.IsBeginner) {
			uiPlay.StartTimer(player, Constants.ACTION_TIME_FOR_BEGINNER);
		}else{
			uiPlay.StartTimer(player, Constants.ACTION_TIME);
		}
		
		if (player.IsMine)
		{
			player.GetUIPlayerInfo().ShowArrow();
		}
		else
		{
			player.ShowMovableNode(true);
		}
	}


	#region Carriage Move & Arrival

	/// <summary>
	/// The carriage's data is updated from the message before it starts moving, so the move uses
	/// the new dice result.
	/// </summary>
	public void StartMove(sOnGAMoveDice onGAMoveDice)
	{
		Carriage carriage = GetCarriage(onGAMoveDice.carriageIndex);
		if (carriage == null)
		{
			return;
		}

		carriage.Update(onGAMoveDice);

		StartMove(carriage);
	}

	/// <summary>
	/// The move runs as a coroutine on the scene, driven by the carriage's main player.
	/// </summary>
	private void StartMove(Carriage carriage)
	{
		StartCoroutine(carriage.MainPlayer.StartMove(carriage));
	}

	/// <summary>
	/// Returns the delay from CompletePawn so the caller can wait for the animation, or 0 when the
	/// index is unknown. The carriage is removed only after CompletePawn has been given it.
	/// </summary>
	public float CompleteCarriage(sOnGAComplete onGAComplete, bool skipAni = false)
	{
		Carriage carriage = GetCarriage(onGAComplete.carriageIndex);
		if (carriage == null)
		{
			return 0.0f;
		}

		// 한번에 완료 처리 하지 않는다.
		float delay = carriage.MainPlayer.CompletePawn(carriage, skipAni);

		listCarriage.Remove(carriage);

		return delay;
	}

	#endregion

	#region Attack

	/// <summary>
	/// The hit carriage is removed before the animation starts, so later lookups by its index
	/// return null. The final false sets this apart from the leap attack, which passes true.
	/// </summary>
	public void AttackCarriage(sOnGADeathMoveAt onGADeathMoveAt)
	{
		Carriage attackerCarriage = GetCarriage(onGADeathMoveAt.attackerCarriageIndex);
		if (attackerCarriage == null)
		{
			return;
		}

		Carriage hitCarriage = GetCarriage(onGADeathMoveAt.carriageIndex);
		if (hitCarriage == null)
		{
			return;
		}

		listCarriage.Remove(hitCarriage);

		attackerCarriage.MainPlayer.StartAttack(attackerCarriage, hitCarriage, false);
	}

	#endregion Attack

	#region Mine

	/// <summary>
	/// The carriage is removed from the list before its player plays the mine death for the origin
	/// pawn.
	/// </summary>
	public void StepOnMine(sOnGADeathMine onGADeathMine)
	{
		Carriage carriage = GetCarriage(onGADeathMine.carriageIndex);
		if (carriage == null)
		{
			return;
		}

		listCarriage.Remove(carriage);

		carriage.MainPlayer.StepOnMine(carriage.OriginMainPawn.Index);
	}

	#endregion Mine

	#region Skill

	/// <summary>
	/// Dispatches on skillIndex. Line and scope attacks first lock the server except for the
	/// death-skill message. Any other index does nothing. Each helper looks up both carriages
	/// again.
	/// </summary>
	public void AttackBySkill(sOnGADeathSkill onGADeathSkill)
	{
		Carriage attackerCarriage = GetCarriage(onGADeathSkill.attackerCarriageIndex);
		if (attackerCarriage == null)
		{
			return;
		}

		if (onGADeathSkill.skillIndex == (int)eSkillType.RangedAttack)
		{
			RangeAttackCarriage(onGADeathSkill);
		}
		else if (onGADeathSkill.skillIndex == (int)eSkillType.LeapAttack)
		{
			LeapAttackCarriage(onGADeathSkill);
		}
		else if (onGADeathSkill.skillIndex == (int)eSkillType.LineAttack)
		{
			MonoSingleton<ServerProxyMgr>.Instance.GameServerLockExcept(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_DEATH_SKILL);
			LineAttackCarriage(onGADeathSkill);
		}
		else if (onGADeathSkill.skillIndex == (int)eSkillType.ScopeAttack)
		{
			MonoSingleton<ServerProxyMgr>.Instance.GameServerLockExcept(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_DEATH_SKILL);
			ScopeAttackCarriage(onGADeathSkill);
		}
	}

	/// <summary>
	/// Removes the hit carriage and lets the attacker's main pawn play a ranged attack on it.
	/// </summary>
	private void RangeAttackCarriage(sOnGADeathSkill onGADeathSkill)
	{
		Carriage attackerCarriage = GetCarriage(onGADeathSkill.attackerCarriageIndex);
		if (attackerCarriage == null)
		{
			return;
		}

		Carriage hitCarriage = GetCarriage(onGADeathSkill.carriageIndex);
		if (hitCarriage == null)
		{
			return;
		}

		ActiveBgDark(false);

		listCarriage.Remove(hitCarriage);

		attackerCarriage.MainPawn.StartRangeAttack(hitCarriage);
	}

	/// <summary>
	/// Uses the same StartAttack as a normal attack but with the leap flag set to true.
	/// </summary>
	private void LeapAttackCarriage(sOnGADeathSkill onGADeathSkill)
	{
		Carriage attackerCarriage = GetCarriage(onGADeathSkill.attackerCarriageIndex);
		if (attackerCarriage == null)
		{
			return;
		}

		Carriage hitCarriage = GetCarriage(onGADeathSkill.carriageIndex);
		if (hitCarriage == null)
		{
			return;
		}

		ActiveBgDark(false);

		listCarriage.Remove(hitCarriage);

		attackerCarriage.MainPlayer.StartAttack(attackerCarriage, hitCarriage, true);
	}

	/// <summary>
	/// Plays the line effect from the attacker's node, then waits for the longest Hit delay among
	/// the hit pawns. For example, delays of 0.8 and 1.3 wait 1.3 s. With no pawns the wait is 0.
	/// After the wait the skill ends with EndUseSkill(true).
	/// </summary>
	private void LineAttackCarriage(sOnGADeathSkill onGADeathSkill)
	{
		Carriage attackerCarriage = GetCarriage(onGADeathSkill.attackerCarriageIndex);
		if (attackerCarriage == null)
		{
			return;
		}

		Carriage hitCarriage = GetCarriage(onGADeathSkill.carriageIndex);
		if (hitCarriage == null)
		{
			return;
		}

		ActiveBgDark(false);

		listCarriage.Remove(hitCarriage);

		MonoSingleton<Board>.Instance.PlayLineAttack(attackerCarriage.MainPawn.GetCurNodeId());

		float delay = 0.0f;
		HashSet<Pawn>.Enumerator pawnIterator = hitCarriage.GetPawnIterator();
		while (pawnIterator.MoveNext()) {
			float pawnDelay = pawnIterator.Current.Hit();
			if (pawnDelay > delay) {
				delay = pawnDelay;
			}
		}

		StartCoroutine(DelayEndUseSkill(delay, attackerCarriage.MainPlayer));
	}

	/// <summary>
	/// Works like the line attack but without the board effect: it waits for the longest pawn Hit
	/// delay, then ends the skill.
	/// </summary>
	private void ScopeAttackCarriage(sOnGADeathSkill onGADeathSkill)
	{
		Carriage attackerCarriage = GetCarriage(onGADeathSkill.attackerCarriageIndex);
		if (attackerCarriage == null)
		{
			return;
		}

		Carriage hitCarriage = GetCarriage(onGADeathSkill.carriageIndex);
		if (hitCarriage == null)
		{
			return;
		}

		ActiveBgDark(false);

		listCarriage.Remove(hitCarriage);

		float delay = 0.0f;
		HashSet<Pawn>.Enumerator pawnIterator = hitCarriage.GetPawnIterator();
		while (pawnIterator.MoveNext()) {
			float pawnDelay = pawnIterator.Current.Hit();
			if (pawnDelay > delay) {
				delay = pawnDelay;
			}
		}

		StartCoroutine(DelayEndUseSkill(delay, attackerCarriage.MainPlayer));
	}

	public void ExtraDiceOnAttack(sOnSimplePlayerSlot onSimplePlayerSlot)
	{
		Player player = GetPlayerBySlot(onSimplePlayerSlot.playerSlot);
		if (player == null)
		{
			return;
		}
	}

	/// <summary>
	/// Passes the score to the player with the given slot.
	/// </summary>
	public void KeepAddScore(sOnGAUpdateScore onGAUpdateScore)
	{
		Player player = GetPlayerBySlot(onGAUpdateScore.playerSlot);
		if (player == null)
		{
			return;
		}
		
		player.KeepAddScore(onGAUpdateScore.score);
	}

	/// <summary>
	/// Passes the chance card ID to the player's pre-use action.
	/// </summary>
	public void AskUseBeforeChanceCard(sAskUseChanceCard askUseChanceCard)
	{
		Player player = GetPlayerBySlot(askUseChanceCard.playerSlot);
		if (player == null)
		{
			return;
		}

		player.ActionBeforeChanceCard(askUseChanceCard.chanceCardID);
	}

	/// <summary>
	/// Starts the timer for any player. The local player acts on the card; for other players a
	/// status is shown and the server is unlocked here, while the local path leaves the unlock to
	/// the card action.
	/// </summary>
	public void ActionAfterMoveChanceCard(sAskUseChanceCard askUseChanceCard)
	{
		Player player = GetPlayerBySlot(askUseChanceCard.playerSlot);
		if (player != null) {
			if (MonoSingleton<GameMgr>.Instance.IsBeginner) {
				uiPlay.StartTimer(player, Constants.ACTION_TIME_FOR_BEGINNER);
			}else{
				uiPlay.StartTimer(player, Constants.ACTION_TIME);
			}

			if (player.IsMine)
			{
				player.ActionAfterMoveChanceCard(askUseChanceCard.chanceCardID);
			}
			else
			{
				player.ShowStatus(NJGLocalization.Get("ui_player_status_chance_card"));
				MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
			}
		}
	}

	#endregion Skill

	#region End Turn

	/// <summary>
	/// Only other players have a status bubble to hide. Every player ends its turn.
	/// </summary>
	public void EndTurn(sOnSimplePlayerSlot onSimplePlayerSlot)
	{
		Player player = GetPlayerBySlot(onSimplePlayerSlot.playerSlot);
		if (player == null)
		{
			return;
		}

		if (!player.IsMine)
		{
			player.HideStatus();
		}
		player.EndTurn();
	}

	#endregion End Turn

	/// <summary>
	/// A change of 0 unlocks at once. A negative change plays a payment to the system and a
	/// positive one a payment from the system, with the signed amount (for example -500 goes to
	/// StartPayToSystem). EndCollect unlocks 1 s later.
	/// </summary>
	public void UpdateCoin(int playerSlot, long changeCoin, long repairMoney)
	{
		Player player = GetPlayerBySlot(playerSlot);
		if (player == null)
		{
			return;
		}

		if (changeCoin == 0) {
			MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
			return;
		}

		if (changeCoin < 0) {
			MonoSingleton<PlayDirector>.Instance.StartPayToSystem(GetPlayerListIndex(playerSlot), changeCoin);
		}else if (changeCoin > 0) {
			MonoSingleton<PlayDirector>.Instance.StartPayFromSystem(GetPlayerListIndex(playerSlot), changeCoin);
		}

		Invoke("EndCollect", 1.0f);
	}

	/// <summary>
	/// Called only by name through Invoke. It ends any running skill without the completion flag,
	/// clears TargetPlayer in that case, and unlocks.
	/// </summary>
	private void EndCollect() {
		if (UsingSkillPlayer != null) {
			UsingSkillPlayer.EndUseSkill(false);
			TargetPlayer = null;
		}

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	#region Common Buff


	/// <summary>
	/// Every player, the owner included, records the stealth pawn.
	/// </summary>
	public void AddStealthPawnToAllPlayer(Pawn pawn) {
		for (int i = 0; i < listPlayer.Count; i++) {
			listPlayer[i].AddStealthPawn(pawn);
		}
	}

	public void DeleteStealthPawnToAllPlayer(Pawn pawn) {
		for (int i = 0; i < listPlayer.Count; i++) {
			listPlayer[i].DeleteStealthPawn(pawn);
		}
	}

	/// <summary>
	/// Runs Vision for every player on the team and does nothing when the team is empty.
	/// </summary>
	public void Vision(int teamIndex)
	{
		List<Player> list = GetMyTeamPlayers(teamIndex);
		if (list == null || list.Count <= 0)
		{
			return;
		}

		for (int i = 0; i < list.Count; i++)
		{
			list[i].Vision();
		}
	}

	/// <summary>
	/// An install flag together with a node ID of 0 or more places a mine. Otherwise the node is
	/// cleared through Demining. Spring and flypaper follow the same pattern.
	/// </summary>
	public void InstallMine(sOnGAMineInstall onGAMineInstall)
	{
		uiPlay.SetMsg(string.Empty, 0);

		if (onGAMineInstall.install && onGAMineInstall.nodeId > -1)
		{
			MonoSingleton<Board>.Instance.InstallMine(onGAMineInstall.nodeId);
		}
		else
		{
			Demining(onGAMineInstall.nodeId);
		}

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	public void InstallSpring(sOnGASpringInstall onGASpringInstall)
	{
		uiPlay.SetMsg(string.Empty, 0);

		if (onGASpringInstall.install && onGASpringInstall.nodeId > -1)
		{
			MonoSingleton<Board>.Instance.InstallSpring(onGASpringInstall.nodeId);
		}
		else
		{
			Demining(onGASpringInstall.nodeId);
		}

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	public void InstallFlypaper(sOnGAFlypaperInstall onGAFlypaperInstall)
	{
		uiPlay.SetMsg(string.Empty, 0);

		if (onGAFlypaperInstall.install && onGAFlypaperInstall.nodeId > -1)
		{
			MonoSingleton<Board>.Instance.InstallFlypaper(onGAFlypaperInstall.nodeId);
		}
		else
		{
			Demining(onGAFlypaperInstall.nodeId);
		}

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	/// <summary>
	/// Ignores unknown nodes. Otherwise it hides all node highlights, clears the node's object and
	/// the finger hint, and unlocks.
	/// </summary>
	private void Demining(int nodeId)
	{
		Node node = MonoSingleton<Board>.Instance.GetNodeById(nodeId);
		if (node == null)
		{
			return;
		}

		MonoSingleton<Board>.Instance.HideAllNode(true);
		node.Demining();

		uiPlay.HideFinger();
		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	#endregion Common Buff

	#region Player Buff

	/// <summary>
	/// Resets the cooldowns and unlocks. Nothing happens for an unknown slot.
	/// </summary>
	public void ResetSkillCoolTime(sOnGAPlayerResetSkillCoolTime onGAResetSkillCoolTime)
	{
		Player player = GetPlayerBySlot(onGAResetSkillCoolTime.playerSlot);
		if (player == null)
		{
			return;
		}

		player.ResetSkillCoolTime();
		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	#endregion Player Buff

	#region Pawn Buff

	/// <summary>
	/// Handles four pawn buff types. Any other bufType is ignored.
	/// </summary>
	public void SetPawnBuf(sOnGASetPawnBuf onGASetPawnBuf)
	{
		Carriage carriage = GetCarriage(onGASetPawnBuf.carriageIndex);
		if (carriage == null)
		{
			return;
		}

		switch ((ePawnBufType)onGASetPawnBuf.bufType)
		{
			case ePawnBufType.StealthRemainTurn:
				SetStealth(carriage, onGASetPawnBuf.bufValue);
				break;
			case ePawnBufType.NoMovementRemainTurn:
				SetNoMovement(carriage, onGASetPawnBuf.bufValue);
				break;
		case ePawnBufType.DefenceACSRemainTurn:
			SetDefenceACS(carriage, onGASetPawnBuf.bufValue);
			break;
		case ePawnBufType.DefenceAttackCount:
			SetDefenceAttack(carriage, onGASetPawnBuf.bufValue);
			break;
		}
	}

	/// <summary>
	/// The player is found through the owner of the carriage's origin pawn, and stealth is set on
	/// that pawn's index.
	/// </summary>
	private void SetStealth(Carriage carriage, int value)
	{
		Player player = GetPlayerBySlot(carriage.OriginMainPawn.Owner.Slot);
		if (player == null)
		{
			return;
		}

		player.SetStealthPawn(carriage.OriginMainPawn.Index, value);

		ActiveBgDark(false);

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	/// <summary>
	/// A positive value sets that many no-move turns with UsingSkillPawn as the source. Zero or
	/// less ends the effect for the whole carriage. This path does not unlock the server.
	/// </summary>
	private void SetNoMovement(Carriage carriage, int value)
	{
		if (value > 0)
		{
			carriage.OriginMainPawn.SetNoMovement(value, value <= 0 ? null : UsingSkillPawn);
		}
		else
		{
			carriage.EndNoMovement();
		}

		ActiveBgDark(false);
	}

	/// <summary>
	/// Zero or less ends the owner's invincibility. A positive value sets the defence turns on the
	/// main pawn.
	/// </summary>
	private void SetDefenceACS(Carriage carriage, int value)
	{
		if (value <= 0)
		{
			carriage.MainPawn.Owner.EndInvincible();
		}
		else
		{
			carriage.MainPawn.SetDefenceACS(value);
		}

		ActiveBgDark(false);

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	/// <summary>
	/// Zero or less ends the owner's attack defence. A positive value sets the count on the main
	/// pawn.
	/// </summary>
	private void SetDefenceAttack(Carriage carriage, int value)
	{
		if (value <= 0)
		{
			carriage.MainPawn.Owner.EndDefenceAttack();
		}
		else
		{
			carriage.MainPawn.SetDefenceAttack(value);
		}

		ActiveBgDark(false);

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	#endregion Pawn Buff

	#region Player Buff

	/// <summary>
	/// The dice buff type stores bufValue as a dice buff kind. Other types go to the switch;
	/// SubManaPerDiceMove and unlisted types do nothing.
	/// </summary>
	public void SetPlayerBuf(sOnGASetPlayerBuf onGASetPlayerBuf)
	{
		Player player = GetPlayerBySlot(onGASetPlayerBuf.playerSlot);
		if (player == null)
		{
			return;
		}

		if (onGASetPlayerBuf.playerBufType == (int)ePlayerBufType.DiceBufType) {
			player.SetItemCardDiceBufType((ePlayerDiceBufType)onGASetPlayerBuf.bufValue);
		}else{
			switch ((ePlayerBufType)onGASetPlayerBuf.playerBufType)
			{
				case ePlayerBufType.DiceCurseRemainTurn:
					SetDiceCurse(player, onGASetPlayerBuf.bufValue);
					break;
				case ePlayerBufType.NoUseSkillRemainTurn:
					SetNoUseSkill(player, onGASetPlayerBuf.bufValue);
					break;
				case ePlayerBufType.GetManaPerKill:
					// Any positive bufValue turns mana-per-kill on; zero or less turns it off.
					player.SetAddManaPerAttack(onGASetPlayerBuf.bufValue > 0 ? true : false);
					break;
				case ePlayerBufType.SkipMove:
					SkipMove(player, onGASetPlayerBuf.defence);
					break;
				case ePlayerBufType.SubManaPerDiceMove:
					break;
			}
		}
	}

	/// <summary>
	/// Applies the curse, ends any running skill without the completion flag, and unlocks.
	/// </summary>
	private void SetDiceCurse(Player player, int value)
	{
		player.SetDiceCurse(value);

		if (UsingSkillPlayer != null) {
			UsingSkillPlayer.EndUseSkill(false);
		}

		ActiveBgDark(false);

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	private void SetNoUseSkill(Player player, int value)
	{
		ActiveBgDark(false);

		player.SetNoUseSkill(value);

		if (UsingSkillPlayer != null) {
			UsingSkillPlayer.EndUseSkill(false);
		}

        MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	/// <summary>
	/// When defended, it plays the defence effect on the current pawn and unlocks. Otherwise the
	/// player skips the turn and this method does not unlock.
	/// </summary>
	private void SkipMove(Player player, bool defence)
	{
		if (defence)
		{
			MonoSingleton<EffectMgr>.Instance.Play("AutoDefence", player.CurrentPawn.GetCenterPos());
			MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
		}
		else
		{
			player.SkipTurn();
		}
	}

	#endregion Player Buff

	public void SetBigWin(int playerSlot, float bigWin)
	{
		Player player = GetPlayerBySlot(playerSlot);
		if (player == null)
		{
			return;
		}

		player.UIShowBigWin();

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	/// <summary>
	/// Swaps the stacks on two nodes. A negative myCarriageIndex means nothing moves and only
	/// unlocks. Each pawn on the target node moves to the skill user's spot, and each of the user's
	/// pawns moves to the target's spot. The skill ends 1 s plus POSITION_CHANGE_DURATION later.
	/// </summary>
	public void PositionChange(sOnGAPositionChange onGAPositionChange)
	{
		ActiveBgDark(false);

		AttackType = eAttackType.PositionChange;

		if (onGAPositionChange.myCarriageIndex < 0)
		{
			MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
			return;
		}

		Carriage myCarriage = GetCarriage(onGAPositionChange.myCarriageIndex);
		if (myCarriage == null)
		{
			return;
		}

		string skill1Effect = myCarriage.MainPawn.Param.SkillMoveStart;
		string skill2Effect = myCarriage.MainPawn.Param.SkillMoveEnd;

		string target1Effect = myCarriage.MainPawn.Param.SkillTargetStart;
		string target2Effect = myCarriage.MainPawn.Param.SkillTargetEnd;

		List<Pawn> myPawnOnNode = myCarriage.OriginMainPawn.GetAllPawnOnCurNode();
		if (myPawnOnNode == null || myPawnOnNode.Count <= 0)
		{
			return;
		}
		// Both positions are stored before any pawn moves, so each group goes to the other's
		// original place and not to a spot that has already changed.
		Pawn.sPositionData mySPositionData = new Pawn.sPositionData(myCarriage.OriginMainPawn);

		Carriage targetCarriage = GetCarriage(onGAPositionChange.carriageIndex);
		if (targetCarriage == null)
		{
			return;
		}
		listTargetPawn = targetCarriage.OriginMainPawn.GetAllPawnOnCurNode();
		Pawn.sPositionData targetSPositionData = new Pawn.sPositionData(targetCarriage.OriginMainPawn);

		bool first = false;

		for (int i = 0; i < listTargetPawn.Count; i++)
		{
			Player player = GetPlayerBySlot(listTargetPawn[i].Owner.Slot);
			if (player == null)
			{
				continue;
			}

			// Each pawn is resolved through its owner and its carriage's main pawn index, so all
			// pawns sharing a carriage map to that carriage's main pawn.
			Pawn pawn = player.GetPawn(listTargetPawn[i].MyCarriage.MainPawn.Index);
			if (pawn == null)
			{
				continue;
			}

			// The start effect and the first flag go with list position 0. If that entry is
			// skipped, no pawn in this group gets them.
			if (i == 0)
			{
				MonoSingleton<EffectMgr>.Instance.Play(target1Effect, pawn.GetFootPos());
				first = true;
			}
			else
			{
				first = false;
			}

			pawn.PositionChange(mySPositionData, first, target2Effect);

		}

		first = false;
		for (int i = 0; i < myPawnOnNode.Count; i++)
		{
			Player player = GetPlayerBySlot(myPawnOnNode[i].Owner.Slot);
			if (player == null)
			{
				continue;
			}

			Pawn pawn = player.GetPawn(myPawnOnNode[i].MyCarriage.MainPawn.Index);
			if (pawn == null)
			{
				continue;
			}

			if (i == 0)
			{
				MonoSingleton<EffectMgr>.Instance.Play(skill1Effect, pawn.GetFootPos());
				first = true;
			}
			else
			{
				first = false;
			}

			pawn.PositionChange(targetSPositionData, first, skill2Effect);
		}


		// One second is added on top of the swap duration before EndUseSkill(true).
		StartCoroutine(DelayEndUseSkill(1.0f + Constants.POSITION_CHANGE_DURATION, myCarriage.MainPlayer));
	}

	/// <summary>
	/// Public helper that unlocks the server after the given delay.
	/// </summary>
	public IEnumerator DelayUnlock(float delay)
	{
		yield return new WaitForSeconds(delay);

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	/// <summary>
	/// Ends the skill with the completion flag after the wait.
	/// </summary>
	private IEnumerator DelayEndUseSkill(float delay, Player endSkillPlayer)
	{
		yield return new WaitForSeconds(delay);

		endSkillPlayer.EndUseSkill(true);
	}

	#region DulDul!! Card

	/// <summary>
	/// Shows the kept card in its slot on the player's UI, then unlocks.
	/// </summary>
	public void SetKeepBuf(sOnGAPlayerSetKeepBuf onGAPlayerSetKeepBuf)
	{
		Player player = GetPlayerBySlot(onGAPlayerSetKeepBuf.playerSlot);
		if (player == null)
		{
			return;
		}

		player.UIShowKeepCard(onGAPlayerSetKeepBuf.keepBufSlot, onGAPlayerSetKeepBuf.keepBuf);

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	/// <summary>
	/// The array is indexed by player slot, and an entry above -1 is the keep slot that player is
	/// asked about. For example, {-1, 1} asks only slot 1 about keep slot 1. Each asked player gets
	/// a timer. If none of them is local, the server is unlocked here.
	/// </summary>
	public void AskUseKeepBuf(sAskUseKeepBufSlot askUseKeepBuf)
	{
		bool mineAsk = false;
		for (int i = 0; i < askUseKeepBuf.askUseKeepBufSlot.Length; i++ )
		{
			int bufSlot = askUseKeepBuf.askUseKeepBufSlot[i];
			if (bufSlot > -1)
			{
				Player player = GetPlayerBySlot(i);
				if (player == null)
				{
					return;
				}

				if (MonoSingleton<GameMgr>.Instance.IsBeginner) {
					uiPlay.StartTimer(player, Constants.ACTION_TIME_FOR_BEGINNER);
				}else{
					uiPlay.StartTimer(player, Constants.ACTION_TIME);
				}

				if (player.IsMine)
				{
					player.AskUseKeepBuf(bufSlot, askUseKeepBuf.askUseKeepBufIndex);
					mineAsk = true;
				}
			}
		}

		if (!mineAsk)
		{
			MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
		}
	}

	/// <summary>
	/// Keep slot 1 plays an evade effect on the main pawn. Keep slot 0 and other values show
	/// nothing here.
	/// </summary>
	public void OnUseKeepBuf(int keepBufSlot, Carriage carriage)
	{
		if (keepBufSlot == 0) // 주사위 카드
		{
		}
		else if (keepBufSlot == 1) // 회피 카드
		{
			MonoSingleton<EffectMgr>.Instance.Play("Evade", carriage.MainPawn.GetCenterPos());
		}
	}

	/// <summary>
	/// The pawn is looked up on currentPlayer, not on the carriage's owner. Infantry attack
	/// variants lock the server except for further move-skill messages, and then the main pawn
	/// jumps with the skill flag and the skill user as source.
	/// </summary>
	public void OnUseMoveSkill(sOnGAMoveSkill onGAMoveSkill)
	{
		ActiveBgDark(false);

		Carriage carriage = GetCarriage(onGAMoveSkill.carriageIndex);
		if (carriage == null)
		{
			return;
		}

		Pawn movingSkillPawn = currentPlayer.GetPawn(onGAMoveSkill.pawnSlot);
		if (movingSkillPawn == null)
		{
			return;
		}

		// movingSkillPawn.Owner == 당시 턴 오너와 같지 않을 수 있다.
		if (onGAMoveSkill.skillIndex == (int)eSkillType.RangedAttackInfantry || onGAMoveSkill.skillIndex == (int)eSkillType.LeapAttackInfantry || onGAMoveSkill.skillIndex == (int)eSkillType.ScopeAttackInfantry)
		{
			MonoSingleton<ServerProxyMgr>.Instance.GameServerLockExcept(eNetMessageID.MSG_BS_ON_GA_CARRIAGE_MOVE_SKILL);
		}

		carriage.MainPawn.JumpToNode(onGAMoveSkill.nodeId, true, UsingSkillPawn);
	}

	/// <summary>
	/// Jumps the origin pawn to the spring's target node with the skill flag off.
	/// </summary>
	public void OnMoveSpring(sOnGAMoveSpring onGAMoveSpring)
	{
		ActiveBgDark(false);

		Carriage carriage = GetCarriage(onGAMoveSpring.carriageIndex);
		if (carriage == null)
		{
			return;
		}

		carriage.OriginMainPawn.JumpToNode(onGAMoveSpring.nodeId, false);
	}

	/// <summary>
	/// Unlocks right after the carriage is created, without waiting for the jump.
	/// </summary>
	public void OnMoveSeparate(sOnGAMoveSeparate onGAMoveSeparate)
	{
		CreateCarriage(onGAMoveSeparate);

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	/// <summary>
	/// The added pawn joins the carriage's origin pawn, and the owner's panel is refreshed.
	/// </summary>
	public void OnUseAddPawn(sOnGAAddPawn onGAAddPawn)
	{
		Player player = GetPlayerBySlot(onGAAddPawn.playerSlot);
		if (player == null)
		{
			return;
		}

		Pawn pawn = player.GetPawn(onGAAddPawn.pawnIndex);
		if (pawn == null)
		{
			return;
		}

		Carriage carriage = GetCarriage(onGAAddPawn.carriageIndex);
		if (carriage == null)
		{
			return;
		}

		carriage.OriginMainPawn.AddPawn(pawn);

		player.GetUIPlayerInfo().UpdatePlayerInfo(false, false, false);
	}

	#endregion DulDul!! Card

	#region Skill

	/// <summary>
	/// Pauses the timer, makes the casting pawn the carriage's main pawn, zooms in on it and plays
	/// the cast toward the requested target. The main pawn and its owner are recorded as the
	/// current skill user for later buff and mana handlers.
	/// </summary>
	public void PlayUseSkillEffect(sOnUseSkill onUseSkill)
	{
		Player player = GetPlayerBySlot(onUseSkill.playerSlot);
		if (player == null)
		{
			return;
		}

		Pawn pawn = player.GetPawn(onUseSkill.reqUseSkill.pawnSlot);
		if (pawn == null)
		{
			return;
		}

		uiPlay.PauseTimer();

		ActiveBgDark(false);

		pawn.MyCarriage.ChangeMainPawn(pawn);

		MonoSingleton<CameraController>.Instance.ZoomIn(pawn.MyCarriage.MainPawn, true);
		
		pawn.MyCarriage.MainPawn.PlayUseSkillAni(onUseSkill.reqUseSkill.targetPlayerSlot, onUseSkill.reqUseSkill.targetPawnSlot);

		SetAllPawnTransparent(false, null);

		UsingSkillPlayer = pawn.MyCarriage.MainPawn.Owner;
		UsingSkillPawn = pawn.MyCarriage.MainPawn;
	}

		/// <summary>
		/// Hides the card for a relayed message. Nothing happens for an unknown slot.
		/// </summary>
		public void HideChanceCard(sOnClientRelay onClientRelay)
	{
		Player player = GetPlayerBySlot(onClientRelay.playerSlot);
		if (player == null)
		{
			return;
		}

		player.HideChanceCard();
	}

	// 껐다켰을 경우 playerSlot -1이 아닌데, 프로토콜이 맞지 않아서 찾을 수 없음.
	public void HideChanceCard(sbyte playerSlot)
	{
		// An unknown slot skips only the status and timer. Transparency and the chance-card UI are
		// cleared either way.
		Player player = GetPlayerBySlot(playerSlot);
		if (player != null) {
			if (!player.IsMine) {
				player.HideStatus();
			}
			uiPlay.StopTimer();
		}

		SetAllPawnTransparent(false, null);

		uiPlay.HideChanceCard();
	}

	public void ShowSpeech(sOnClientRelay onClientRelay)
	{
		Player player = GetPlayerBySlot(onClientRelay.playerSlot);
		if (player == null)
		{
			return;
		}
		player.ShowSpeech(onClientRelay.reqClientRelay.msg);
	}
	/// <summary>
	/// Relayed from the casting client: the chosen pawn becomes its carriage's main pawn here too,
	/// and other players show a skill status.
	/// </summary>
	public void UsingSkill(sOnClientRelay onClientRelay)
	{
		Player player = GetPlayerBySlot(onClientRelay.playerSlot);
		if (player == null)
		{
			return;
		}

		Pawn pawn = player.GetPawn(onClientRelay.reqClientRelay.pawnIndex);
		if (pawn == null)
		{
			return;
		}

		pawn.MyCarriage.ChangeMainPawn(pawn);

		if (!player.IsMine)
		{
			player.ShowStatus(NJGLocalization.Get("ui_player_stauts_skill"));
		}
	}

	public Vector3 GetAnte3DPos()
	{
		return uiPlay.GetAnte3DPos();
	}

	public Vector3 GetMana3DPos()
	{
		return uiPlay.GetMana3DPos();
	}

	#endregion

	#region End Game

	/// <summary>
	/// Disables the UI root, then for each player clears transparency and selection effects. Only
	/// active pawns that are on a node or complete play Win(true) or Lose, depending on whether
	/// their player is on winTeam. The outro starts afterwards.
	/// </summary>
	public void EndGame(sOnEndGame onEndGame)
	{
		MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);

		for (int i = 0; i < MonoSingleton<GameMgr>.Instance.GetPlayerCount(); i++) {
			Player player = GetPlayerByIndex(i);

			player.SetAllPawnTransparent(false, null);
			player.StopEffSelect();

			bool win = false;
			// This local list shadows the field and holds only the winning team's players.
			List<Player> listPlayer = MonoSingleton<BasePlayScene>.Instance.GetMyTeamPlayers(onEndGame.winTeam);
			if (listPlayer != null) {
				win = listPlayer.Contains(player);
			}

			for (int j = 0; j < player.ListPawn.Count; j++) {
				if (!player.ListPawn[j].IsActive()) {
					continue;
				}

				if (!player.ListPawn[j].IsOnNode() && player.ListPawn[j].State != Pawn.eState.Complete) {
					continue;
				}

				if (win) {
					player.ListPawn[j].Win(true);
				}else{
					player.ListPawn[j].Lose();
				}
			}
		}

		StartCoroutine(IEOutro(onEndGame));
	}

	/// <summary>
	/// Waits until the result screen is up, then resets every player's pawns and zooms the camera
	/// out.
	/// </summary>
	private IEnumerator IEOutro(sOnEndGame onEndGame)
	{
		yield return StartCoroutine(ShowBattleEnd(onEndGame));

		for (int i = 0; i < MonoSingleton<GameMgr>.Instance.GetPlayerCount(); i++) {
			RoomPlayer rPlayer = MonoSingleton<GameMgr>.Instance.GetPlayer(i);
			Player player = GetPlayerBySlot(rPlayer.slot);
			player.StopEffSelect();
			player.ResetAllPawn();
		}

		MonoSingleton<CameraController>.Instance.ZoomOutro(Constants.END_GAME_ZOOM_DURATION);
	}

	/// <summary>
	/// Shows the end banner for SHOW_BATTLE_END_TIME, clears the chance boxes and nodes, then shows
	/// the result.
	/// </summary>
	private IEnumerator ShowBattleEnd(sOnEndGame onEndGame)
	{
		uiPlay.ShowBattleEnd(true);
		
		yield return new WaitForSeconds(Constants.SHOW_BATTLE_END_TIME);
		
		chanceCardBoxMgr.Reset();
		
		MonoSingleton<Board>.Instance.ResetAllNode();
		
		ShowResult(onEndGame);
	}
	
	/// <summary>
	/// Closes an open player-detail view first so PushUI stacks the result on the play UI. If the
	/// result UI cannot be pushed, the play UI stays visible and the log is not uploaded.
	/// </summary>
	private void ShowResult(sOnEndGame onEndGame)
	{
		// 플레이어 상세 정보 보기가 열려있다면 닫기.
		if (MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIPlayerDetailInfo>() != null)
		{
			MonoSingleton<UIMgr>.Instance.PopUI();
		}

		uiPlay.ShowBattleEnd(false);

		bEndGame = true;
		uiResult = MonoSingleton<UIMgr>.Instance.PushUI<UIPlayResult_2>("Result", "Prefab/UI/Scene/Play/UIPlayResult_2.prefab");
		if (uiResult == null)
		{
			return;
		}
		uiPlay.gameObject.SetActive(false);
		uiResult.SetShow(onEndGame);
		
		//로컬리플레이기능
		MonoSingleton<LocalRePlay>.Instance.UploadLog( true );
	}

	#endregion End Game

	public Player GetCurrentPlayer()
	{
		return currentPlayer;
	}

	public UIPlay GetUIPlay()
	{
		return uiPlay;
	}

	#region re-entry

	/// <summary>
	/// 재입장
	/// </summary>
	public void ReEnterGame(sBattleInfo battleInfo, sCarriageInfo[] carriageInfos, sVisionInfo[] visionInfos, sbyte[] mineOnNodeIds, sbyte[] springOnNodeIds, sbyte[] chanceCardNodeIds, int[] chanceCardIds, GameServerProxy.sFlypaperInfo[] flypaperInfos, sReEnterPlayerInfo[] playerInfos)
	{
		// Kills every running DOTween tween so no animation from before the reconnect moves
		// objects during the rebuild.
		DOTween.Clear();
		MonoSingleton<UIMgr>.Instance.ClosePopupImmediate();

		ActiveBgDark(false);
		uiPlay.SkipIntro();

		uiPlay.HideChanceCard();
		uiPlay.HideItemCardPanels();
		MonoSingleton<CameraController>.Instance.ResetPos();

		MonoSingleton<Board>.Instance.ResetAllNode();

		for (int i = 0, count = listPlayer.Count; i < count; i++) {
			listPlayer[i].ResetPlayer();
		}

		// Restores the ante in both this scene and GameMgr, then the round number shown in the UI.
		MonoSingleton<GameMgr>.Instance.Ante = ante = battleInfo.ante;

		gameTurnCount = battleInfo.gameTurn;

		uiPlay.SetAnte();

		uiPlay.SetGameTurn(battleInfo.gameTurn);

		// Cleared before rebuilding, because the snapshot overload of CreateCarriage does not
		// check for duplicates.
		listCarriage.Clear();

		for (int i = 0; i < carriageInfos.Length; i++)
		{
			CreateCarriage(carriageInfos[i]);
		}

		for (int i = 0; i < visionInfos.Length; i++)
		{
			Vision(visionInfos[i].visionTeam);
		}

		// Mines, springs and flypapers are placed again node by node from the snapshot.
		for (int i = 0; i < mineOnNodeIds.Length; i++)
		{
			MonoSingleton<Board>.Instance.InstallMine(mineOnNodeIds[i]);
		}

		for (int i = 0; i < springOnNodeIds.Length; i++)
		{
			MonoSingleton<Board>.Instance.InstallSpring(springOnNodeIds[i]);
		}

		for (int i = 0; i < flypaperInfos.Length; i++)
		{
			for (int j = 0; j < flypaperInfos[i].flypaperOnNodeIds.Length; j++)
			{
				MonoSingleton<Board>.Instance.InstallFlypaper(flypaperInfos[i].flypaperOnNodeIds[j]);
			}
		}

		dicChanceCardBox.Clear();
		// Every pooled box is returned and the manager is reset before the snapshot's boxes are
		// shown again. chanceCardNodeIds and chanceCardIds are paired by position and need the
		// same length.
		poolChanceCardBox.ReturnAllObjs("ChanceCardBox");

		chanceCardBoxMgr.Reset();
		for (int i = 0; i < chanceCardNodeIds.Length; i++)
		{
			ShowChanceCardBox(chanceCardNodeIds[i], chanceCardIds[i]);
		}

		// Aligned with playerInfos. An entry for a player that was not found stays 0, not -1, so
		// it counts as chosen.
		int[] orderingCards = new int[playerInfos.Length];

		for (int i = 0; i < playerInfos.Length; i++)
		{
			Player player = GetPlayerBySlot(playerInfos[i].roomPlayer.slot);
			if (player == null)
			{
				continue;
			}

			if (battleInfo.currentPlayerSlot == player.Slot)
			{
				currentPlayer = player;

				// The pending attack pawn is restored only when the snapshot's current player made
				// that attack and a pawn slot is given.
				if (battleInfo.succeededAttackPlayerSlot != -1 && battleInfo.currentPlayerSlot == battleInfo.succeededAttackPlayerSlot && battleInfo.succeededAttackPawnSlot != -1) {
					currentPlayer.succeededAttackPawn = currentPlayer.GetPawn(battleInfo.succeededAttackPawnSlot);
				}
			}

			// Loading end is reported again if the server saw the local client as still loading.
			if (player.Slot == MonoSingleton<GameMgr>.Instance.MySlot && playerInfos[i].loadingEnd == false)
			{
				MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqEndLoading();
			}

			orderingCards[i] = playerInfos[i].selectOrderingCardPos;

			player.SetInfo(battleInfo, playerInfos[i].battlePlayer, playerInfos[i].completePawn, playerInfos[i].skillCoolTime, playerInfos[i].itemCardIds);
		}

		uiPlay.ShowWaiting(false);

		// Any -1 entry means selection is still open. For example, {2, -1, 0} shows the cards and
		// replays the chosen positions 2 and 0.
		bool end = true;
		for (int i = 0; i < orderingCards.Length; i++)
		{
			if (orderingCards[i] == -1)
			{
				end = false;
				break;
			}
		}

		if (end)
		{
			uiPlay.EndOrderingCard();
		}
		else
		{
			uiPlay.ShowOrderingCards();

			for (int i = 0; i < orderingCards.Length; i++)
			{
				if (orderingCards[i] > -1)
				{
					sOnSelectOrderingCard onSelectOrderingCard;
					onSelectOrderingCard.playerSlot = playerInfos[i].roomPlayer.slot;
					onSelectOrderingCard.cardSlot = (sbyte)orderingCards[i];
					// The lead card is marked by comparing the card position with firstPlayerSlot.
					if (orderingCards[i] == battleInfo.firstPlayerSlot)
					{
						onSelectOrderingCard.leadCard = true;
					}
					else
					{
						onSelectOrderingCard.leadCard = false;
					}
					OnSelectOrderingCard(onSelectOrderingCard);
				}
			}
		}

		UpdateRanking();

		MonoSingleton<PlayDirector>.Instance.EffManaHideAll();

		MonoSingleton<GameMgr>.Instance.ReEnterInGame = false;

		// 재접속으로 들어온 루틴으로 재진입처리 되기 전에, 서버에 응답이 올 수 있다. 예를 들어 "MSG_BS_ON_AFTER_ACTION_CHANCE_CARD".
		// 재접속이 완료 됐음을 알린다.

		StartCoroutine( UnlockNextFrame() );
	}

	/// <summary>
	/// The unlock waits one frame end, so anything queued while rebuilding runs against the
	/// finished state.
	/// </summary>
	private IEnumerator UnlockNextFrame()
	{
		yield return new WaitForEndOfFrame();

		MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
	}

	private void CreateCarriage(sCarriageInfo carriageInfo)
	{
		Carriage carriage = new Carriage(carriageInfo);
		listCarriage.Add(carriage);
	}

	#endregion

	#region Ranking

	/// <summary>
	/// Sorts a copy by descending score, so listPlayer keeps its order and its index mapping.
	/// List.Sort is not stable, so for scores 30, 50, 50 the two 50s get ranks 1 and 2 in no fixed
	/// order and 30 gets rank 3.
	/// </summary>
	public void UpdateRanking()
	{
		List<Player> copyList = new List<Player>();
		copyList.AddRange(listPlayer);
		copyList.Sort((Player p1, Player p2) => {
			return p2.Score.CompareTo(p1.Score);
		});
		for (int i = 0; i < copyList.Count; i++) {
			copyList[i].SetRanking(i + 1);
		}
	}

	#endregion Ranking

	#region Misc.

	public void StopUIPlayTimer()
	{
		uiPlay.StopTimer();
	}

	#region Chance Card Box

	/// <summary>
	/// Shows the item on the node and plays the appear effect at the node's local position.
	/// </summary>
	public void ShowChanceCardBox(int nodeId, int chanceCardId)
	{
		chanceCardBoxMgr.ShowItem(chanceCardId, nodeId);

		MonoSingleton<EffectMgr>.Instance.Play("ShowChanceCardItem", MonoSingleton<Board>.Instance.GetNodeById(nodeId).transform.localPosition);
	}

	/// <summary>
	/// Zooms out, then lets the manager run its end animation. The manager hands the box object
	/// back through the private overload.
	/// </summary>
	public void EndChanceCard(sOnGAChanceCardInstall onGAChanceCardInstall)
	{
		MonoSingleton<CameraController>.Instance.ZoomOut();

		chanceCardBoxMgr.End(EndChanceCard, onGAChanceCardInstall);
	}

	/// <summary>
	/// Callback from the box manager: drops the node's entry, returns the box to the pool and shows
	/// the card to the current player.
	/// </summary>
	void EndChanceCard(sOnGAChanceCardInstall onGAChanceCardInstall, GameObject chanceCardBox)
	{
		dicChanceCardBox.Remove(onGAChanceCardInstall.boardNodeID);

		poolChanceCardBox.Return(chanceCardBox);

		currentPlayer.ShowChanceCard(onGAChanceCardInstall.chanceCardID);
	}

	#endregion Chance Card Box


	/// <summary>
	/// 폰 투명도 적용 (스킬 적용 가능 폰 확인 시에만 사용)
	/// </summary>
	/// <param name="transparent"></param>
	/// <param name="exceptPawn"></param>
	public void SetAllPawnTransparent(bool transparent, Pawn exceptPawn)
	{
		for (int i = 0; i < listPlayer.Count; i++)
		{
			listPlayer[i].SetAllPawnTransparent(transparent, exceptPawn);
		}
	}

	/// <summary>
	/// If the last pawn has arrived, the arrival coroutine plays. Otherwise the server is unlocked
	/// here.
	/// </summary>
	public void OnDiceEnd(sOnDiceEnd onDiceEnd)
	{
		Player player = GetPlayerBySlot(onDiceEnd.playerSlot);
		if (player.IsArriveLastPawn(true))
		{
			StartCoroutine( player.PlayArriveLastPawn());
		}
		else
		{
			MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
		}
	}

	/// <summary>
	/// Returns the manager's map of boxes currently shown.
	/// </summary>
	public Dictionary<int, ChanceCardBox> GetShowChanceCardBox()
	{
		return chanceCardBoxMgr.GetShowObject;
	}

	public void AddItemCard(sOnGAPlayerAddItemCard onGAPlayerAddItemCard)
	{
		Player player = GetPlayerBySlot(onGAPlayerAddItemCard.playerSlot);
		if (player == null)
		{
			return;
		}

		player.AddItemCard(onGAPlayerAddItemCard.itemCards);
	}

	public void DiscardItemCard(sOnDiscardItemCard onDiscardItemCard)
	{
		Player player = GetPlayerBySlot(onDiscardItemCard.playerSlot);
		if (player == null)
		{
			return;
		}

		player.DiscardItemCard(onDiscardItemCard.reqDiscardItemCard.itemCardId);
	}

	/// <summary>
	/// The used card is removed from the hand before the player's use effect ends.
	/// </summary>
	public void OnUseItemCard(sOnUseItemCard onUseItemCard)
	{
		Player player = GetPlayerBySlot(onUseItemCard.playerSlot);
		if (player == null)
		{
			return;
		}

		player.DiscardItemCard(onUseItemCard.reqUseItemCard.itemCardId);
		player.EndUseItemCard(onUseItemCard.reqUseItemCard.itemCardId);
	}

	#endregion Misc.
	}
	// end class BasePlayScene
}
// end namespace DiceClient
