/*
 * Runs the card draw that sets turn order: players pick face-down cards, the cards flip to show
 * who goes first, then each card flies to its owner's seat. Init sizes the board and records where
 * each player's card should land. The select buttons send a pick to the game server, and
 * OnSelectCard applies the server's answer by marking the card and recording which player owns it.
 * EndSelectOrderingCards locks server updates and starts the flip in FixedUpdate, which leads to
 * StartMove and then EndOrdering, where the object deactivates and the lock is released. OnDisable
 * turns every card face-down again for the next round.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

namespace DiceClient
{
	public class UIOrderingCards : MonoBehaviour
	{
		/// <summary>
		/// btnCards, sprChecks, sprCardBG, labels and effsOpen share the same card-slot index, and
		/// loops over btnCards.Length index the others with it, so each needs at least as many
		/// entries as btnCards; playerIndices holds four.
		/// </summary>
		public UIButton[] btnCards;
        public UISprite[] sprChecks;
        public UISprite[] sprCardBG;
        public UILabel[] labels;
        public GameObject[] effsOpen;
        public UIGrid grid;
        public BoxCollider boxCol;
        public bool End { get; private set; } //순서 정하는 과정이 끝났는지

        /// <summary>
        /// Slot of the card this client has asked the server for; -1 means no request is pending,
        /// which the click handlers and CancelSelect depend on.
        /// </summary>
        int selectedCardSlot = -1;
        int playerCount;
        /// <summary>
        /// Landing position for each player's card, indexed by player list index and filled in
        /// Init.
        /// </summary>
        Vector3[] endCardPos;
        /// <summary>
        /// Current Y rotation of the flip in degrees; -180 shows the card back, 0 shows the face.
        /// </summary>
        float angle = -180f;
        /// <summary>
        /// Maps a card slot to the list index of the player who took it; -1 until OnSelectCard
        /// assigns it.
        /// </summary>
        int[] playerIndices = new int[4];
        int leadCardSlot;
        bool startRotate;

        void Awake()
        {
            // Starts as finished, so code that polls End before the first Init does not wait.
            End = true;
        }

        void OnEnable()
        {
            // Keeps boxCol enabled, which AutoSelect treats as locked input, for one second after
            // the panel appears. Invoke finds BoxColDisable by its name, so renaming that method
            // silently stops the unlock.
            Invoke("BoxColDisable", 1);
        }

        void BoxColDisable()
        {
            boxCol.enabled = false;
        }

        void OnDisable()
        {
            // Turned back on here so input stays locked until the OnEnable delay runs on the next
            // show.
            boxCol.enabled = true;

            for (int i = 0; i < btnCards.Length; ++i)
            {
                btnCards[i].gameObject.SetActive(true);
                btnCards[i].transform.localRotation = Quaternion.identity;
                btnCards[i].transform.localScale = Vector3.one;
                btnCards[i].enabled = true;

                sprCardBG[i].color = Color.white;
                sprCardBG[i].transform.localScale = Vector3.one;
                sprCardBG[i].spriteName = "fristcard_cardback";

                sprChecks[i].gameObject.SetActive(false);
                labels[i].gameObject.SetActive(false);
                // Cleared so StartMove cannot reuse the previous round's card owners.
                playerIndices[i] = -1;

                effsOpen[i].SetActive(false);
            }

            angle = -180;
            playerCount = 0;
            selectedCardSlot = -1;
            leadCardSlot = 0;
        }

        /// <summary>
        /// Each fixed step sets the first playerCount cards to the current angle, then advances it
        /// by 250 degrees per second, so going from -180 to 0 takes about 0.72 seconds.
        /// </summary>
        void FixedUpdate()
        {
            if (startRotate == false)
                return;

            for (int i = 0; i < playerCount; ++i)
            {
                btnCards[i].transform.localRotation = Quaternion.Euler(0, angle, 0);

                // At -90 the card is edge-on, so switching to the face sprite and showing the
                // label at that point hides the swap.
                if (angle >= -90 && labels[i].gameObject.activeSelf == false)
                {
                    sprCardBG[i].spriteName = "fristcard_cardface";
                    labels[i].gameObject.SetActive(true);
                }
            }

            angle += 250 * Time.deltaTime;
            // The angle is applied before it is advanced, so the last applied rotation stays
            // slightly short of 0. StartMove resets the rotation to identity after its 0.25 second
            // delay, which covers that gap.
            if (angle >= 0)
            {
                StartCoroutine(StartMove(0.25f));
                startRotate = false;
            }
        }

        public void Init(int playerCount)
        {
            // Must run before any pick: it sets End to false, hides cards beyond playerCount, and
            // the grid then lays out only the remaining cards.
            this.playerCount = playerCount;
            End = false;

            for (int i = 0; i < btnCards.Length; ++i)
            {
                if (i >= playerCount)
                    btnCards[i].gameObject.SetActive(false);
            }

            endCardPos = new Vector3[playerCount];

            for (int i = 0; i < playerCount; ++i)
            {
                Player player = MonoSingleton<BasePlayScene>.Instance.GetPlayerByIndex(i);
                if (player == null)
                    continue;

                // Landing spot is the player's info panel position plus its card anchor; a null
                // player leaves Vector3.zero.
                endCardPos[i] = player.GetUIPlayerInfo().transform.localPosition + player.GetUIPlayerInfo().cardPos.transform.localPosition;
            }

            grid.Reposition();
        }

        IEnumerator StartMove(float delay)
        {
            effsOpen[leadCardSlot].SetActive(true);

            yield return new WaitForSeconds(delay);
            MonoSingleton<SoundManager>.Instance.PlayOnce("orderingcardmove", 1f);

            for (int i = 0; i < playerCount; ++i)
            {
                btnCards[i].transform.localRotation = Quaternion.identity;
                // The target is looked up through playerIndices, so every visible card must
                // already have an owner from OnSelectCard; a -1 left over from OnDisable would be
                // out of range.
                btnCards[i].transform.DOLocalMove(endCardPos[playerIndices[i]], 0.75f);
                btnCards[i].transform.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.75f);
            }

            // The one-second wait is longer than the 0.75 second tweens, so the cards arrive
            // before the panel hides.
            StartCoroutine(EndOrdering(1f));
        }

        IEnumerator EndOrdering(float delay)
        {
            yield return new WaitForSeconds(delay);

            // Deactivating runs OnDisable's reset. The statements after it still execute because
            // the coroutine stops only at its next yield.
            gameObject.SetActive(false);
            End = true;

            // 순서를 정하는 시간 만큼 서버의 갱신을 막았으니 풀어줌
            MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Ends the draw at once with no animation; unlike the coroutine with the same name, it
        /// does not call GameServerUnlock.
        /// </summary>
        public void EndOrdering()
        {
            gameObject.SetActive(false);
            End = true;
        }

        /// <summary>
        /// Each button handler ignores clicks while a request is pending, sends its slot to the
        /// server and enables boxCol. CancelSelect is the method here that clears both the pending
        /// slot and that lock.
        /// </summary>
        public void OnBtnSelectCard1()
        {
            if (selectedCardSlot > -1)
                return;

            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqSelectOrderingCard(0);
            selectedCardSlot = 0;

            boxCol.enabled = true;
        }

        public void OnBtnSelectCard2()
        {
            if (selectedCardSlot > -1)
                return;

            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqSelectOrderingCard(1);
            selectedCardSlot = 1;

            boxCol.enabled = true;
        }

        public void OnBtnSelectCard3()
        {
            if (selectedCardSlot > -1)
                return;

            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqSelectOrderingCard(2);
            selectedCardSlot = 2;

            boxCol.enabled = true;
        }

        public void OnBtnSelectCard4()
        {
            if (selectedCardSlot > -1)
                return;

            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqSelectOrderingCard(3);
            selectedCardSlot = 3;

            boxCol.enabled = true;
        }

        /// <summary>
        /// Selects the lowest-numbered card whose button is still enabled, as if it had been
        /// clicked, and returns false when input is locked or no card is enabled. Example: if slots
        /// 0 and 1 were greyed out by DisableCard, slot 2 is picked.
        /// </summary>
        public bool AutoSelect()
        {
            if (boxCol.enabled == true)
                return false;

            int slot = -1;

            for (int i = 0; i < btnCards.Length; ++i)
            {
                if (btnCards[i].enabled == true)
                {
                    slot = i;
                    break;
                }
            }

            if (slot == -1)
                return false;

            if (slot == 0) { OnBtnSelectCard1(); }
            else if (slot == 1) { OnBtnSelectCard2(); }
            else if (slot == 2) { OnBtnSelectCard3(); }
            else if (slot == 3) { OnBtnSelectCard4(); }

            return true;
        }

        /// <summary>
        /// Needs a pending selection, because selectedCardSlot indexes the arrays. The requested
        /// card is checked, greyed and shrunk the same way as in DisableCard, every card without a
        /// check becomes clickable again, and the pending slot and input lock are cleared.
        /// </summary>
        public void CancelSelect()
        {
            sprChecks[selectedCardSlot].gameObject.SetActive(true);
            btnCards[selectedCardSlot].enabled = false;
            sprCardBG[selectedCardSlot].transform.localScale *= 0.8f;
            sprCardBG[selectedCardSlot].color = Color.grey;

            // 아직 아무도 선택하지 않은 CardSlot들을 선택할수 있도록 활성화시켜준다
            for (int i = 0; i < btnCards.Length; i++) 
            {
                if (i == selectedCardSlot ||sprChecks[i].gameObject.activeSelf == true)
                    continue;

                btnCards[i].enabled = true;
            }

            selectedCardSlot = -1;

            boxCol.enabled = false;
        }

        /// <summary>
        /// Applies the server's report of a pick. The local player's own pick locks every card,
        /// while another player's pick greys only that card. leadCardSlot changes only when the
        /// lead flag is set; otherwise it keeps its old value, which is 0 after OnDisable.
        /// </summary>
        public void OnSelectCard(sOnSelectOrderingCard onSelectOrderingCard)
        {
            MonoSingleton<SoundManager>.Instance.PlayOnce("orderingcardselect", 1f);

            if (onSelectOrderingCard.playerSlot == MonoSingleton<GameMgr>.Instance.MySlot)
                OnSelectMyCard(onSelectOrderingCard.playerSlot, onSelectOrderingCard.cardSlot);

            else
                DisableCard(MonoSingleton<BasePlayScene>.Instance.GetPlayerListIndex(onSelectOrderingCard.playerSlot), onSelectOrderingCard.cardSlot);

            if (onSelectOrderingCard.leadCard == true)
                leadCardSlot = onSelectOrderingCard.cardSlot;
        }

        /// <summary>
        /// Disabling every button ends this client's turn to choose, and selectedCardSlot stays
        /// set, so the click handlers keep ignoring input as well.
        /// </summary>
        void OnSelectMyCard(int playerSlot, int index)
        {
            sprChecks[index].spriteName = "icon_check_blue";
            sprChecks[index].gameObject.SetActive(true);

            // 어차피 다른 CardSlot을 선택할수 없다
            for (int i = 0; i < btnCards.Length; i++)
            {
                btnCards[i].enabled = false;
            }

            playerIndices[index] = MonoSingleton<BasePlayScene>.Instance.GetPlayerListIndex(playerSlot);
        }

        void DisableCard(int playerIndex, int index)
        {

            // Player list index 1 gets a red check and every other opponent gets a green one.
            sprChecks[index].spriteName = playerIndex == 1 ? "icon_check_red" : "icon_check_green";
            sprChecks[index].gameObject.SetActive(true);
            btnCards[index].enabled = false;
            sprCardBG[index].transform.localScale *= 0.8f;
            sprCardBG[index].color = Color.grey;
            playerIndices[index] = playerIndex;   
        }

        /// <summary>
        /// Called once all picks are in. Server updates stay locked until the EndOrdering coroutine
        /// unlocks them. Each card goes back to full size and white, its label is styled as the
        /// lead marker or an X, and it is turned to the flip's start angle before startRotate lets
        /// FixedUpdate rotate it.
        /// </summary>
        public void EndSelectOrderingCards()
        {
            // 순서를 정하는 시간 만큼 서버의 갱신을 멈추자
            MonoSingleton<ServerProxyMgr>.Instance.GameServerLock();

            for (int i = 0; i < btnCards.Length; ++i)
            {
                sprCardBG[i].color = Color.white;
                sprCardBG[i].transform.localScale = Vector3.one;

                if (leadCardSlot == i)
                {
                    labels[i].applyGradient = true;
                    labels[i].fontSize = 63;
                    labels[i].gradientTop = new Color(246f / 255f, 238f / 255f, 222f / 255f);
                    labels[i].gradientBottom = new Color(255f / 255f, 220f / 255f, 134f / 255f);
                    labels[i].effectStyle = UILabel.Effect.Outline8;
                    labels[i].effectDistance = Vector2.one * 1.5f;
                    labels[i].effectColor = new Color(76f / 255f, 52f / 255f, 4f / 255f);
                    labels[i].text = NJGLocalization.Get("ui_play_ordering_first");
                }
                else
                {
                    labels[i].applyGradient = true;
                    labels[i].fontSize = 147;
                    labels[i].gradientTop = new Color(198f / 255f, 194f / 255f, 180f / 255f);
                    labels[i].gradientBottom = new Color(106f / 255f, 106f / 255f, 106f / 255f);
                    labels[i].effectStyle = UILabel.Effect.Outline8;
                    labels[i].effectDistance = Vector2.one * 1.5f;
                    labels[i].effectColor = new Color(40f / 255f, 40f / 255f, 40f / 255f);
                    labels[i].text = "X";
                }

                sprChecks[i].gameObject.SetActive(false);
                btnCards[i].transform.localRotation = Quaternion.Euler(0, angle, 0);
            }

            startRotate = true;
            selectedCardSlot = -1;

            MonoSingleton<SoundManager>.Instance.PlayOnce("orderingcardopen", 1f);
        }

        /// <summary>
        /// Returns -1 when no request is pending.
        /// </summary>
        public int GetSelectedCardSlot()
        {
            return selectedCardSlot;
        }
	}
}
