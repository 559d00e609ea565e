/*
 * Runs a reward-box opening dialog. The granted gold and diamonds are first subtracted from the
 * local wallet, and the box animates. Cards are then revealed one per click from a fanned stack,
 * and each revealed card flies to its lobby widget, where currency is credited back. Finally all
 * cards drop into a result grid. Control passes SetShow → OnInit → PlayBoxOpening →
 * PlayNextCard/ShowNextCard (repeated through OnClickBtn) → ShowBoxResult. The state enum and
 * isPlayShowCardAnim gate clicks so reveals cannot overlap, and per-type counters track how many
 * flying cards have lifted a lobby widget into the highlight panel.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient {
	public class UIBoxOpen : UIDialog {
		/// <summary>
		/// Panel that lobby widgets are moved into while cards fly to them; it is hidden once the
		/// result grid appears.
		/// </summary>
		public UIPanel panelHighligh;
		public GameObject goOpenBoxWnd;
		public GameObject goCardPos;
		public GameObject goCardRotRoot;
		public UILabel lbEnableUpgrade;
		public UILabel lbEnableBuy;
		public UILabel lbGrade;
		public GameObject goBoxResultWnd;
		public UIGrid resultCardGrid;
		public Transform boxTrans;
		public UILabel lbCardCnt;
		public GameObject goDummyCards;
		/// <summary>
		/// Template cloned once per card to build the stacked card backs; each clone is hidden as
		/// its card is revealed.
		/// </summary>
		public GameObject goDummyCardPrefabs;
		public UIButton btnResult;
		public CallBack onFinish;
		/// <summary>
		/// Four grade effects built once from the children of one effect prefab, indexed by
		/// material grade minus one in ShowCard.
		/// </summary>
		private GameObject[] lGOGradeEffect;
		private int boxID;
		/// <summary>
		/// One stacked card back per entry of lCard, with the same index.
		/// </summary>
		private List<GameObject> lDummyCard = new List<GameObject>();
		/// <summary>
		/// Rewards in reveal order; SetShow appends to it and OnFinishedPopupHide clears it, so it
		/// is empty only after a previous dialog has fully closed.
		/// </summary>
		private List<UserInfo.sInvenInfo> lCard = new List<UserInfo.sInvenInfo>();
		/// <summary>
		/// Degrees between neighbouring stacked cards; every reveal turns each stacked card by one
		/// step.
		/// </summary>
		private float cardRotateStep = 7f;
		/// <summary>
		/// Index of the next card ShowNextCard reveals; the card at curIndex - 1 is the one on
		/// screen that PlayNextCard flies away.
		/// </summary>
		private int curIndex;
		/// <summary>
		/// Set by a click during the box animation; PlayBoxOpening stops waiting for the animation
		/// when it sees it.
		/// </summary>
		private bool bSkipOpening;
		private eState state;
		/// <summary>
		/// True from the start of a reveal until its rotate tween completes; OnClickBtn ignores
		/// clicks while it is set.
		/// </summary>
		private bool isPlayShowCardAnim;
		/// <summary>
		/// Particles detached from the box prefab and reparented to boxTrans, so they are not
		/// destroyed with goBox and are tracked here instead.
		/// </summary>
		private List<GameObject> remainPaticles = new List<GameObject>();
		private GameObject goBox;
		private Animation boxAnim;
		/// <summary>
		/// Pooled card views, at least ten, indexed like lCard in both the reveal and the result
		/// grid.
		/// </summary>
		private UICardItem[] lUICard;
		private float cardScale = 1.28f;
		/// <summary>
		/// Count of the card currently shown; PlayNextCard captures it as the amount to credit when
		/// a gold or diamond card lands.
		/// </summary>
		private int cardCnt;
		private GameObject goTutorialTouch;
		private float cardRotTime = 0.3f;
		private bool mPlayEpicOpen;
		private bool mPlayLegendOpen;
		private bool mPlayEpicResult;
		private bool mPlayLegendResult;
		/// <summary>
		/// Number of cards in flight to the gold widget. The first one lifts the widget into
		/// panelHighligh, and the landing that sees 1 or less puts it back. Example: two gold cards
		/// in flight give 2; the first landing sees 2 and leaves the widget, then the second sees 1
		/// and restores it, ending at 0.
		/// </summary>
		private int? mChangedGoldWidgetCount = 0;
		private int? mChangedDiaWidgetCount = 0;
		private int? mChangedTeamWidgetCount = 0;
		/// <summary>
		/// Parent the gold widget had when the first in-flight card lifted it; restored when the
		/// last one lands.
		/// </summary>
		private Transform transGoldTargetParent;
		private Transform transDiaTargetParent;
		private Transform transTeamTargetParent;

		public override bool IsShowBackground {
			get {
				return true;
			}
		}

		/// <summary>
		/// Appends the cards and subtracts gold and diamond rewards from MyInfo, so the lobby
		/// totals exclude them until each card lands and PlayNextCard adds its amount back.
		/// </summary>
		public void SetShow(int _boxID, List<UserInfo.sInvenInfo> SIs) {
			boxID = _boxID;
			lCard.AddRange(SIs);
			for (int i = 0; i < SIs.Count; ++i) {
				GoodsType type = MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(SIs[i].ID);
				switch (type) {
					case GoodsType.Gold:
						MonoSingleton<GameMgr>.Instance.MyInfo.SubGold(SIs[i].cnt);
						break;
					case GoodsType.Cash_Dia:
					case GoodsType.Free_Dia:
						MonoSingleton<GameMgr>.Instance.MyInfo.SubDia((ulong)SIs[i].cnt);
						break;
				}
			}
			// Refreshes the lobby so the reduced totals show before the reveal starts.
			MonoSingleton<LobbyScene>.Instance.UILobby.OnInit();
			OnInit();
			OnShow();
		}

		/// <summary>
		/// Resets the dialog for a new box. The tutorial marker, grade effects and card pool are
		/// created once and reused, while the box object and stacked cards are rebuilt on every
		/// call.
		/// </summary>
		public override void OnInit() {
			base.OnInit();
			panelHighligh.gameObject.SetActive(true);
			Helper.ChangePanel(MonoSingleton<UIMgr>.Instance.UIFrontPanel, this.gameObject);
			if (goTutorialTouch == null) {
				goTutorialTouch = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/TutorialTouch.prefab", false);
				Helper.ChangeLayers(goTutorialTouch, base.gameObject.layer);
				goTutorialTouch.transform.parent = base.transform;
			}
			goTutorialTouch.SetActive(false);
			Helper.InitialTransform(goTutorialTouch);
			if (lGOGradeEffect == null) {
				GameObject goEffect = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/UI/OutGame/Item_Grade.prefab", false);
				Helper.ChangeLayers(goEffect, base.gameObject.layer);
				goEffect.transform.parent = this.goOpenBoxWnd.transform;
				Helper.InitialTransform(goEffect);
				goEffect.transform.localPosition = new Vector3(0f, -206f, 0f);
				// Slots 0 to 3 serve grades 1 to 4 through Grade - 1.
				lGOGradeEffect = new GameObject[4];
				lGOGradeEffect[0] = goEffect.transform.FindChild("Common").gameObject;
				lGOGradeEffect[1] = goEffect.transform.FindChild("UnCommon").gameObject;
				lGOGradeEffect[2] = goEffect.transform.FindChild("Rare").gameObject;
				lGOGradeEffect[3] = goEffect.transform.FindChild("Legend").gameObject;
			}
			if (lUICard == null || lUICard.Length < lCard.Count) {
				// At least ten card views are pooled, and both the reveal and the result grid index
				// them by card position. The pool is rebuilt larger when a box yields more cards.
				if (lUICard != null) {
					for (int i = 0; i < lUICard.Length; ++i) {
						Destroy(lUICard[i].gameObject);
					}
				}
				lUICard = new UICardItem[Mathf.Max(10, lCard.Count)];
				for (int i = 0; i < lUICard.Length; ++i) {
					GameObject go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UICardItem.prefab", false);
					lUICard[i] = go.GetComponent<UICardItem>();
					lUICard[i].ResetOffset();
					lUICard[i].EnableCollider(false);
					// Removes every UIPlayAnimation component in the card view's hierarchy; this
					// dialog then drives the card's animations itself through PlayAnim and
					// StopAnim.
					UIPlayAnimation[] uiPlayAni = go.GetComponentsInChildren<UIPlayAnimation>();
					for (int j = 0; j < uiPlayAni.Length; ++j) {
						Destroy(uiPlayAni[j]);
					}
					Transform t = go.transform;
					t.parent = this.goOpenBoxWnd.transform;
					t.localPosition = this.goCardPos.transform.localPosition;
					t.localRotation = Quaternion.identity;
					t.localScale = Vector3.one;
					go.layer = base.gameObject.layer;
					Helper.ChangeLayers(go, base.gameObject.layer);
				}
			}
			for (int i = 0; i < lUICard.Length; ++i) {
				lUICard[i].SetScale(cardScale);
				lUICard[i].gameObject.SetActive(false);
			}
			this.curIndex = 0;
			this.bSkipOpening = false;
			state = eState.OpenBox;
			goOpenBoxWnd.SetActive(true);
			goBoxResultWnd.SetActive(false);
			NGUITools.SetActive(lbEnableUpgrade.gameObject, false);
			NGUITools.SetActive(lbEnableBuy.gameObject, false);
			// A null entry means the box id has no table row; then no box animation plays and
			// reveals start at once.
			RewardBoxTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.GetBoxInfo(boxID);
			if (param != null) {
				// A box left by an earlier call is destroyed together with its detached particles
				// before the new one is created.
				if (goBox != null) {
					for (int i = 0; i < remainPaticles.Count; ++i) {
						DestroyImmediate(remainPaticles[i]);
					}
					DestroyImmediate(goBox);
					remainPaticles.Clear();
					goBox = null;
					boxAnim = null;
				}
				this.goBox = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/" + param.OpenPrefabs + ".prefab", false);
				goBox.SetActive(true);
				goBox.GetComponent<UISprite>().depth = 5;
				goBox.GetComponent<UISprite>().spriteName = param.Icon;
				goBox.transform.parent = boxTrans;
				goBox.transform.localScale = Vector3.one;
				goBox.transform.localPosition = Vector3.zero;
				Helper.ChangeLayers(goBox, base.gameObject.layer);
				boxAnim = goBox.GetComponent<Animation>();
				UIAnimationHelper box = goBox.GetComponent<UIAnimationHelper>();
				if (box != null) {
					// Each particle is moved under boxTrans and recorded, so the next OnInit can
					// destroy it separately from the box.
					for (int i = 0; i < box.particles.Length; ++i) {
						box.particles[i].transform.localScale = Vector3.one;
						box.particles[i].transform.parent = boxTrans;
						remainPaticles.Add(box.particles[i].gameObject);
					}
				}
			}
			// Stacked cards from an earlier box are destroyed, then one new back is created per
			// card.
			for (int i = 0; i < lDummyCard.Count; ++i) {
				Destroy(lDummyCard[i]);
				lDummyCard[i] = null;
			}
			lDummyCard.Clear();
			for (int i = 0; i < lCard.Count; ++i) {
				GameObject go = GameObject.Instantiate(goDummyCardPrefabs) as GameObject;
				go.SetActive(false);
				go.transform.parent = goDummyCards.transform;
				go.transform.position = Vector3.zero;
				go.transform.localPosition = Vector3.zero;
				go.transform.rotation = Quaternion.identity;
				go.transform.localScale = Vector3.one * cardScale;
				lDummyCard.Add(go);
			}
			for (int i = 0; i < lDummyCard.Count; ++i) {
				// With a step of 7, card 0 sits at -7°, card 1 at -14° and card 2 at -21°; depths
				// 30, 29, 28 keep the lower index on top.
				lDummyCard[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -(i + 1) * cardRotateStep));
				lDummyCard[i].GetComponent<UISprite>().depth = 30 - i;
			}
			for (int i = 0; i < lGOGradeEffect.Length; ++i) {
				this.lGOGradeEffect[i].SetActive(false);
			}
			lbCardCnt.text = string.Empty;
			lbGrade.text = string.Empty;
			// Without a box entry the state jumps straight to OpenCard and the stack appears
			// immediately.
			if (param != null) {
				StartCoroutine(PlayBoxOpening());
			} else {
				state = eState.OpenCard;
				for (int i = 0; i < lDummyCard.Count; ++i) {
					lDummyCard[i].SetActive(true);
				}
				StartCoroutine(PlayNextCard());
			}
		}

		/// <summary>
		/// Waits one frame at a time until the box Animation stops or a click sets bSkipOpening. It
		/// then hides the box and its particles, sorts the cards, shows the stack and starts the
		/// first reveal.
		/// </summary>
		IEnumerator PlayBoxOpening() {
			this.isPlayShowCardAnim = true;
			MonoSingleton<SoundManager>.Instance.PlayOnce("ui_boxopen", 1f);
			this.boxAnim.Play();
			while(true) {
				yield return null;
				if (!boxAnim.isPlaying || bSkipOpening) {
					break;
				}
			}
			for (int i = 0; i < remainPaticles.Count; ++i) {
				remainPaticles[i].SetActive(false);
			}
			goBox.SetActive(false);
			// Sorting happens here, before the first reveal, so both the reveal order and the
			// result grid follow the sorted order.
			SortCard();
			for (int i = 0; i < lDummyCard.Count; ++i) {
				lDummyCard[i].SetActive(true);
			}
			StartCoroutine(PlayNextCard());
			yield return new WaitForSeconds(0.5f);
			// OpenCard is set 0.5 s after the first reveal starts, so OnClickBtn ignores clicks
			// until then.
			state = eState.OpenCard;
		}

		/// <summary>
		/// Two non-materials compare equal, and a non-material sorts before any material. Two
		/// materials sort ascending by grade sort value times count; for example, value 2 with
		/// count 5 (10) comes before value 3 with count 4 (12). List.Sort is unstable, so equal
		/// entries may change order.
		/// </summary>
		void SortCard() {
			lCard.Sort(delegate (UserInfo.sInvenInfo lv, UserInfo.sInvenInfo rv) {
				GoodsType ltype = MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(lv.ID);
				GoodsType rtype = MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(rv.ID);
				if (Helper.IsMaterial(lv.ID) == false && Helper.IsMaterial(rv.ID) == false) {
					return 0;
				}
				if (Helper.IsMaterial(lv.ID) == false) {
					return -1;
				}
				if (Helper.IsMaterial(rv.ID) == false) {
					return 1;
				}
				MaterialTable.Base.Param lm = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(lv.ID);
				MaterialTable.Base.Param rm = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(rv.ID);
				int lscore = Helper.GetGradeSortValue((GameData.eGrade)lm.Grade) * lv.cnt;
				int rscore = Helper.GetGradeSortValue((GameData.eGrade)rm.Grade) * rv.cnt;
				return lscore.CompareTo(rscore);
			});
		}

		/// <summary>
		/// Clears the previous reveal's labels and effects, flies the previous card (curIndex - 1)
		/// to its lobby widget, then starts ShowNextCard. When curIndex is 0, no card flies.
		/// </summary>
		IEnumerator PlayNextCard() {
			Debug.Log("PlayNextCard");
			this.isPlayShowCardAnim = true;
			NGUITools.SetActive(lbEnableUpgrade.gameObject, false);
			NGUITools.SetActive(lbEnableBuy.gameObject, false);
			this.goTutorialTouch.SetActive(false);
			// Stops a pending grade label so it cannot land on the next card; this works only
			// because ShowCard starts SetGrade by name.
			StopCoroutine("SetGrade");
			if (this.mPlayEpicOpen) {
				mPlayEpicOpen = false;
				MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_BoderLine_Rare_Open");
			}
			if (this.mPlayLegendOpen) {
				mPlayLegendOpen = false;
				MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_BoderLine_Legend_Open");
			}
			for (int i = 0; i < lGOGradeEffect.Length; ++i) {
				lGOGradeEffect[i].SetActive(false);
			}
			lbGrade.text = string.Empty;
			lbCardCnt.text = string.Empty;
			bool bMoveCard = false;
			if (this.curIndex != 0) {
				bMoveCard = true;
				int moveCardIndex = curIndex - 1;
				if (moveCardIndex >= 0) {
					// Captured before ShowNextCard lets ShowCard overwrite cardCnt, because the
					// landing callback that credits it runs later.
					int oldCardCnt = cardCnt;
					lUICard[moveCardIndex].UpdateData();
					lUICard[moveCardIndex].PlayAnim("BoxOpen");
					float punchTime = 0.25f;
					Vector3 destPos = Vector3.zero;
					GameObject goTarget = null;
					GoodsType goodsType = lUICard[moveCardIndex].ItemData.type;
					switch (goodsType) {
						case GoodsType.Character:
						case GoodsType.Dice:
						case GoodsType.Foothold:
							goTarget = MonoSingleton<LobbyScene>.Instance.UILobby.GetTeamWidget();
							destPos = goTarget.transform.position;
							// Only the first card in flight to this widget lifts it and records
							// its parent. If the widget already sits under panelHighligh, the
							// lobby reset runs before the parent is read.
							if (mChangedTeamWidgetCount < 1) {
								if (goTarget.transform.parent == this.panelHighligh.transform) {
									MonoSingleton<LobbyScene>.Instance.UILobby.ResetWidget_TeamMgr();
								}
								transTeamTargetParent = goTarget.transform.parent;
								Helper.ChangePanel(panelHighligh, goTarget);
							}
							mChangedTeamWidgetCount += 1;
							break;
						case GoodsType.Gold:
							goTarget = MonoSingleton<LobbyScene>.Instance.UILobby.GetGoldWidget();
							destPos = goTarget.transform.position;
							if (mChangedGoldWidgetCount < 1) {
								if (goTarget.transform.parent == this.panelHighligh.transform) {
									MonoSingleton<LobbyScene>.Instance.UILobby.ResetWidget_Gold();
								}
								transGoldTargetParent = goTarget.transform.parent;
								Helper.ChangePanel(panelHighligh, goTarget);
							}
							mChangedGoldWidgetCount += 1;
							break;
						case GoodsType.Cash_Dia:
						case GoodsType.Free_Dia:
							goTarget = MonoSingleton<LobbyScene>.Instance.UILobby.GetDiaWidget();
							destPos = goTarget.transform.position;
							if (mChangedDiaWidgetCount < 1) {
								if (goTarget.transform.parent == this.panelHighligh.transform) {
									MonoSingleton<LobbyScene>.Instance.UILobby.ResetWidget_Dia();
								}
								transDiaTargetParent = goTarget.transform.parent;
								Helper.ChangePanel(panelHighligh, goTarget);
							}
							mChangedDiaWidgetCount += 1;
							break;
					}
					// Waits out the full BoxOpen clip before the card moves. ShowNextCard starts
					// only after this, so the next card appears after the clip as well.
					yield return new WaitForSeconds(lUICard[moveCardIndex].anim["BoxOpen"].length);
					MonoSingleton<SoundManager>.Instance.PlayOnce("ui_reward_cardmove", 1f);
					lUICard[moveCardIndex].goScale.transform.DOScale(Vector3.one * 0.3f, cardRotTime);
					// The card shrinks to 0.3 scale while moving to the widget in cardRotTime. On
					// landing it is hidden, gold or free diamonds are credited with oldCardCnt and
					// the money display refreshes.
					lUICard[moveCardIndex].transform.DOMove(destPos, cardRotTime).SetEase(Ease.OutExpo).OnComplete(delegate {
						lUICard[moveCardIndex].gameObject.SetActive(false);
						ParticleSystem ps = null;
						switch (goodsType) {
							case GoodsType.Character:
							case GoodsType.Dice:
							case GoodsType.Foothold:
								ps = MonoSingleton<EffectMgr>.Instance.AttachPlay("FX_Result_Button", goTarget.transform, goTarget.transform.position, false);
								break;
							case GoodsType.Gold:
								MonoSingleton<GameMgr>.Instance.MyInfo.AddGold(oldCardCnt);
								MonoSingleton<LobbyScene>.Instance.UILobby.UpdateMoneyInfo(true);
								ps = MonoSingleton<EffectMgr>.Instance.Play("FX_Result_Gold", goTarget.transform.position, false, false);
								Helper.SetLayer(ps.gameObject, 15, true);
								break;
							case GoodsType.Free_Dia:
							case GoodsType.Cash_Dia:
								MonoSingleton<GameMgr>.Instance.MyInfo.AddFreeDia((ulong)oldCardCnt);
								MonoSingleton<LobbyScene>.Instance.UILobby.UpdateMoneyInfo(true);
								ps = MonoSingleton<EffectMgr>.Instance.Play("FX_Result_Diamond", goTarget.transform.position, false, false);
								Helper.SetLayer(ps.gameObject, 15, true);
								break;
						}
						float punchSize = 1.2f;
						goTarget.transform.DOPunchScale(Vector3.one * 0.1f, punchTime, 0, 0f);
						// Tweens the widget to its own current local position, so nothing moves;
						// the completion fires after punchSize (1.2 s) and decides whether to
						// return the widget.
						goTarget.transform.DOLocalMove(goTarget.transform.localPosition, punchSize).OnComplete(() => {
							bool bChangeParent = false;
							Transform targetParent = null;
							switch (goodsType) {
								case GoodsType.Character:
								case GoodsType.Dice:
								case GoodsType.Foothold:
									// The landing that sees a count of 1 or less puts the widget
									// back under the lobby panel at its recorded parent; every
									// landing decrements the count.
									if (mChangedTeamWidgetCount <= 1) {
										bChangeParent = true;
									}
									mChangedTeamWidgetCount -= 1;
									targetParent = transTeamTargetParent;
									break;
								case GoodsType.Gold:
									if (mChangedGoldWidgetCount <= 1) {
										bChangeParent = true;
									}
									mChangedGoldWidgetCount -= 1;
									targetParent = transGoldTargetParent;
									break;
								case GoodsType.Free_Dia:
								case GoodsType.Cash_Dia:
									if (mChangedDiaWidgetCount <= 1) {
										bChangeParent = true;
									}
									mChangedDiaWidgetCount -= 1;
									targetParent = transDiaTargetParent;
									break;
							}
							if (bChangeParent) {
								Helper.ChangePanel(MonoSingleton<LobbyScene>.Instance.UILobby.GetComponent<UIPanel>(), targetParent, goTarget);
							}
						});
					});
				}
			}
			// Runs after the previous card's flight has started, or at once for the first card.
			StartCoroutine(ShowNextCard(bMoveCard));
		}

		/// <summary>
		/// If cards remain, the next pooled view is tilted by -step under goCardRotRoot and the
		/// root rotates to 0 while every stacked card turns +step. With step 7, card 1 goes from
		/// -14° to -7°, where card 0 was. After all cards are revealed, the state becomes
		/// ShowResult and the grid follows one second later.
		/// </summary>
		IEnumerator ShowNextCard(bool bMoveCard) {
			if (this.curIndex < lCard.Count) {
				var startCardRot = new Vector3(0, 0, -cardRotateStep);
				var finalRot = new Vector3(0, 0, 0);
				UserInfo.sInvenInfo card = lCard[curIndex];
				// The view is first placed in goOpenBoxWnd's space, then reparented to the
				// rotating root; assigning transform.parent keeps the world position.
				lUICard[curIndex].transform.parent = goOpenBoxWnd.transform;
				lUICard[curIndex].transform.localPosition = this.goCardPos.transform.localPosition;
				lUICard[curIndex].transform.parent = this.goCardRotRoot.transform;
				this.goCardRotRoot.transform.localRotation = Quaternion.Euler(startCardRot);
				int rotIndex = curIndex;
				goCardRotRoot.transform.DOLocalRotate(finalRot, cardRotTime).OnComplete(() => {
					// Detaching the card when the rotation ends keeps it from turning when the
					// next reveal resets the root's rotation.
					lUICard[rotIndex].transform.parent = goOpenBoxWnd.transform;
					this.isPlayShowCardAnim = false;
				});
				for (int i = 0; i < lDummyCard.Count; ++i) {
					var dummyCardRot = new Vector3(0, 0, lDummyCard[i].transform.localRotation.eulerAngles.z + cardRotateStep);
					lDummyCard[i].transform.DOLocalRotate(dummyCardRot, cardRotTime);
				}
				yield return new WaitForSeconds(0.2f);
				ShowCard(card);
				// Incremented only after ShowCard, because ShowCard indexes lUICard and lDummyCard
				// by curIndex.
				this.curIndex++;
			} else {
				state = eState.ShowResult;
				yield return new WaitForSeconds(1f);
				StartCoroutine(ShowBoxResult());
			}
		}

		/// <summary>
		/// Delays the grade label by 0.45 s; it is started by name so PlayNextCard can stop it.
		/// </summary>
		IEnumerator SetGrade(int grade) {
			yield return new WaitForSeconds(0.45f);
			lbGrade.text = NJGLocalization.GetBold("name_card_grade_" + grade);
			lbGrade.effectColor = Helper.GetGradeOutlineColor((GameData.eGrade)grade);
		}

		/// <summary>
		/// Fills the view at curIndex. Gold, diamonds and Money show "+count" on a generic view
		/// with id -1 and no grade. Any other id is read as a material: it shows "xcount" with a
		/// grade label and effect, and Character and Dice pieces show the character or dice they
		/// belong to.
		/// </summary>
		void ShowCard(UserInfo.sInvenInfo card) {
			if (MonoSingleton<GameMgr>.Instance.IsTutorial()) {
				goTutorialTouch.SetActive(true);
			}
			UICardItemData itemData = null;
			GoodsType type = MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(card.ID);
			// Any earlier glow is returned to the pool first, so only one glow shows.
			MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Card_Glow");
			MonoSingleton<EffectMgr>.Instance.Play("FX_Card_Glow", lUICard[curIndex].gameObject.transform.position, true, false);
			MonoSingleton<SoundManager>.Instance.PlayOnce("ui_reward_card", 1f);
			MonoSingleton<SoundManager>.Instance.PlayOnce("ui_reward_cardeffect", 1f);
			this.lDummyCard[curIndex].SetActive(false);
			Helper.StopInit(lUICard[curIndex].anim);
			lUICard[curIndex].SetScale(cardScale);
			cardCnt = card.cnt;
			if (type == GoodsType.Gold || type == GoodsType.Free_Dia || type == GoodsType.Cash_Dia || type == GoodsType.Money) {
				lbCardCnt.text = "+" + card.cnt;
				Helper.ToBold(lbCardCnt);
				itemData = new UICardItemData(-1, type, UICardItemData.eState.Holding, null);
				itemData.IsEnableClick = false;
				itemData.IsShowSlider = false;
				lUICard[curIndex].gameObject.SetActive(true);
				lUICard[curIndex].UpdateData(itemData);
				lbGrade.text = string.Empty;
			} else {
				int nHoldCur = 0;
				int nHoldMax = 0;
				MaterialTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(card.ID);
				lbCardCnt.text = "x" + card.cnt;
				Helper.ToBold(lbCardCnt);
				StartCoroutine("SetGrade", param.Grade);
				// Grade is used as a 1-based index into the four grade effects.
				lGOGradeEffect[param.Grade - 1].SetActive(true);
				switch (type) {
					case GoodsType.Character:
						if (MonoSingleton<GameMgr>.Instance.GameTableData.GetCharaMaterialHoldCount(param.Index, out nHoldCur, out nHoldMax)) {
							if (MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece(param.Index) != null) {
								UserInfo.sCharacterInfo info = MonoSingleton<GameMgr>.Instance.MyInfo.GetCharacterInfo(MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece(param.Index).Index);
								if (info != null) {
									// Marks a new card when the owned entry is still level 1 and
									// the held count equals this drop minus one; for example, a
									// drop of 5 with 4 held.
									if (info.level == 1 && card.cnt - 1 == nHoldCur) {
										Helper.SetNewCard(GoodsType.Character, MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece(param.Index).Index, -1);
									}
								}
							}
							// The upgrade label shows once the held count reaches a positive
							// maximum.
							if (nHoldMax > 0 && nHoldCur >= nHoldMax) {
								NGUITools.SetActive(lbEnableUpgrade.gameObject, true);
							}
						}
						itemData = new UICardItemData(MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece(param.Index), GoodsType.Character, UICardItemData.eState.Holding, null);
						itemData.IsEnableClick = false;
						itemData.IsShowSlider = false;
						lUICard[curIndex].gameObject.SetActive(true);
						lUICard[curIndex].UpdateData(itemData);
						break;
					case GoodsType.Dice:
						if (MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceMaterialHoldCount(param.Index, out nHoldCur, out nHoldMax)) {
							if (MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece(param.Index) != null) {
								UserInfo.sDiceInfo info = MonoSingleton<GameMgr>.Instance.MyInfo.GetDice(MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece(param.Index).Index);
								if (info != null) {
									if (info.level == 1 && card.cnt - 1 == nHoldCur) {
										Helper.SetNewCard(GoodsType.Dice, MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece(param.Index).Index, -1);
									}
								}
							}
							if (nHoldMax > 0 && nHoldCur >= nHoldMax) {
								NGUITools.SetActive(lbEnableUpgrade.gameObject, true);
							}
						}
						itemData = new UICardItemData(MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece(param.Index), GoodsType.Dice, UICardItemData.eState.Holding, null);
						itemData.IsEnableClick = false;
						itemData.IsShowSlider = false;
						lUICard[curIndex].gameObject.SetActive(true);
						lUICard[curIndex].UpdateData(itemData);
						break;
				}
				// Epic and legend get a border effect, and the flag lets PlayNextCard return it to
				// the pool on the next click.
				switch ((GameData.eGrade)param.Grade) {
					case GameData.eGrade.epic:
						mPlayEpicOpen = true;
						MonoSingleton<EffectMgr>.Instance.Play("FX_BoderLine_Rare_Open", lUICard[curIndex].gameObject.transform.position, true, false);
						break;
					case GameData.eGrade.legend:
						mPlayLegendOpen = true;
						MonoSingleton<EffectMgr>.Instance.Play("FX_BoderLine_Legend_Open", lUICard[curIndex].gameObject.transform.position, true, false);
						break;
				}
			}
		}

		/// <summary>
		/// Checks run in order: ignored during the result; a click during the box animation only
		/// requests a skip; ignored while a reveal animates or before OpenCard. With 3 cards,
		/// clicks at curIndex 1 and 2 reveal the next card, and the click at 3 flies the last card
		/// and leads to the result.
		/// </summary>
		public void OnClickBtn() {
			if (state == eState.ShowResult) {
				return;
			}
			if (boxAnim != null) {
				if (boxAnim.isPlaying) {
					bSkipOpening = true;
					return;
				}
			}
			if (isPlayShowCardAnim == true) {
				return;
			}
			if (state != eState.OpenCard) {
				return;
			}
			if (curIndex > lCard.Count) {
				return;
			}
			StartCoroutine(PlayNextCard());
		}

		/// <summary>
		/// Returns the team widget under the lobby's transLeftBottom, then after 0.5 s swaps to the
		/// result window and moves every pooled view under the dialog root.
		/// </summary>
		IEnumerator ShowBoxResult() {
			GameObject goTarget = MonoSingleton<LobbyScene>.Instance.UILobby.GetTeamWidget();
			Helper.ChangePanel(MonoSingleton<LobbyScene>.Instance.UILobby.GetComponent<UIPanel>(), MonoSingleton<LobbyScene>.Instance.UILobby.transLeftBottom, goTarget);
			yield return new WaitForSeconds(0.5f);
			panelHighligh.gameObject.SetActive(false);
			goOpenBoxWnd.SetActive(false);
			goBoxResultWnd.SetActive(true);
			for (int i = 0; i < lUICard.Length; ++i) {
				lUICard[i].transform.parent = base.transform;
				lUICard[i].StopAnim();
			}
			// Columns follow the card count: more than 10 gives 6 per line, 9 or 10 give 5, and 8
			// or fewer give 4; for example, 9 cards lay out 5 and 4.
			if (lCard.Count > 10) {
				resultCardGrid.maxPerLine = 6;
			} else if (lCard.Count > 8) {
				resultCardGrid.maxPerLine = 5;
			} else {
				resultCardGrid.maxPerLine = 4;
			}
			for (int i = 0; i < lCard.Count; ++i) {
				// Cards beyond the pool size are left out of the grid.
				if (i >= lUICard.Length) {
					break;
				}
				lUICard[i].SetScale(0.735f);
				lUICard[i].transform.parent = resultCardGrid.transform;
				lUICard[i].UpdateData();
				if (lUICard[i].ItemData.type == GoodsType.Gold || lUICard[i].ItemData.type == GoodsType.Free_Dia || lUICard[i].ItemData.type == GoodsType.Cash_Dia || lUICard[i].ItemData.type == GoodsType.Money) {
					lUICard[i].SetCount("+" + lCard[i].cnt);
				} else {
					lUICard[i].SetCount("x" + lCard[i].cnt);
				}
			}
			resultCardGrid.Reposition();
			// Grid positions are read one frame after Reposition.
			yield return null;
			float fallTime = 0.15f;
			float nextCardFallTime = 0.15f;
			float finalAnimTime = 0.5f;
			for (int i = 0; i < lCard.Count; ++i) {
				if (i >= lUICard.Length) {
					break;
				}
				lUICard[i].gameObject.SetActive(true);
				Vector3 localPos = lUICard[i].transform.localPosition;
				Vector3 initLocalPos = localPos;
				// Each card starts 720 units above its grid slot and falls in 0.15 s, and the next
				// starts 0.15 s later; 6 cards take about 0.9 s plus the final 0.5 s.
				initLocalPos.y += 720;
				lUICard[i].transform.localPosition = initLocalPos;
				lUICard[i].PlayAnim("BoxResult01");
				lUICard[i].transform.DOLocalMove(localPos, fallTime);
				yield return new WaitForSeconds(nextCardFallTime);
			}
			yield return new WaitForSeconds(finalAnimTime);
			if (MonoSingleton<GameMgr>.Instance.IsTutorial()) {
				goTutorialTouch.SetActive(true);
				goTutorialTouch.transform.position = btnResult.transform.position;
			} else {
				goTutorialTouch.SetActive(false);
			}
			for (int i = 0; i < lCard.Count; ++i) {
				if (i >= lUICard.Length) {
					break;
				}
				GoodsType type = lUICard[i].ItemData.type;
				switch (type) {
					case GoodsType.Character:
					case GoodsType.Dice:
						// The grade comes from the material table through the piece id of the
						// character or dice.
						int piece = 0;
						if (lUICard[i].ItemData.type == GoodsType.Character) {
							piece = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(lUICard[i].ItemData.ID).CharacterPiece;
						} else if (lUICard[i].ItemData.type == GoodsType.Dice) {
							piece = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(lUICard[i].ItemData.ID).DicePiece;
						}
						MaterialTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterial(piece);
						switch ((GameData.eGrade)param.Grade) {
							case GameData.eGrade.epic:
								mPlayEpicResult = true;
								MonoSingleton<EffectMgr>.Instance.Play("FX_BoderLine_Rare_Result", lUICard[i].gameObject.transform.position, true, false);
								break;
							case GameData.eGrade.legend:
								mPlayLegendResult = true;
								MonoSingleton<EffectMgr>.Instance.Play("FX_BoderLine_Legend_Result", lUICard[i].gameObject.transform.position, true, false);
								break;
						}
						break;
				}
				lUICard[i].PlayAnim("BoxResult02");
			}
		}

		public override void OnBtnClose() {
			base.OnBtnClose();
		}

		/// <summary>
		/// Tears down the dialog. DOTween.Clear kills all running tweens, so pending landing
		/// callbacks may never run, and the widget counters are reset here instead. Only goBox is
		/// destroyed; its particles and the stacked cards remain until the next OnInit.
		/// </summary>
		public override void OnFinishedPopupHide() {
			base.OnFinishedPopupHide();
			if (this.mPlayEpicResult) {
				mPlayEpicResult = false;
				MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_BoderLine_Rare_Result");
			}
			if (this.mPlayLegendResult) {
				mPlayLegendResult = false;
				MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_BoderLine_Legend_Result");
			}
			DOTween.Clear(false);
			mChangedGoldWidgetCount = 0;
			mChangedDiaWidgetCount = 0;
			mChangedTeamWidgetCount = 0;
			MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Result_Gold");
			MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Result_Diamond");
			MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Result_Button");
			if (goBox != null) {
				DestroyImmediate(goBox);
				goBox = null;
				boxAnim = null;
			}
			// Emptied so the next SetShow starts without the previous box's cards.
			lCard.Clear();
			if (MonoSingleton<GameMgr>.Instance.IsOpenBoxTutorial()) {
				MonoSingleton<LobbyScene>.Instance.OnClickNextTutorialBtn();
			}
			MonoSingleton<LobbyScene>.Instance.UILobby.IsPlayRewardGame = false;
			MonoSingleton<UIMgr>.Instance.PopUI();
			Events.Invoke(EventEnum.OnFinishBoxOpen);
		}

		/// <summary>
		/// OpenBox covers the box animation, OpenCard the per-click reveals, and ShowResult the
		/// grid; OnClickBtn advances only in OpenCard.
		/// </summary>
		private enum eState {
			OpenBox = 0,
			OpenCard = 1,
			ShowResult = 2
		}
	}
}
