/*
 * Shows what a character or dice card gains on its next level. For the card in itemData it
 * computes team status at the target level and at the level below, then fills a fixed pool of
 * status rows with only the stats that differ. Set stores the card and a completion callback and
 * runs OnInit, which draws the card and hands off by goods type to SetCharaStatus or
 * SetDiceStatus. Both fill rows in a fixed order, taking the next unused row from lUIStatus, then
 * hide leftover rows and reposition the grid. When the popup finishes hiding, level-up effects
 * return to the pool, the window is popped and the callback runs.
 */
using UnityEngine;
using DiceClient;

namespace DiceClient
{
	public class UICardLevelUpWindow : UIDialog {
		
		/// <summary>
		/// Card preview drawn at slot index 0 with the card being levelled.
		/// </summary>
		public UIEquipCardItem uiEquipCard;

		public UIGrid gridStatus;
		/// <summary>
		/// Fixed pool of status rows. Its length caps how many changed stats can be shown, and
		/// every block checks the row count first, so stats past that cap are dropped.
		/// </summary>
		public UIPlayerDetailStatusItem[] lUIStatus;

		/// <summary>
		/// Card whose ID and type select the table entry; it must be set before OnInit runs, which
		/// Set ensures.
		/// </summary>
		public UICardItemData itemData;
		/// <summary>
		/// Completion callback supplied through Set; it is invoked last in OnFinishedPopupHide and
		/// may be null.
		/// </summary>
		public CallBack finishe;

		public GameObject levelupEffectPos;
		/// <summary>
		/// The data is stored before OnInit is called because OnInit reads itemData right away.
		/// </summary>
		public void Set(UICardItemData data, CallBack callback)
		{
			itemData = data;
			finishe = callback;
			OnInit();
		}

		public override void OnShow()
		{
			base.OnShow();
		}

		public override void OnInit()
		{
			base.OnInit();
			// Only GoodsType.Character and GoodsType.Dice fill status rows; for any other type the
			// rows keep whatever state an earlier call left them in.
			uiEquipCard.Set(0, itemData);

			switch(itemData.type)
			{
			case GoodsType.Character:
				{
					// Looks up the table entry by itemData.ID; its Index is then used to find the
					// owned character.
					CharacterTable.Base.Param charaInfo = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(itemData.ID);

					SetCharaStatus(charaInfo);
				}
				break;
			case GoodsType.Dice:
				{
					DiceTable.Base.Param diceInfo = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(itemData.ID);

					SetDiceStatus(diceInfo);
				}
				break;
			}
		}

		private void SetCharaStatus(CharacterTable.Base.Param charaInfo)
		{
			int lvl = 1;
			// The MaxStatusValue config entry supplies the scale maximum passed to every row. It
			// is cast to int below, which drops any fraction (10.9 becomes 10).
			ConfigTable.Status.Param cfgMaxStatusValue = MonoSingleton<GameMgr>.Instance.GameTableData.Config.FindStatus("MaxStatusValue");
			UserInfo.sCharacterInfo pawnInfo;
			// Ownership is tested by table Index, and the owned entry is then found in
			// listPawnInfo by matching its ID to that same Index.
			if(MonoSingleton<GameMgr>.Instance.MyInfo.ContainCharacter(charaInfo.Index))
			{
				// 보유중 일때는 +1 레벨
				pawnInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo.Find(x => x.ID == charaInfo.Index);
				// Example: an owned character at level 3 gives lvl 4, so the rows compare stats at
				// level 4 against level 3.
				lvl = pawnInfo.level + 1;
			}
			else
			{
				// 획득 가능 일 때는 레벨 1
				lvl = 1;
			}
			
			int maxStatusValue = (int)cfgMaxStatusValue.Value;
			sTeamStatus status = new sTeamStatus();
			// status holds the stats at the target level and prevStatus those at the level below.
			// Each row is given both, so it can show what the level adds.
			status.CalStatus(charaInfo, lvl);
			sTeamStatus prevStatus = new sTeamStatus();
			// Unlike SetDiceStatus, this always computes the previous status, so an unowned
			// character (lvl 1) is compared against CalStatus at level 0.
			prevStatus.CalStatus(charaInfo, lvl - 1);

			// Label keys are this prefix plus the lower-case stat name, e.g.
			// name_status_autocharging, resolved through NJGLocalization.
			string prefix = "name_status_";
			// All rows are switched on first so rows hidden by an earlier call can be reused; the
			// trailing loop then hides only the rows left unfilled.
			for(int i = 0; i < lUIStatus.Length; ++i)
			{
				NGUITools.SetActive(lUIStatus[i].gameObject, true);
			}

			// Counts the rows filled so far, which is also the index of the next free row. It only
			// grows, so rows appear in the order of the blocks below.
			int usedIncWeight = 0;
			// 턴 시작시 자동 충전
			if(Mathf.Abs(status.AutoCharging - prevStatus.AutoCharging) > 0
				 && usedIncWeight < lUIStatus.Length)
			{
				// The array index is read and the counter incremented before the arguments are
				// evaluated, so usedIncWeight - 1 is the index of the row being filled. Example:
				// if auto charging is unchanged but the next stat changed, that stat lands in row
				// 0 and is passed index 0.
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "autocharging"),
				                                      status.AutoCharging,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.AutoCharging);
			}

