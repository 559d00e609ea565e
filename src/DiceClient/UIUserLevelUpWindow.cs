/*
 * Runs the level-up reward dialog in three stages: an info view with the new level, a box view
 * where reward cards are revealed one click at a time and fly to their counters, and a result view
 * with all cards in a grid. OnInit builds the reward list from the experience table and takes the
 * gold and diamond amounts back off the player, so each card can add its share as it lands. It
 * also prepares a reused pool of card widgets and a tilted stack of dummy cards. PlayNextCard and
 * ShowNextCard advance curIndex, while isPlayShowCardAnim blocks clicks until the running
 * animation ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using static GameTable;

namespace DiceClient
{
    public class UIUserLevelUpWindow : UIDialog
    {
        public GameObject goInfoWnd;
        public GameObject goOpenBoxWnd;
        public GameObject goResultWnd;
        public GameObject goGoldPos;
        public GameObject goDiaPos;
        public GameObject goUserInfoPos;
        public GameObject goUserInfoPos_2;
        public GameObject goCardPos;
        public GameObject goCardRotRoot;
        public GameObject goDummyCards;
        public GameObject goDummyCardPrefabs;
        /// <summary>
        /// Set while a card is opening, flying or swinging in; OnClickBtn ignores clicks until a
        /// tween callback or the result branch clears it.
        /// </summary>
        private bool isPlayShowCardAnim = false;

        public UIGrid resultCardGrid;

        public UILabel lbCardCnt;
        public UIUserInfo uiUserInfo;
        public UIUserInfo uiUserInfo_inforeward;

        public UILabel lbGold;
        public UILabel lbDia;
        public UILabel lbUserLevel;
        public UILabel lbMaxmana;
        public UISlider sliderExp;
        public ParticleSystem psLevelUp;



        public UIButton btnOk;
        public Animation sliderAnim;

        enum eState
        {
            OpenBox,
            OpenCard,
            ShowResult,
        }

        /// <summary>
        /// Index of the next reward to reveal; the card at curIndex - 1 is the one on screen.
        /// </summary>
        private int curIndex = 0;
        private List<UserInfo.sInvenInfo> lCard = new List<UserInfo.sInvenInfo>();
        /// <summary>
        /// Pool of ten card widgets, created on the first OnInit and reused by later showings.
        /// </summary>
        private UICardItem[] lUICard = null;
        /// <summary>
        /// Count of the card currently shown; ShowCard overwrites it for each new card.
        /// </summary>
        private int cardCnt = 0;
        private List<GameObject> lDummyCard = new List<GameObject>();
        private AudioSource playSound;
        private EXPTable.Level.Param levelData = null;
        /// <summary>
        /// Degrees of tilt between neighbouring dummy cards, and also the angle a new card swings
        /// in from.
        /// </summary>
        private float cardRotateStep = 7.0f;
        private float cardScale = 1.28f;
        private float cardRotTime = 0.3f;
        private float numDuration = 0.5f;

        private eState state;

        /// <summary>
        /// StopAllCoroutines ends any coroutine running on this component, including card
        /// coroutines from an earlier showing. It does not cancel the ChangeInfo call that OnInit
        /// schedules with Invoke.
        /// </summary>
        public void SetShow()
        {
            OnInit();
            OnShow();

            StopAllCoroutines();
        }

        /// <summary>
        /// Requires experience table rows for the current level and the level below it. The
        /// difference in MaxMana between the two rows becomes an optional mana card.
        /// </summary>
        public override void OnInit()
        {
            base.OnInit();

            EXPTable.Level.Param FrontlevelData = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(MonoSingleton<GameMgr>.Instance.MyInfo.Level - 1);
            levelData = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(MonoSingleton<GameMgr>.Instance.MyInfo.Level);
            lCard.Clear();

            int manareward = levelData.MaxMana - FrontlevelData.MaxMana;
            if (manareward > 0)
            {
                lCard.Add(new UserInfo.sInvenInfo(53, manareward));
            }

            lCard.Add(new UserInfo.sInvenInfo(13, levelData.RewardGold));
            lCard.Add(new UserInfo.sInvenInfo(11, levelData.RewardDia));

            // Gold and diamond rewards are subtracted here and added back one card at a time in
            // PlayNextCard, so the counters climb as cards land. A mana card changes no balance.
            for (int i = 0; i < lCard.Count; i++)
            {
                GoodsType type = MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(lCard[i].ID);
                switch (type)
                {
                    case GoodsType.Gold:
                        MonoSingleton<GameMgr>.Instance.MyInfo.SubGold(lCard[i].cnt);
                        break;
                    case GoodsType.Free_Dia:
                    case GoodsType.Cash_Dia:
                        MonoSingleton<GameMgr>.Instance.MyInfo.SubDia((ulong)lCard[i].cnt);
                        break;
                }
            }


            curIndex = 0;
            // The pool is created only once; later showings only reset the scale and hide the ten
            // cards below.
            if (lUICard == null)
            {
                lUICard = new UICardItem[10];
                for (int i = 0; i < lUICard.Length; i++)
                {
                    GameObject go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UICardItem.prefab", false);
                    lUICard[i] = go.GetComponent<UICardItem>();
                    lUICard[i].ResetOffset();
                    lUICard[i].EnableCollider(false);

                    // 패널 깊이를 다르게 설정하기 때문에 card의 애니메이션은 모두 제거 한다.
                    UIPlayAnimation[] anims = go.GetComponentsInChildren<UIPlayAnimation>();
                    foreach (UIPlayAnimation anim in anims)
                        Destroy(anim);

                    // Each card starts under the box view at the reveal position and on this
                    // window's layer.
                    Transform tr = go.transform;
                    tr.parent = goOpenBoxWnd.transform;
                    tr.localPosition = goCardPos.transform.localPosition;
                    tr.localRotation = Quaternion.identity;
                    tr.localScale = Vector3.one;
                    go.layer = gameObject.layer;
                    Helper.ChangeLayers(go, gameObject.layer);
                }
            }
            for (int i = 0; i < lUICard.Length; i++)
            {
                lUICard[i].SetScale(cardScale);
                lUICard[i].gameObject.SetActive(false);
            }

            // Dummy cards are rebuilt on every showing, one per reward, so their count matches
            // lCard.
            for (int i = 0; i < lDummyCard.Count; i++)
            {
                Destroy(lDummyCard[i]);
                lDummyCard[i] = null;
            }
            lDummyCard.Clear();

            for (int i = 0; i < lCard.Count; i++)
            {
                GameObject go = GameObject.Instantiate(goDummyCardPrefabs);
                go.SetActive(false);
                go.transform.parent = goDummyCards.transform;
                go.transform.position = Vector3.zero;
                go.transform.localPosition = Vector3.zero;
                go.transform.rotation = Quaternion.identity;
                go.transform.localScale = Vector3.one * cardScale;

                lDummyCard.Add(go);
            }
            for (int i = 0; i < lDummyCard.Count; i++)
            {
                // Dummy i is tilted -(i+1)*7 degrees with depth 30 - i. With three rewards, the
                // stack sits at -7, -14 and -21 degrees, with the first card on top.
                lDummyCard[i].transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -(i + 1) * cardRotateStep));
                lDummyCard[i].GetComponent<UISprite>().depth = 30 - i;
            }

            lbCardCnt.text = string.Empty;
            MonoSingleton<LobbyScene>.Instance.StopExpParticle();

            goInfoWnd.SetActive(true);
            goOpenBoxWnd.SetActive(false);
            goResultWnd.SetActive(false);

            // The main info panel shows the previous level with its bar. Once total Exp has
            // reached the new level's threshold, the clamp in UIUserInfo caps progress and the bar
            // reads full.
            uiUserInfo.UpdateInfo(MonoSingleton<GameMgr>.Instance.MyInfo.Level - 1, true, true);
            uiUserInfo_inforeward.UpdateInfo(MonoSingleton<GameMgr>.Instance.MyInfo.Level, true, false);
            uiUserInfo_inforeward.gameObject.SetActive(false);
            UpdateUserInfo();

            // Max mana starts at the previous level's value and is raised when the mana card
            // lands.
            lbMaxmana.text = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaxMana(MonoSingleton<GameMgr>.Instance.MyInfo.Level - 1).ToString();

            // The clip is kept so OnFinishedPopupHide can stop it if it is still held when the
            // dialog hides.
            playSound = MonoSingleton<SoundManager>.Instance.PlayOnce("ui_userlevelup", 1.0f);

            psLevelUp.Stop();
            psLevelUp.Play();
            sliderAnim.Stop();
            sliderAnim.Play();

            // After two seconds, ChangeInfo relabels the info panel with the new level without
            // moving its bar.
            Invoke("ChangeInfo", 2.0f);
        }

        void ChangeInfo()
        {
            uiUserInfo.UpdateInfo(MonoSingleton<GameMgr>.Instance.MyInfo.Level, false, false);
        }


        /// <summary>
        /// Refreshes the gold and diamond counters, the level label and the exp bar. With
        /// rollEffect, the counters animate toward the current totals instead of being set at once.
        /// </summary>
        public void UpdateUserInfo(bool rollEffect = false)
        {
            {
                Helper.StopInit(lbGold.GetComponent<Animation>());
                Helper.StopInit(lbDia.GetComponent<Animation>());

                if (rollEffect == true)
                {
                    lbGold.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
                    lbDia.GetComponent<NumberRollEffect>().MoveToTime(MonoSingleton<GameMgr>.Instance.MyInfo.Dia);
                }
                else
                {
                    lbGold.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Gold);
                    lbDia.GetComponent<NumberRollEffect>().InitValue(MonoSingleton<GameMgr>.Instance.MyInfo.Dia);
                }
            }

            {
                UserInfo myINfo = MonoSingleton<GameMgr>.Instance.MyInfo;

                lbUserLevel.text = string.Format("{0}", myINfo.Level);

                EXPTable.Level.Param curLevelParam = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(myINfo.Level);
                EXPTable.Level.Param nextLevelParam = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(myINfo.Level + 1);

                if (nextLevelParam == null)
                {
                    int curExp = myINfo.Exp;

                    sliderExp.value = 1.0f;
                }
                else
                {
                    int needExp = 0;
                    int curExp = myINfo.Exp;
                    int realExp = 0;

                    if (curLevelParam != null)
                    {
                        // Same progress rule as UIUserInfo: thresholds 100 and 250 with Exp 175
                        // give a half-full bar.
                        needExp = nextLevelParam.EXP - curLevelParam.EXP;
                        realExp = (int)Mathf.Clamp(myINfo.Exp - curLevelParam.EXP, 0, needExp);
                    }
                    else
                    {
                        realExp = myINfo.Exp;
                        needExp = nextLevelParam.EXP;
                    }

                    sliderExp.value = (float)realExp / needExp;
                }
            }

        }

        /// <summary>
        /// Hands over from the info view to the box view, shows the dummy stack and reveals the
        /// first card; with curIndex 0, no card is moved yet.
        /// </summary>
        public void OnBtnOpenWindow()
        {
            uiUserInfo_inforeward.gameObject.SetActive(true);

            goInfoWnd.SetActive(false);
            goOpenBoxWnd.SetActive(true);
            goResultWnd.SetActive(false);

            for (int i = 0; i < lDummyCard.Count; i++)
            {
                lDummyCard[i].SetActive(true);
            }

            state = eState.OpenBox;

            StartCoroutine(PlayNextCard());
        }

        /// <summary>
        /// Clicks do nothing on the result view or mid-animation. With three rewards, opening shows
        /// card 0, and clicks one and two each fly the shown card and reveal the next. Click three
        /// flies card 2, and since curIndex then equals the count, it leads to the result view.
        /// </summary>
        public void OnClickBtn()
        {
            if (state == eState.ShowResult)
                return;

            if (isPlayShowCardAnim == true)
                return;

            if (curIndex > lCard.Count)
                return;

            StartCoroutine(PlayNextCard());
        }

        /// <summary>
        /// Opens the card shown at curIndex - 1, flies it to the counter that matches its goods
        /// type and credits it there, then starts ShowNextCard to reveal the next card or finish.
        /// </summary>
        private IEnumerator PlayNextCard()
        {
            isPlayShowCardAnim = true;
            lbCardCnt.text = string.Empty;

            bool bMoveCard = false;

            if (curIndex != 0)
            {
                bMoveCard = true;

                int moveCardIndex = curIndex - 1;
                if (moveCardIndex >= 0)
                {
                    // Captured now because ShowCard overwrites cardCnt with the next card's count
                    // about 0.2 seconds into ShowNextCard, before this card's 0.3-second flight
                    // finishes.
                    int oldCardCnt = cardCnt;

                    lUICard[moveCardIndex].UpdateData();
                    lUICard[moveCardIndex].PlayAnim("BoxOpen");
                    float punchTime = 0.25f;
                    Vector3 destPos = Vector3.zero;
                    GameObject goTarget = null;
                    GoodsType goodsType = lUICard[moveCardIndex].ItemData.type;
                    switch (goodsType)
                    {
                        case GoodsType.Gold:
                            goTarget = goGoldPos;
                            destPos = goTarget.transform.position;
                            break;
                        case GoodsType.Free_Dia:
                        case GoodsType.Cash_Dia:
                            goTarget = goDiaPos;
                            destPos = goTarget.transform.position;
                            break;
                        case GoodsType.Mana:
                            // 최대 마나는 경험치 옆애 보여주기 때문에 exp Slider 가져 온다.
                            goTarget = goUserInfoPos;
                            // A mana card pulses goUserInfoPos but lands at goUserInfoPos_2.
                            destPos = goUserInfoPos_2.transform.position;
                            break;
                    }
                    Helper.ChangePanel(goOpenBoxWnd.GetComponent<UIPanel>(), goTarget);
                    // The flight starts only after the BoxOpen clip has played for its full
                    // length.
                    yield return new WaitForSeconds(lUICard[moveCardIndex].anim["BoxOpen"].length);

                    MonoSingleton<SoundManager>.Instance.PlayOnce("ui_reward_cardmove");

                    lUICard[moveCardIndex].goScale.transform.DOScale(Vector3.one * 0.3f, cardRotTime);
                    // The card shrinks to 0.3 scale while it moves over cardRotTime. On
                    // completion, it is hidden, the click lock is released and the reward is
                    // applied.
                    lUICard[moveCardIndex].transform.DOMove(destPos, cardRotTime).SetEase(Ease.OutExpo).OnComplete(() =>
                    {
                        lUICard[moveCardIndex].gameObject.SetActive(false);
                        isPlayShowCardAnim = false;

                        ParticleSystem ps = null;
                        switch (goodsType)
                        {
                            case GoodsType.Gold:
                                ps = MonoSingleton<EffectMgr>.Instance.AttachPlay("FX_Result_Gold", goTarget.transform, goTarget.transform.position);
                                // 골드, 다이아 증가.
                                MonoSingleton<GameMgr>.Instance.MyInfo.AddGold(oldCardCnt);
                                UpdateUserInfo(true);
                                break;
                            case GoodsType.Free_Dia:
                            case GoodsType.Cash_Dia:
                                ps = MonoSingleton<EffectMgr>.Instance.AttachPlay("FX_Result_Diamond", goTarget.transform, goTarget.transform.position);
                                MonoSingleton<GameMgr>.Instance.MyInfo.AddFreeDia((ulong)oldCardCnt);
                                UpdateUserInfo(true);
                                break;
                            case GoodsType.Mana:
                                // 최대 마나는 경험치 옆에 올려준다.
                                lbMaxmana.text = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaxMana(MonoSingleton<GameMgr>.Instance.MyInfo.Level).ToString();
                                break;
                        }

                        // The effect's length sets the wait below: a 1-second effect gives 0.8
                        // seconds, and no effect gives 0.08 seconds.
                        float animTime = ps == null ? 0.1f : ps.main.duration;

                        goTarget.transform.DOPunchScale(Vector3.one * 0.1f, punchTime, 0, 0);
                        // Tweening to its own position leaves the target in place and only delays
                        // the panel switch back to this window by animTime * 0.8.
                        goTarget.transform.DOLocalMove(goTarget.transform.localPosition, animTime * 0.8f).OnComplete(() =>
                        {
                            switch (goodsType)
                            {
                                case GoodsType.Gold:
                                    goTarget = goGoldPos;
                                    destPos = goTarget.transform.position;
                                    break;
                                case GoodsType.Free_Dia:
                                case GoodsType.Cash_Dia:
                                    goTarget = goDiaPos;
                                    destPos = goTarget.transform.position;
                                    break;
                                case GoodsType.Mana:
                                    goTarget = goUserInfoPos;
                                    destPos = goTarget.transform.position;
                                    break;
                            }
                            Helper.ChangePanel(gameObject.GetComponent<UIPanel>(), transform, goTarget);
                        });
                    });
                }
            }
            // Started after the BoxOpen wait, so the next card appears while this one is still
            // flying.
            StartCoroutine(ShowNextCard(bMoveCard));
        }

        /// <summary>
        /// While cards remain, swings the next card in from the top dummy's tilt and turns the
        /// stack. Otherwise, marks the result state and opens the result view after one second.
        /// </summary>
        private IEnumerator ShowNextCard(bool bMoveCard)
        {
            if (curIndex < lCard.Count)
            {
                Vector3 start = new Vector3(0, 0, -cardRotateStep);
                Vector3 end = new Vector3(0, 0, 0);

                UserInfo.sInvenInfo card = lCard[curIndex];

                lUICard[curIndex].transform.parent = goOpenBoxWnd.transform;
                lUICard[curIndex].transform.localPosition = goCardPos.transform.localPosition;
                // Assigning transform.parent keeps the world position, so rotating this root from
                // -7 to 0 degrees swings the already placed card into position.
                lUICard[curIndex].transform.parent = goCardRotRoot.transform;
                goCardRotRoot.transform.localRotation = Quaternion.Euler(start);
                // Copied because curIndex moves on after 0.2 seconds, before the 0.3-second
                // rotation completes.
                int rotIndex = curIndex;
                goCardRotRoot.transform.DOLocalRotate(end, cardRotTime, RotateMode.Fast).OnComplete(() =>
                {
                    lUICard[rotIndex].transform.parent = goOpenBoxWnd.transform;

                    // When a card is also flying, its move completion releases the lock instead.
                    if (bMoveCard == false)
                        isPlayShowCardAnim = false;
                });

                // 카드 회전.
                for (int i = 0; i < lDummyCard.Count; i++)
                {
                    // Each dummy turns +7 degrees, so the next one takes the tilt the hidden top
                    // card had; for example, -14 becomes -7.
                    Vector3 targetRot = new Vector3(0, 0, lDummyCard[i].transform.localRotation.eulerAngles.z + cardRotateStep);
                    lDummyCard[i].transform.DOLocalRotate(targetRot, cardRotTime, RotateMode.Fast);
                }

                yield return new WaitForSeconds(0.2f);
                ShowCard(card);

                curIndex = curIndex + 1;
            }
            else
            {
                // 결과 보여주기.
                state = eState.ShowResult;

                yield return new WaitForSeconds(1.0f);

                isPlayShowCardAnim = false;

                StartCoroutine(ShowBoxResult());
            }
        }

        /// <summary>
        /// Plays the reveal sounds and a single glow, returning earlier glows to the pool first. It
        /// hides the matching dummy and records the count. Only currency and mana cards get a
        /// visible widget and a +count label.
        /// </summary>
        private void ShowCard(UserInfo.sInvenInfo card)
        {
            UICardItemData itemData = null;
            GoodsType cardType = MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(card.ID);
            MonoSingleton<SoundManager>.Instance.PlayOnce("ui_reward_card");
            MonoSingleton<SoundManager>.Instance.PlayOnce("ui_reward_cardeffect");
            MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("FX_Card_Glow");
            MonoSingleton<EffectMgr>.Instance.Play("FX_Card_Glow", lUICard[curIndex].gameObject.transform.position, true, false);
            lDummyCard[curIndex].SetActive(false);
            Helper.StopInit(lUICard[curIndex].anim);
            lUICard[curIndex].SetScale(cardScale);

            cardCnt = card.cnt;

            if (cardType == GoodsType.Gold || cardType == GoodsType.Free_Dia || cardType == GoodsType.Cash_Dia || cardType == GoodsType.Money || cardType == GoodsType.Mana)
            {
                lbCardCnt.text = string.Concat("+", card.cnt);
                Helper.ToBold(lbCardCnt);
                itemData = new UICardItemData(-1, cardType, UICardItemData.eState.Holding, null);
                itemData.IsEnableClick = false;
                itemData.IsShowSlider = false;
                lUICard[curIndex].gameObject.SetActive(true);
                lUICard[curIndex].UpdateData(itemData);
            }
        }

        /// <summary>
        /// Gathers the pooled cards into the result grid and labels each with +count for currencies
        /// or xcount for other types. It then drops the cards in one by one and plays a final clip
        /// on all of them.
        /// </summary>
        private IEnumerator ShowBoxResult()
        {
            goInfoWnd.SetActive(false);
            goOpenBoxWnd.SetActive(false);
            goResultWnd.SetActive(true);

            for (int i = 0; i < lUICard.Length; i++)
            {
                // Every pooled card is first reparented to this window and stopped, so unused
                // cards leave the box view.
                lUICard[i].transform.parent = transform;
                lUICard[i].StopAnim();
            }

            for (int i = 0; i < lCard.Count; i++)
            {
                if (i >= lUICard.Length)
                    break;

                lUICard[i].SetScale(0.735f);
                lUICard[i].transform.parent = resultCardGrid.transform;
                lUICard[i].UpdateData();

                if (lUICard[i].ItemData.type == GoodsType.Gold || lUICard[i].ItemData.type == GoodsType.Free_Dia || lUICard[i].ItemData.type == GoodsType.Cash_Dia || lUICard[i].ItemData.type == GoodsType.Money)
                    lUICard[i].SetCount("+" + lCard[i].cnt);
                else
                    lUICard[i].SetCount("x" + lCard[i].cnt);
            }

            // The drop loop reads each card's localPosition as its grid slot, so it runs after
            // Reposition and a one-frame yield.
            resultCardGrid.Reposition();

            yield return null;

            float fallTime = 0.15f;
            float nextCardFallTime = 0.15f;
            float finalAnimTime = 0.5f;

            for (int i = 0; i < lCard.Count; i++)
            {
                if (i >= lUICard.Length)
                    break;

                lUICard[i].gameObject.SetActive(true);

                Vector3 localPos = lUICard[i].transform.localPosition;
                Vector3 initLocalPos = localPos;
                // Each card starts 720 units above its slot and falls in 0.15 seconds, with one
                // card every 0.15 seconds. Three cards have landed after about 0.45 seconds, and
                // BoxResult02 starts 0.5 seconds later.
                initLocalPos.y += 720;
                lUICard[i].transform.localPosition = initLocalPos;
                lUICard[i].PlayAnim("BoxResult01");
                lUICard[i].transform.DOLocalMove(localPos, fallTime);
                yield return new WaitForSeconds(nextCardFallTime);
            }

            yield return new WaitForSeconds(finalAnimTime);

            for (int i = 0; i < lCard.Count; i++)
            {
                if (i >= lUICard.Length)
                    break;

                lUICard[i].PlayAnim("BoxResult02");
            }
        }

        public void OnClickWindow()
        {

        }

        /// <summary>
        /// Stops the held level-up sound, drops the stored level row and pops this dialog from the
        /// UI stack.
        /// </summary>
        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();

            if (playSound != null)
            {
                playSound.Stop();
                playSound = null;
            }

            levelData = null;

            MonoSingleton<UIMgr>.Instance.PopUI();
        }
    }
}
