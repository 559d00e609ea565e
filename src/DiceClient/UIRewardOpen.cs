/*
 * Plays a reward-box opening as a card-by-card reveal and pays each reward into the lobby's user
 * data as its card flies to the matching lobby widget. SetShow stores the box and reward list,
 * then IEOnInit builds the card views and a fanned stack of placeholder cards and starts
 * PlayNextCard for the first reveal. Each accepted tap runs PlayNextCard, which flies the previous
 * card away, then ShowNextCard, which swings in the next one and calls ShowCard to fill it. Once
 * the index passes the last reward the dialog closes, and OnFinishedPopupHide clears tweens,
 * effects and lists so the next SetShow starts from nothing. A box reward with no slot stops the
 * sequence and offers to open it right away for a price.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DiceClient
{
	public class UIRewardOpen : UIDialog
	{
		/// <summary>
		/// Input gate for OnClickBtn: taps only advance cards in OpenReward; InitWait covers the
		/// first half second, OpenImmedBox the box offer, ShowResult the closing delay.
		/// </summary>
		private enum eState
		{
			InitWait,
			OpenReward,
			OpenImmedBox,
			ShowResult
		}

		public BoxOpenBoxImmedWindow uiBoxOpenBoxImmedWindow;

		public UIPanel panelHighligh;

		public GameObject goOpenBoxWnd;

		public GameObject goCardPos;

		public GameObject goCardRotRoot;

		public UILabel lbEnableUpgrade;

		public UILabel lbEnableBuy;

		public UILabel lbGrade;

		public Transform boxTrans;

		public UILabel lbCardCnt;

		public GameObject goDummyCards;

		public GameObject goDummyCardPrefabs;

		public CallBack onFinish;

		private GameObject[] lGOGradeEffect;

		private List<GameObject> lDummyCard = new List<GameObject>();

		private List<UserInfo.sInvenInfo> lCard = new List<UserInfo.sInvenInfo>();

		private int curIndex;

		/// <summary>
		/// Degrees between neighbouring placeholder cards in the fanned stack; each reveal turns
		/// the whole stack by this much.
		/// </summary>
		private float cardRotateStep = 7f;

		/// <summary>
		/// Set to InitWait and then back to OpenReward by IEOnInit on every show.
		/// </summary>
		private UIRewardOpen.eState state = UIRewardOpen.eState.OpenReward;

		/// <summary>
		/// Reset in IEOnInit but not read anywhere in this class.
		/// </summary>
		private bool bSkipOpening;

		/// <summary>
		/// True from the start of PlayNextCard until the incoming card's swing-in tween completes;
		/// OnClickBtn ignores taps while it is set.
		/// </summary>
		private bool isPlayShowCardAnim;

		/// <summary>
		/// Pool of ten card views created once and reused across shows; the reward index is used
		/// directly as the index into this array.
		/// </summary>
		private UICardItem[] lUICard;

		private float cardScale = 1.28f;

		private float cardRotTime = 0.3f;

		/// <summary>
		/// Number of Gold cards whose fly-out is still running; only the first moves the gold
		/// widget into the highlight panel and only the last moves it back, so back-to-back gold
		/// rewards don't fight over its parent.
		/// </summary>
		private int? mChangedGoldWidgetCount = new int?(0);

		private int? mChangedDiaWidgetCount = new int?(0);

		/// <summary>
		/// Same counting as the gold counter, shared by Character, Dice and Foothold rewards, which
		/// all fly to the team widget.
		/// </summary>
		private int? mChangedTeamWidgetCount = new int?(0);

		/// <summary>
		/// Count of the card currently face up; PlayNextCard copies it before the next ShowCard
		/// overwrites it.
		/// </summary>
		private int cardCnt;

		private GameObject goTutorialTouch;

		private UserInfo.sTimeBoxInfo rewardBox;

		/// <summary>
		/// Set only when an immediate box open has been requested; OnFinishedPopupHide then leaves
		/// the lobby's reward-game flag alone.
		/// </summary>
		private bool mIsOpenImmedBox;

		private bool mPlayEpicOpen;

		private bool mPlayLegendOpen;

		/// <summary>
		/// Original parents of lobby widgets while they sit in the highlight panel, saved so the
		/// fly-out callbacks can put them back.
		/// </summary>
		private Transform transGoldTargetParent;

		private Transform transDiaTargetParent;

		private Transform transTeamTargetParent;

		private Transform transBoxTargetParent;

		private Transform transMissionTargetParent;

		private Transform transMoneyTargetParent;

		/// <summary>
		/// Blocks a second immediate-open request while the first is still waiting on its close
		/// delay.
		/// </summary>
		private bool mIsPlayingBoxImmed;

		public override bool IsShowBackground
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Appends to lCard rather than replacing it; the list is emptied only in
		/// OnFinishedPopupHide, so each show expects the previous one to have closed.
		/// </summary>
		public void SetShow(UserInfo.sTimeBoxInfo _rewardBox, List<UserInfo.sInvenInfo> SIs)
		{
			this.rewardBox = _rewardBox;
			this.lCard.AddRange(SIs);
			this.OnInit();
			this.OnShow();
		}

		public override void OnInit()
		{
			base.OnInit();
			base.StartCoroutine(this.IEOnInit());
		}

		/// <summary>
		/// Builds the tutorial hint, grade effects and card views the first time and only resets
		/// them later; placeholder cards are destroyed and recreated every run because their count
		/// follows the reward list.
		/// </summary>
		private IEnumerator IEOnInit()
		{
			this.state = UIRewardOpen.eState.InitWait;
			this.panelHighligh.gameObject.SetActive(true);
			// Moves the dialog onto the UI front panel so it draws above the lobby.
			Helper.ChangePanel(MonoSingleton<UIMgr>.Instance.UIFrontPanel, base.gameObject);
			if(this.goTutorialTouch == null)
			{
				this.goTutorialTouch = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/TutorialTouch.prefab", false);
				Helper.ChangeLayers(this.goTutorialTouch, base.gameObject.layer);
				this.goTutorialTouch.transform.parent = base.transform;
			}
			this.goTutorialTouch.SetActive(false);
			Helper.InitialTransform(this.goTutorialTouch);
			if(this.lGOGradeEffect == null)
			{
				GameObject gameObject = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/UI/OutGame/Item_Grade.prefab", false);
				Helper.ChangeLayers(gameObject, base.gameObject.layer);
				gameObject.transform.parent = this.goOpenBoxWnd.transform;
				Helper.InitialTransform(gameObject);
				gameObject.transform.localPosition = new Vector3(0f, -206f, 0f);
				// Slots 0 to 3 hold the Common, UnCommon, Rare and Legend effects; ShowCard reads
				// them with a material grade minus one.
				this.lGOGradeEffect = new GameObject[4];
				this.lGOGradeEffect[0] = gameObject.transform.FindChild("Common").gameObject;
				this.lGOGradeEffect[1] = gameObject.transform.FindChild("UnCommon").gameObject;
				this.lGOGradeEffect[2] = gameObject.transform.FindChild("Rare").gameObject;
				this.lGOGradeEffect[3] = gameObject.transform.FindChild("Legend").gameObject;
			}
			if(this.lUICard == null)
			{
				this.lUICard = new UICardItem[10];
				for(int i = 0; i < this.lUICard.Length; i++)
				{
					GameObject gameObject2 = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UICardItem.prefab", false);
					this.lUICard[i] = gameObject2.GetComponent<UICardItem>();
					this.lUICard[i].ResetOffset();
					this.lUICard[i].EnableCollider(false);
					// Animation triggers are removed from each view so the view does not respond
					// to input while it is being revealed.
					UIPlayAnimation[] componentsInChildren = gameObject2.GetComponentsInChildren<UIPlayAnimation>();
					for(int j = 0; j < componentsInChildren.Length; j++)
					{
						UnityEngine.Object.Destroy(componentsInChildren[j]);
					}
					Transform transform = gameObject2.transform;
					transform.parent = this.goOpenBoxWnd.transform;
					transform.localPosition = this.goCardPos.transform.localPosition;
					transform.localRotation = Quaternion.identity;
					transform.localScale = Vector3.one;
					gameObject2.layer = base.gameObject.layer;
					Helper.ChangeLayers(gameObject2, base.gameObject.layer);
				}
			}
			for(int k = 0; k < this.lUICard.Length; k++)
			{
				this.lUICard[k].SetScale(this.cardScale);
				this.lUICard[k].gameObject.SetActive(false);
			}
			this.curIndex = 0;
			this.mIsOpenImmedBox = false;
			this.bSkipOpening = false;
			this.goOpenBoxWnd.SetActive(true);
			NGUITools.SetActive(this.lbEnableUpgrade.gameObject, false);
			NGUITools.SetActive(this.lbEnableBuy.gameObject, false);
			for(int l = 0; l < this.lDummyCard.Count; l++)
			{
				UnityEngine.Object.Destroy(this.lDummyCard[l]);
				this.lDummyCard[l] = null;
			}
			this.lDummyCard.Clear();
			for(int m = 0; m < this.lCard.Count; m++)
			{
				GameObject gameObject3 = UnityEngine.Object.Instantiate<GameObject>(this.goDummyCardPrefabs);
				gameObject3.SetActive(false);
				gameObject3.transform.parent = this.goDummyCards.transform;
				gameObject3.transform.position = Vector3.zero;
				gameObject3.transform.localPosition = Vector3.zero;
				gameObject3.transform.rotation = Quaternion.identity;
				gameObject3.transform.localScale = Vector3.one * this.cardScale;
				this.lDummyCard.Add(gameObject3);
			}
			// Fans the stack so placeholder n starts at -(n+1) times the step, e.g. -7, -14 and
			// -21 degrees for three rewards, with earlier cards drawn on top (depth 30, 29, 28).
			for(int n = 0; n < this.lDummyCard.Count; n++)
			{
				this.lDummyCard[n].transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -(float)(n + 1) * this.cardRotateStep));
				this.lDummyCard[n].GetComponent<UISprite>().depth = 30 - n;
			}
			this.lbCardCnt.text = string.Empty;
			for(int num = 0; num < this.lGOGradeEffect.Length; num++)
			{
				this.lGOGradeEffect[num].SetActive(false);
			}
			this.lbGrade.text = string.Empty;
			for(int num2 = 0; num2 < this.lDummyCard.Count; num2++)
			{
				this.lDummyCard[num2].SetActive(true);
			}
			// curIndex is 0 here, so this pass only reveals the first card; the state stays
			// InitWait for half a second, which ignores early taps.
			base.StartCoroutine(this.PlayNextCard());
			yield return new WaitForSeconds(0.5f);
			this.state = UIRewardOpen.eState.OpenReward;
			yield break;
		}

		/// <summary>
		/// Orders rewards for display: non-material rewards come before materials and keep no order
		/// among themselves, while materials are ranked ascending by grade sort value times count;
		/// e.g. a grade value of 3 with count 2 gives 6 and goes before 4 with count 2, which gives
		/// 8.
		/// </summary>
		private void SortCard()
		{
			this.lCard.Sort((UserInfo.sInvenInfo lv, UserInfo.sInvenInfo rv) => {
				GoodsType cardType = MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(lv.ID);
				GoodsType cardType2 = MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(rv.ID);
				int result;
				if(!Helper.IsMaterial(lv.ID) && !Helper.IsMaterial(rv.ID))
				{
					result = 0;
				}
				else if(!Helper.IsMaterial(lv.ID))
				{
					result = -1;
				}
				else if(!Helper.IsMaterial(rv.ID))
				{
					result = 1;
				}
				else
				{
					MaterialTable.Base.Param material = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(lv.ID);
					MaterialTable.Base.Param material2 = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(rv.ID);
					int num = Helper.GetGradeSortValue((GameData.eGrade)material.Grade) * lv.cnt;
					int num2 = Helper.GetGradeSortValue((GameData.eGrade)material2.Grade) * rv.cnt;
					result = num.CompareTo(num2);
				}
				return result;
			});
		}

		/// <summary>
		/// Clears what the current card displayed, flies the card shown before this tap to its
		/// lobby widget and pays its reward, then starts ShowNextCard for the following one.
		/// </summary>
		private IEnumerator PlayNextCard()
		{
			this.isPlayShowCardAnim = true;
			NGUITools.SetActive(this.lbEnableUpgrade.gameObject, false);
			NGUITools.SetActive(this.lbEnableBuy.gameObject, false);
			this.goTutorialTouch.SetActive(false);
			// SetGrade is started by name in ShowCard, so stopping it by name drops a pending
			// grade label from the previous card.
			base.StopCoroutine("SetGrade");
			if(this.mPlayEpicOpen)
			{
				this.mPlayEpicOpen = false;
				MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_BoderLine_Rare_Open");
			}
			if(this.mPlayLegendOpen)
			{
				this.mPlayLegendOpen = false;
				MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_BoderLine_Legend_Open");
			}
			for(int i = 0; i < this.lGOGradeEffect.Length; i++)
			{
				this.lGOGradeEffect[i].SetActive(false);
			}
			this.lbGrade.text = string.Empty;
			this.lbCardCnt.text = string.Empty;
			// Not read by ShowNextCard; curIndex alone decides what happens next.
			bool bMoveCard = false;
			if(this.curIndex != 0)
			{
				bMoveCard = true;
				int moveCardIndex = this.curIndex - 1;
				if(moveCardIndex >= 0)
				{
					// Copied here because ShowNextCard calls ShowCard about 0.2 s later and
					// overwrites cardCnt, while the payout below runs only after the 0.3 s fly
					// tween.
					int oldCardCnt = this.cardCnt;
					this.lUICard[moveCardIndex].UpdateData();
					this.lUICard[moveCardIndex].PlayAnim("BoxOpen");
					float punchTime = 0.25f;
					Vector3 destPos = Vector3.zero;
					GameObject goTarget = null;
					GoodsType type = this.lUICard[moveCardIndex].ItemData.type;
					switch(type)
					{
					case GoodsType.Character:
					case GoodsType.Dice:
					case GoodsType.Foothold:
						goTarget = MonoSingleton<LobbyScene>.Instance.UILobby.GetTeamWidget();
						destPos = goTarget.transform.position;
						// Only the first of several in-flight team rewards records the widget's
						// parent and raises it; later ones just add to the counter. If the widget
						// is still under the highlight panel, the lobby reset runs before its
						// parent is recorded.
						if(this.mChangedTeamWidgetCount.Value < 1)
						{
							if(goTarget.transform.parent == this.panelHighligh.transform)
							{
								MonoSingleton<LobbyScene>.Instance.UILobby.ResetWidget_TeamMgr();
							}
							this.transTeamTargetParent = goTarget.transform.parent;
							Helper.ChangePanel(this.panelHighligh, goTarget);
						}
						this.mChangedTeamWidgetCount = new int?(this.mChangedTeamWidgetCount.Value + 1);
						break;
					case GoodsType.Box:
						goTarget = MonoSingleton<LobbyScene>.Instance.UILobby.GetBoxWidget();
						destPos = goTarget.transform.position;
						if(goTarget.transform.parent == this.panelHighligh.transform)
						{
							MonoSingleton<LobbyScene>.Instance.UILobby.ResetWidget_Dia();
						}
						this.transBoxTargetParent = goTarget.transform.parent;
						Helper.ChangePanel(this.panelHighligh, goTarget);
						break;
					case GoodsType.MissionGoal:
						goTarget = MonoSingleton<LobbyScene>.Instance.UILobby.GetMissionGoalWidget();
						destPos = goTarget.transform.position;
						if(goTarget.transform.parent == this.panelHighligh.transform)
						{
							MonoSingleton<LobbyScene>.Instance.UILobby.ResetWidget_Dia();
						}
						this.transMissionTargetParent = goTarget.transform.parent;
						Helper.ChangePanel(this.panelHighligh, goTarget);
						break;
					case GoodsType.Gold:
						goTarget = MonoSingleton<LobbyScene>.Instance.UILobby.GetGoldWidget();
						destPos = goTarget.transform.position;
						if(this.mChangedGoldWidgetCount.Value < 1)
						{
							if(goTarget.transform.parent == this.panelHighligh.transform)
							{
								MonoSingleton<LobbyScene>.Instance.UILobby.ResetWidget_Gold();
							}
							this.transGoldTargetParent = goTarget.transform.parent;
							Helper.ChangePanel(this.panelHighligh, goTarget);
						}
						this.mChangedGoldWidgetCount = new int?(this.mChangedGoldWidgetCount.Value + 1);
						break;
					case GoodsType.Free_Dia:
					case GoodsType.Cash_Dia:
						goTarget = MonoSingleton<LobbyScene>.Instance.UILobby.GetDiaWidget();
						destPos = goTarget.transform.position;
						if(this.mChangedDiaWidgetCount.Value < 1)
						{
							if(goTarget.transform.parent == this.panelHighligh.transform)
							{
								MonoSingleton<LobbyScene>.Instance.UILobby.ResetWidget_Dia();
							}
							this.transDiaTargetParent = goTarget.transform.parent;
							Helper.ChangePanel(this.panelHighligh, goTarget);
						}
						this.mChangedDiaWidgetCount = new int?(this.mChangedDiaWidgetCount.Value + 1);
						break;
					case GoodsType.Money:
						goTarget = MonoSingleton<LobbyScene>.Instance.UILobby.GetMoneyWidget();
						destPos = goTarget.transform.position;
						if(goTarget.transform.parent == this.panelHighligh.transform)
						{
							MonoSingleton<LobbyScene>.Instance.UILobby.ResetWidget_Dia();
						}
						this.transMoneyTargetParent = goTarget.transform.parent;
						Helper.ChangePanel(this.panelHighligh, goTarget);
						MonoSingleton<LobbyScene>.Instance.UILobby.ShowMoneyHighlight(true);
						break;
					}
					// Lets the view finish its BoxOpen animation before it starts to move.
					yield return new WaitForSeconds(this.lUICard[moveCardIndex].anim["BoxOpen"].length);
					MonoSingleton<SoundManager>.Instance.PlayOnce("ui_reward_cardmove", 1f);
					ShortcutExtensions.DOScale(this.lUICard[moveCardIndex].goScale.transform, Vector3.one * 0.3f, this.cardRotTime);
					// DOMove uses world space, so the card flies straight to the widget's
					// on-screen position even though the two sit under different parents.
					ShortcutExtensions.DOMove(this.lUICard[moveCardIndex].transform, destPos, this.cardRotTime, false).SetEase(Ease.OutExpo).OnComplete(delegate
					{
						this.lUICard[moveCardIndex].gameObject.SetActive(false);
						ParticleSystem particleSystem = null;
						switch(type)
						{
						case GoodsType.Character:
						case GoodsType.Dice:
						case GoodsType.Foothold:
							particleSystem = MonoSingleton<EffectMgr>.Instance.AttachPlay("FX_Result_Button", goTarget.transform, goTarget.transform.position, false);
							break;
						case GoodsType.Box:
							particleSystem = MonoSingleton<EffectMgr>.Instance.AttachPlay("FX_Result_Button", goTarget.transform, goTarget.transform.position, false);
							// A box with no slot is offered through the immediate-open window
							// instead of being added to the time-box list.
							if(this.rewardBox.slot != -1)
							{
								MonoSingleton<GameMgr>.Instance.MyInfo.AddTimeBox(this.rewardBox);
							}
							MonoSingleton<LobbyScene>.Instance.UILobby.OnInit();
							break;
						case GoodsType.MissionGoal:
							MonoSingleton<GameMgr>.Instance.MyInfo.MissionGoalCount += oldCardCnt;
							MonoSingleton<LobbyScene>.Instance.UILobby.uiRepeatMission.Set(false);
							break;
						case GoodsType.Gold:
							MonoSingleton<GameMgr>.Instance.MyInfo.AddGold(oldCardCnt);
							MonoSingleton<LobbyScene>.Instance.UILobby.UpdateMoneyInfo(true);
							particleSystem = MonoSingleton<EffectMgr>.Instance.Play("FX_Result_Gold", goTarget.transform.position, false, false);
							Helper.SetLayer(particleSystem.gameObject, 15, true);
							break;
						case GoodsType.Free_Dia:
						// Free and cash diamonds are both credited through AddFreeDia.
						case GoodsType.Cash_Dia:
							MonoSingleton<GameMgr>.Instance.MyInfo.AddFreeDia((ulong)((long)oldCardCnt));
							MonoSingleton<LobbyScene>.Instance.UILobby.UpdateMoneyInfo(true);
							particleSystem = MonoSingleton<EffectMgr>.Instance.Play("FX_Result_Diamond", goTarget.transform.position, false, false);
							Helper.SetLayer(particleSystem.gameObject, 15, true);
							break;
						case GoodsType.Money:
							MonoSingleton<GameMgr>.Instance.MyInfo.AddMoney(oldCardCnt);
							MonoSingleton<LobbyScene>.Instance.UILobby.PlayMoneyParticle();
							MonoSingleton<LobbyScene>.Instance.UILobby.OnInit();
							break;
						}
						float time = 1.2f;
						ShortcutExtensions.DOPunchScale(goTarget.transform, Vector3.one * 0.1f, punchTime, 0, 0f);
						// Moves the widget to the local position it already has, so nothing moves;
						// the tween serves as a 1.2 s timer before the widget goes back to its
						// original panel.
						ShortcutExtensions.DOLocalMove(goTarget.transform, goTarget.transform.localPosition, time, false).OnComplete(delegate
						{
							bool flag = false;
							Transform transform = null;
							switch(type)
							{
							case GoodsType.Character:
							case GoodsType.Dice:
							case GoodsType.Foothold:
								// Counter example for two team rewards: the first fly-out sees 2,
								// keeps the widget raised and drops it to 1; the second sees 1,
								// restores the parent and drops it to 0.
								if(this.mChangedTeamWidgetCount.Value <= 1)
								{
									flag = true;
								}
								this.mChangedTeamWidgetCount = new int?(this.mChangedTeamWidgetCount.Value - 1);
								transform = this.transTeamTargetParent;
								break;
							case GoodsType.Box:
								flag = true;
								transform = this.transBoxTargetParent;
								break;
							case GoodsType.MissionGoal:
								flag = true;
								transform = this.transMissionTargetParent;
								break;
							case GoodsType.Gold:
								if(this.mChangedGoldWidgetCount.Value <= 1)
								{
									flag = true;
								}
								this.mChangedGoldWidgetCount = new int?(this.mChangedGoldWidgetCount.Value - 1);
								transform = this.transGoldTargetParent;
								break;
							case GoodsType.Free_Dia:
							case GoodsType.Cash_Dia:
								if(this.mChangedDiaWidgetCount.Value <= 1)
								{
									flag = true;
								}
								this.mChangedDiaWidgetCount = new int?(this.mChangedDiaWidgetCount.Value - 1);
								transform = this.transDiaTargetParent;
								break;
							case GoodsType.Money:
								flag = true;
								transform = this.transMoneyTargetParent;
								MonoSingleton<LobbyScene>.Instance.UILobby.ShowMoneyHighlight(false);
								break;
							}
							if(flag)
							{
								Helper.ChangePanel(MonoSingleton<LobbyScene>.Instance.UILobby.GetComponent<UIPanel>(), transform, goTarget);
							}
						});
					});
				}
			}
			base.StartCoroutine(this.ShowNextCard(bMoveCard));
			yield break;
		}

		/// <summary>
		/// Ends the sequence once every reward has been shown; otherwise swings the next card in
		/// from the stack and advances curIndex.
		/// </summary>
		private IEnumerator ShowNextCard(bool bMoveCard)
		{
			if(this.curIndex >= this.lCard.Count)
			{
				this.state = UIRewardOpen.eState.ShowResult;
				// The same 1.2 s as the widget-restore timer in PlayNextCard, so the last flown
				// card's widget is usually back before the dialog closes.
				yield return new WaitForSeconds(1.2f);
				this.isPlayShowCardAnim = false;
				this.OnBtnClose();
			}
			else
			{
				Vector3 start = new Vector3(0f, 0f, -this.cardRotateStep);
				Vector3 end = new Vector3(0f, 0f, 0f);
				UserInfo.sInvenInfo card = this.lCard[this.curIndex];
				// The card is placed at goCardPos under the open-box window, then reparented to
				// the rotation root; Unity keeps its world position on reparenting, so it starts
				// at that spot but tilted by the root's -7 degrees.
				this.lUICard[this.curIndex].transform.parent = this.goOpenBoxWnd.transform;
				this.lUICard[this.curIndex].transform.localPosition = this.goCardPos.transform.localPosition;
				this.lUICard[this.curIndex].transform.parent = this.goCardRotRoot.transform;
				this.goCardRotRoot.transform.localRotation = Quaternion.Euler(start);
				// Copied because curIndex is incremented before the tween completes.
				int rotIndex = this.curIndex;
				ShortcutExtensions.DOLocalRotate(this.goCardRotRoot.transform, end, this.cardRotTime, RotateMode.Fast).OnComplete(delegate
				{
					this.lUICard[rotIndex].transform.parent = this.goOpenBoxWnd.transform;
					this.isPlayShowCardAnim = false;
				});
				// Turns every placeholder forward one step, so the one at index curIndex reaches 0
				// degrees; e.g. for the first card placeholder 0 goes from -7 to 0, exactly where
				// ShowCard hides it at 0.2 s.
				for(int i = 0; i < this.lDummyCard.Count; i++)
				{
					// eulerAngles.z reads back in the 0 to 360 range, e.g. -7 as 353, so adding
					// the step gives 360; Fast mode takes the short way and the stack turns only 7
					// degrees.
					Vector3 vector = new Vector3(0f, 0f, this.lDummyCard[i].transform.localRotation.eulerAngles.z + this.cardRotateStep);
					ShortcutExtensions.DOLocalRotate(this.lDummyCard[i].transform, vector, this.cardRotTime, RotateMode.Fast);
				}
				yield return new WaitForSeconds(0.2f);
				this.ShowCard(card);
				GoodsType type = MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(card.ID);
				// A box reward with no slot halts the reveal in OpenImmedBox, and the
				// immediate-open window takes over the flow.
				if(type == GoodsType.Box && this.rewardBox.slot == -1)
				{
					this.state = UIRewardOpen.eState.OpenImmedBox;
					yield return new WaitForSeconds(0.7f);
					this.ShowOpenBoxImmedWindow();
				}
				this.curIndex++;
			}
			yield break;
		}

		/// <summary>
		/// Delays the grade label by 0.45 s so it appears after the card's reveal has begun.
		/// </summary>
		private IEnumerator SetGrade(int grade)
		{
			yield return new WaitForSeconds(0.45f);
			this.lbGrade.text = NJGLocalization.GetBold("name_card_grade_" + grade);
			this.lbGrade.effectColor = Helper.GetGradeOutlineColor((GameData.eGrade)grade);
			yield break;
		}

		/// <summary>
		/// Fills the view at curIndex for one reward and sets cardCnt, which PlayNextCard pays out
		/// on the next tap.
		/// </summary>
		private void ShowCard(UserInfo.sInvenInfo card)
		{
			if(MonoSingleton<GameMgr>.Instance.IsTutorial())
			{
				this.goTutorialTouch.SetActive(true);
			}
			UICardItemData uICardItemData = null;
			GoodsType cardType = MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(card.ID);
			MonoSingleton<SoundManager>.Instance.PlayOnce("ui_reward_card", 1f);
			MonoSingleton<SoundManager>.Instance.PlayOnce("ui_reward_cardeffect", 1f);
			// Only one glow exists at a time; any earlier card's glow goes back to the pool first.
			MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Card_Glow");
			MonoSingleton<EffectMgr>.Instance.Play("FX_Card_Glow", this.lUICard[this.curIndex].gameObject.transform.position, true, false);
			this.lDummyCard[this.curIndex].SetActive(false);
			Helper.StopInit(this.lUICard[this.curIndex].anim);
			this.lUICard[this.curIndex].SetScale(this.cardScale);
			// Currencies, boxes and mission goals show a "+count" label and no grade; all other
			// rewards are read as material pieces with a grade.
			if(cardType == GoodsType.Gold || cardType == GoodsType.Free_Dia || cardType == GoodsType.Cash_Dia || cardType == GoodsType.Money || cardType == GoodsType.Box || cardType == GoodsType.MissionGoal)
			{
				this.cardCnt = card.cnt;
				this.lbCardCnt.text = "+" + card.cnt;
				Helper.ToBold(this.lbCardCnt);
				if(cardType == GoodsType.Box)
				{
					// Box rewards are drawn with the stored box's ID; the other currency-like
					// types pass -1 and are drawn by type alone.
					uICardItemData = new UICardItemData(this.rewardBox.boxID, cardType, UICardItemData.eState.Holding, null);
				}
				else
				{
					uICardItemData = new UICardItemData(-1, cardType, UICardItemData.eState.Holding, null);
				}
				uICardItemData.IsEnableClick = false;
				uICardItemData.IsShowSlider = false;
				this.lUICard[this.curIndex].gameObject.SetActive(true);
				this.lUICard[this.curIndex].UpdateData(uICardItemData);
				this.lbGrade.text = string.Empty;
			}
			else
			{
				int num = 0;
				int num2 = 0;
				MaterialTable.Base.Param material = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(card.ID);
				this.cardCnt = card.cnt;
				this.lbCardCnt.text = "x" + card.cnt;
				Helper.ToBold(this.lbCardCnt);
				base.StartCoroutine("SetGrade", material.Grade);
				// Material grade 1 to 4 selects the Common to Legend effect.
				this.lGOGradeEffect[material.Grade - 1].SetActive(true);
				if(cardType == GoodsType.Character)
				{
					if(MonoSingleton<GameMgr>.Instance.GameTableData.GetCharaMaterialHoldCount(material.Index, out num, out num2))
					{
						CharacterTable.Base.Param characterByPiece = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece(material.Index);
						if(characterByPiece != null)
						{
							UserInfo sMyInfo = MonoSingleton<GameMgr>.Instance.MyInfo;
							UserInfo.sCharacterInfo characterInfo = sMyInfo.GetCharacterInfo(characterByPiece.Index);
							if(characterInfo != null)
							{
								// Calls SetNewCard for the matching character only when that
								// character is at level 1 and this reward's count minus one equals
								// the first value from the hold-count lookup.
								if(characterInfo.level == 1 && card.cnt - 1 == num)
								{
									Helper.SetNewCard(GoodsType.Character, MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece(material.Index).Index, -1);
								}
							}
						}
						// Shows the upgrade label when the second lookup value is positive and the
						// first has reached it.
						if(num2 > 0 && num >= num2)
						{
							NGUITools.SetActive(this.lbEnableUpgrade.gameObject, true);
						}
					}
					uICardItemData = new UICardItemData(MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece(material.Index), GoodsType.Character, UICardItemData.eState.Holding, null);
				}
				else if(cardType == GoodsType.Dice)
				{
					if(MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceMaterialHoldCount(material.Index, out num, out num2))
					{
						DiceTable.Base.Param diceByPiece = MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece(material.Index);
						if(diceByPiece != null)
						{
							UserInfo sMyInfo2 = MonoSingleton<GameMgr>.Instance.MyInfo;
							UserInfo.sDiceInfo dice = sMyInfo2.GetDice(diceByPiece.Index);
							if(dice != null)
							{
								if(dice.level == 1 && card.cnt - 1 == num)
								{
									Helper.SetNewCard(GoodsType.Dice, MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece(material.Index).Index, -1);
								}
							}
						}
						if(num2 > 0 && num >= num2)
						{
							NGUITools.SetActive(this.lbEnableUpgrade.gameObject, true);
						}
					}
					uICardItemData = new UICardItemData(MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece(material.Index), GoodsType.Dice, UICardItemData.eState.Holding, null);
				}
				if(uICardItemData != null)
				{
					uICardItemData.IsEnableClick = false;
					uICardItemData.IsShowSlider = false;
					this.lUICard[this.curIndex].gameObject.SetActive(true);
					this.lUICard[this.curIndex].UpdateData(uICardItemData);
				}
				// Epic and legend cards get a border effect and a flag so PlayNextCard returns
				// that effect to the pool on the next tap.
				GameData.eGrade grade = (GameData.eGrade)material.Grade;
				if(grade != GameData.eGrade.epic)
				{
					if(grade == GameData.eGrade.legend)
					{
						this.mPlayLegendOpen = true;
						MonoSingleton<EffectMgr>.Instance.Play("FX_BoderLine_Legend_Open", this.lUICard[this.curIndex].gameObject.transform.position, true, false);
					}
				}
				else
				{
					this.mPlayEpicOpen = true;
					MonoSingleton<EffectMgr>.Instance.Play("FX_BoderLine_Rare_Open", this.lUICard[this.curIndex].gameObject.transform.position, true, false);
				}
			}
		}

		/// <summary>
		/// Tap handler that advances the reveal. When curIndex equals the reward count, the tap
		/// still passes, so the final tap flies out the last card and ShowNextCard then closes the
		/// dialog.
		/// </summary>
		public void OnClickBtn()
		{
			if(this.state == UIRewardOpen.eState.OpenImmedBox || this.state == UIRewardOpen.eState.ShowResult)
			{
				return;
			}
			if(this.isPlayShowCardAnim)
			{
				return;
			}
			if(this.state != UIRewardOpen.eState.OpenReward)
			{
				return;
			}
			if(this.curIndex > this.lCard.Count)
			{
				return;
			}
			base.StartCoroutine(this.PlayNextCard());
		}

		/// <summary>
		/// Opens the box's detail window with the table entry for the stored box ID.
		/// </summary>
		public void ShowOpenBoxImmedWindow()
		{
			this.uiBoxOpenBoxImmedWindow.SetShow(MonoSingleton<GameMgr>.Instance.GameTableData.GetBoxInfo(this.rewardBox.boxID));
		}

		public void CloseOpenBoxImmedWindow()
		{
			base.StartCoroutine(this.IECloseOpenBoxImmedWindow());
		}

		/// <summary>
		/// Waits 0.4 s after closing the child window so it can finish hiding before this dialog
		/// closes.
		/// </summary>
		private IEnumerator IECloseOpenBoxImmedWindow()
		{
			this.uiBoxOpenBoxImmedWindow.OnBtnClose();
			yield return new WaitForSeconds(0.4f);
			this.OnBtnClose();
			yield break;
		}

		/// <summary>
		/// Ignores repeat taps until IEOnBtnOpenBoxImmed clears the flag.
		/// </summary>
		public void OnBtnOpenBoxImmed()
		{
			if(this.mIsPlayingBoxImmed)
			{
				return;
			}
			this.mIsPlayingBoxImmed = true;
			base.StartCoroutine(this.IEOnBtnOpenBoxImmed());
		}

		/// <summary>
		/// Charges for opening the box now: closes the offer window, sends the open request to the
		/// lobby server, then closes this dialog.
		/// </summary>
		private IEnumerator IEOnBtnOpenBoxImmed()
		{
			RewardBoxTable.Base.Param boxData = MonoSingleton<GameMgr>.Instance.GameTableData.GetBoxInfo(this.rewardBox.boxID);
			{
				// Price rounds up, e.g. an OpenTime of 100 gives 100 / 6 = 16.67, so 17.
				int payDiaCount = Mathf.CeilToInt(boxData.OpenTime / 6f);
				{
					bool enough = MonoSingleton<GameMgr>.Instance.MyInfo.IsEnoughPrice(1, payDiaCount, true);
					// On too low a balance the offer window stays open and the flag is cleared so
					// the button can be tried again.
					if(!enough)
					{
						this.mIsPlayingBoxImmed = false;
						yield break;
					}
					this.uiBoxOpenBoxImmedWindow.OnBtnClose();
					yield return new WaitForSeconds(0.4f);
				}
				// Set before the request so OnFinishedPopupHide leaves the lobby's reward-game
				// flag alone.
				this.mIsOpenImmedBox = true;
				MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqTimeBoxOpen(-1, this.rewardBox.boxID, payDiaCount);
			}
			this.OnBtnClose();
			this.mIsPlayingBoxImmed = false;
			yield break;
		}

		public override void OnBtnClose()
		{
			base.OnBtnClose();
		}

		/// <summary>
		/// Resets the dialog for its next use and hands control back to the lobby once the hide
		/// animation ends.
		/// </summary>
		public override void OnFinishedPopupHide()
		{
			base.OnFinishedPopupHide();
			// Kills every DOTween tween, not just this dialog's, so fly-outs or widget restores
			// still running stop here and their callbacks never run.
			DOTween.Clear(false);
			// Counters go back to 0 because the callbacks that would count them down were just
			// killed.
			this.mChangedGoldWidgetCount = new int?(0);
			this.mChangedDiaWidgetCount = new int?(0);
			this.mChangedTeamWidgetCount = new int?(0);
			MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Result_Gold");
			MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Result_Diamond");
			MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Result_Button");
			// Clearing lCard here is what lets the next SetShow's AddRange start from an empty
			// list.
			this.rewardBox = null;
			this.lCard.Clear();
			MonoSingleton<UIMgr>.Instance.PopUI();
			Events.Invoke(EventEnum.OnFinishBoxOpen);
			if(!this.mIsOpenImmedBox)
			{
				MonoSingleton<LobbyScene>.Instance.UILobby.IsPlayRewardGame = false;
			}
			if(MonoSingleton<GameMgr>.Instance.MainTutorial == GameMgr.eMainTutorial.UseSkillPlayTutorial_End)
			{
				MonoSingleton<LobbyScene>.Instance.OnClickNextTutorialBtn();
			}
			MonoSingleton<LobbyScene>.Instance.UILobby.OnInit();
		}
	}
}