			// <DGR>
			if(Mathf.Abs(status.DiceGaugeSpeedReduction - prevStatus.DiceGaugeSpeedReduction) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				// Every row gets the Vert background type and the same scale maximum; only the
				// label key, the value and the previous value change from block to block.
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "dicegaugespeedreduction"),
				                                      status.DiceGaugeSpeedReduction,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.DiceGaugeSpeedReduction);
			}

			// <MCI>
			if(Mathf.Abs(status.ManaChargeIncrease - prevStatus.ManaChargeIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "manachargeincrease"),
				                                      status.ManaChargeIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.ManaChargeIncrease);
			}

			// 주사위 조정 불가
			if(Mathf.Abs(status.DiceControl - prevStatus.DiceControl) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "dicecontrol"),
				                                      status.DiceControl,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.DiceControl);
			}

			// <GGI>
			if(Mathf.Abs(status.GoldGetIncrease - prevStatus.GoldGetIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				// Character cards check only these five stats, while SetDiceStatus checks the same
				// five first and then thirteen more.
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "goldgetincrease"),
				                                      status.GoldGetIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.GoldGetIncrease);
			}

			// Hides rows from the first unfilled index to the end; if no stat changed,
			// usedIncWeight is 0 and every row is hidden.
			for(int i = usedIncWeight; i < lUIStatus.Length; ++i)
			{
				NGUITools.SetActive(lUIStatus[i].gameObject, false);
			}
			// Repositioning comes after all visibility changes so the layout reflects the final
			// set of active rows.
			gridStatus.Reposition();
		}

		private void SetDiceStatus(DiceTable.Base.Param diceInfo)
		{
			int lvl = 1;
			ConfigTable.Status.Param cfgMaxStatusValue = MonoSingleton<GameMgr>.Instance.GameTableData.Config.FindStatus("MaxStatusValue");
			// A null result from GetDice is treated as not owned, which gives lvl 1.
			UserInfo.sDiceInfo diceServerInfo = MonoSingleton<GameMgr>.Instance.MyInfo.GetDice(diceInfo.Index);
			if(diceServerInfo != null)
			{
				// 보유중 일때는 +1 레벨
				lvl = diceServerInfo.level + 1;
			}
			else
			{
				// 획득 가능 일 때는 레벨1
				lvl = 1;
			}
			int maxStatusValue = (int)cfgMaxStatusValue.Value;
			sTeamStatus status = new sTeamStatus();
			status.CalStatus(diceInfo, lvl);
			sTeamStatus prevStatus = new sTeamStatus();
			// At lvl 1 prevStatus is left as constructed rather than computed, so the rows compare
			// the first level against those initial values.
			if(lvl>1)
			{
				prevStatus.CalStatus(diceInfo, lvl -1);
			}	

			string prefix = "name_status_";
			for(int i = 0; i < lUIStatus.Length; ++i)
			{
				NGUITools.SetActive(lUIStatus[i].gameObject, true);
			}

			// Uses the same row-filling scheme as SetCharaStatus, over eighteen stats; the first
			// five use the same keys and order as the character case.
			int usedIncWeight = 0;
			// 턴 시작시 자동 충전
			if(Mathf.Abs(status.AutoCharging - prevStatus.AutoCharging) > 0
				 && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "autocharging"),
				                                      status.AutoCharging,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.AutoCharging);
			}

			// <DGR>
			if(Mathf.Abs(status.DiceGaugeSpeedReduction - prevStatus.DiceGaugeSpeedReduction) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "dicegaugespeedreduction"),
				                                      status.DiceGaugeSpeedReduction,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.DiceGaugeSpeedReduction);
			}

			// <MCI>
			if(Mathf.Abs(status.ManaChargeIncrease - prevStatus.ManaChargeIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "manachargeincrease"),
				                                      status.ManaChargeIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.ManaChargeIncrease);
			}

			// 주사위 조정 불가
			if(Mathf.Abs(status.DiceControl - prevStatus.DiceControl) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "dicecontrol"),
				                                      status.DiceControl,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.DiceControl);
			}

			// <GGI>
			if(Mathf.Abs(status.GoldGetIncrease - prevStatus.GoldGetIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "goldgetincrease"),
				                                      status.GoldGetIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.GoldGetIncrease);
			}

			// 획득 뒤로 이동 기회
			if(Mathf.Abs(status.BackDoIncrease - prevStatus.BackDoIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				// The stats from here on are checked only for dice. When the pool is shorter than
				// the number of changed stats, the later ones in this list are the ones left out.
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "backdoincrease"),
				                                      status.BackDoIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.BackDoIncrease);
			}

			// 찬스 발생 확률
			if(Mathf.Abs(status.ChanceCardIncrease - prevStatus.ChanceCardIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "chancecardincrease"),
				                                      status.ChanceCardIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.ChanceCardIncrease);
			}

			// 지뢰 회피 확률
			if(Mathf.Abs(status.MineChanceIncrease - prevStatus.MineChanceIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "minechanceincrease"),
				                                      status.MineChanceIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.MineChanceIncrease);
			}

			// 잡히지 않을 확률
			if(Mathf.Abs(status.StealthChanceIncrease - prevStatus.StealthChanceIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "stealthchanceincrease"),
				                                      status.StealthChanceIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.StealthChanceIncrease);
			}
			// 우세 찬스 발생 확률
			if(Mathf.Abs(status.SpringChanceIncrease - prevStatus.SpringChanceIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "springchanceincrease"),
				                                      status.SpringChanceIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.SpringChanceIncrease);
			}
			// 벌금 찬스 발생 확률
			if(Mathf.Abs(status.FineChanceIncrease - prevStatus.FineChanceIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "finechanceincrease"),
				                                      status.FineChanceIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.FineChanceIncrease);
			}

			// 한턴연장 찬스 발생 확률
			if(Mathf.Abs(status.OneMoreChanceIncrease - prevStatus.OneMoreChanceIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "onemorechanceincrease"),
				                                      status.OneMoreChanceIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.OneMoreChanceIncrease);
			}

			// 마나충전 찬스 발생 확률
			if(Mathf.Abs(status.ManaChargeChanceIncrease - prevStatus.ManaChargeChanceIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "manachargechanceincrease"),
				                                      status.ManaChargeChanceIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.ManaChargeChanceIncrease);
			}

			// 보유주차장제거 찬스 발생 확률
			if(Mathf.Abs(status.RemoveStructureChanceIncrease - prevStatus.RemoveStructureChanceIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "removestructurechanceincrease"),
				                                      status.RemoveStructureChanceIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.RemoveStructureChanceIncrease);
			}

			// 찬스카드회피 찬스 발생 확률
			if(Mathf.Abs(status.EvadeChanceIncrease - prevStatus.EvadeChanceIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "evadechanceincrease"),
				                                      status.EvadeChanceIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.EvadeChanceIncrease);
			}

			// 신의 한수 찬스 발생 확률
			if(Mathf.Abs(status.HandOfGodChanceIncrease - prevStatus.HandOfGodChanceIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "handofgodchanceincrease"),
				                                      status.HandOfGodChanceIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.HandOfGodChanceIncrease);
			}

			// 한방찬스 찬스 발생 확률
			if(Mathf.Abs(status.BigWinChanceIncrease - prevStatus.BigWinChanceIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "bigwinchanceincrease"),
				                                      status.BigWinChanceIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.BigWinChanceIncrease);
			}

			// 쿨타임초기화 찬스 발생 확률
			if(Mathf.Abs(status.CooltimeResetChanceIncrease - prevStatus.CooltimeResetChanceIncrease) > 0
			   && usedIncWeight < lUIStatus.Length)
			{
				lUIStatus[usedIncWeight++].SetStaturs(usedIncWeight - 1,
				                                      NJGLocalization.Get(prefix + "cooltimeresetchanceincrease"),
				                                      status.CooltimeResetChanceIncrease,
				                                      maxStatusValue, UIPlayerDetailStatusItem.eStatusBGType.Vert, prevStatus.CooltimeResetChanceIncrease);
			}

			// Any rows beyond the filled count are hidden, whether they were filled by an earlier
			// call or never used.
			for(int i = usedIncWeight; i < lUIStatus.Length; ++i)
			{
				NGUITools.SetActive(lUIStatus[i].gameObject, false);
			}
			gridStatus.Reposition();
		}

		/// <summary>
		/// Reply handler for a dice level-up. It only calls OnShow; errorCode is not read here.
		/// </summary>
		public void ResDiceLvUp(ushort errorCode)
		{
			OnShow();
		}

		/// <summary>
		/// Reply handler for a character level-up. Like the dice handler, it only calls OnShow and
		/// does not read errorCode.
		/// </summary>
		public void ResCharacterLvUp(ushort errorCode)
		{
			OnShow();
		}

		public override void OnFinishedPopupHide()
		{
			base.OnFinishedPopupHide();

			// Effects pooled under LevelUp_CardDice are returned before the window leaves the UI
			// stack.
			EffectMgr.Instance.ReturnAllObjsToPool("LevelUp_CardDice");
			MonoSingleton<UIMgr>.Instance.PopUI();

			// The callback runs after PopUI, so it sees the UI stack without this window. The null
			// check allows Set to be given no callback.
			if(finishe != null)
			{
				finishe();
			}
		}
	}
}
