/*
 * Shows a set of chance cards for a player, then hides them and calls GameServerUnlock when done.
 * ShowChanceCard lays out the cards and picks how the panel closes. For the local player's own
 * cards the OK button closes it; otherwise Update hides it 1.5 seconds after showing. Update also
 * starts that timer for the local player once currentPlayer switches to auto play.
 */
using System;
using UnityEngine;

namespace DiceClient
{
    public class UIChanceCardPanel : MonoBehaviour
    {
        public UIChanceCard[] uiChanceCards;
        public UIGrid grid;
        public UIButton btnOK;
        public bool IsManaChargeCard { set; get; }

        private Player currentPlayer;
        private bool isMine;
        private bool checkChanceCardTime;
        private DateTime dtShowChanceCard;

        public void ShowChanceCard(Player player, ChanceCardTable.Base.Param[] chanceCardDatas, bool isMine)
        {
            MonoSingleton<UIMgr>.Instance.EnableRootDisable(false);
            gameObject.SetActive(true);

            IsManaChargeCard = false;
            currentPlayer = player;
            this.isMine = isMine;

            for (int i = 0; i < uiChanceCards.Length; ++i)
            {
                // As in UIChanceCard, disable is optional and may be null.
                if (uiChanceCards[i].disable != null)
                {
                    uiChanceCards[i].disable.SetActive(false);
                }
            }

            for (int i = 0; i < chanceCardDatas.Length; ++i)
            {
                if (chanceCardDatas[i] == null)
                {
                    continue;
                }

                // Card ID 13 at index 0 flags slot 1 as disabled, and at index 1 it flags slot 0.
                // The scan then stops, so IDs 7, 8 or 9 after it never set IsManaChargeCard.
                if (chanceCardDatas[i].ID == 13)
                {
                    if (i == 0 && uiChanceCards[1] != null)
                    {
                        uiChanceCards[1].IsDisable = true;
                    }
                    else if (i == 1)
                    {
                        uiChanceCards[0].IsDisable = true;
                    }

                    break;
                }

                if (chanceCardDatas[i].ID == 7 || chanceCardDatas[i].ID == 8 || chanceCardDatas[i].ID == 9)
                {
                    IsManaChargeCard = true;
                }
            }

            // Slots are filled by index, so chanceCardDatas must not be longer than uiChanceCards,
            // and slots past its length keep their previous state. This pass runs after the ID
            // scan because Set reads IsDisable at the moment it is called.
            for (int i = 0; i < chanceCardDatas.Length; ++i)
            {
                if (chanceCardDatas[i] == null)
                {
                    uiChanceCards[i].Active(false);
                }
                else
                {
                    uiChanceCards[i].Set(player, chanceCardDatas[i]);
                    uiChanceCards[i].Active(true);
                }
            }

            if (isMine == false)
            {
                btnOK.gameObject.SetActive(false);
            }
            else
            {
                btnOK.gameObject.SetActive(true);
            }

            grid.Reposition();

            if (isMine == false)
            {
                dtShowChanceCard = DateTime.Now;
                checkChanceCardTime = true;
            }
            else
            {
                checkChanceCardTime = false;
            }
        }

        void Update()
        {
            if (checkChanceCardTime == false)
            {
                if (currentPlayer.IsAuto == true)
                {
                    dtShowChanceCard = DateTime.Now;
                    checkChanceCardTime = true;
                }

                return;
            }

            // Elapsed time is measured with wall-clock DateTime.Now, not with frame time.
            if((DateTime.Now - dtShowChanceCard).TotalSeconds > 1.5)
            {
                Hide();
            }
        }

        public void HideChanceCard()
        {
            for (int i = 0; i < uiChanceCards.Length; ++i)
            {
                uiChanceCards[i].Active(false);
            }

            gameObject.SetActive(false);
        }

        void Hide()
        {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
            HideChanceCard();
        }

        public void BtnOK()
        {
            // In the tutorial only the panel object is hidden. The cards stay active,
            // GameServerUnlock is not called, and the scene advances to its next state instead.
            if(DiceClient.MonoSingleton<GameMgr>.Instance.IsTutorial() == false)
            {
                MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "UIChanceCard_BtnOK", null);
                Hide();
            }
            else
            {
                gameObject.SetActive(false);
                MonoSingleton<BasePlayScene>.Instance.NextState();
            }
        }

        /// <summary>
        /// Gives the OK button's position, converted from its NGUI object by Helper.
        /// </summary>
        public Vector3 GetBtnPos()
        {
            return Helper.Get3DPosFromNGUIObj(btnOK.gameObject);
        }
    }
}
