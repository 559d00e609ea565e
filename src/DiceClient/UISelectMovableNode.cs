/*
 * Lets a player switch the pawn that will move and send a chosen destination node. Set and
 * ShowFirst put the owner into the SelectMovableNode state, show the panel and clear earlier
 * choices. Set also stores the movable nodes that have a board node. OnBtnSelect steps to the
 * owner's next pawn from currentPawnIndex, and OnBtnGo or OnBtnForkGo pass one stored node to
 * SelectNode. Hide clears the HUD labels of the stored nodes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DiceClient
{
    public class UISelectMovableNode : MonoBehaviour
    {
        public UIButton btnSelect;
        public GameObject selectHighlight;

        /// <summary>
        /// Assigned only on first use, so later Set or ShowFirst calls keep the first player as
        /// owner.
        /// </summary>
        private Player owner;

        private int currentPawnIndex;

        private MovableNode selectedMovableNode;

        private List<MovableNode> listShowMovableNode = new List<MovableNode>();

        void Start()
        {
        }

        void DisableAllBtns()
        {
            btnSelect.gameObject.SetActive(false);
            currentPawnIndex = 0;
            listShowMovableNode.Clear();
            selectedMovableNode = null;
        }

        public void Set(Player player, List<MovableNode> listMovableNode)
        {
            if (owner == null)
            {
                owner = player;
            }

            if (owner.State != Player.eState.SelectMovableNode)
            {
                owner.SetState(Player.eState.SelectMovableNode);
            }
            gameObject.SetActive(true);
            DisableAllBtns();

            currentPawnIndex = player.GetCurrentPawnIndex();

            for (int i = 0; i < listMovableNode.Count; ++i)
            {
                MovableNode movableNode = listMovableNode[i];
                // Entries that are null or lack MyNode are skipped, so fork indexes refer to this
                // filtered list, not the input list.
                if (movableNode == null || movableNode.MyNode == null)
                    continue;

                listShowMovableNode.Add(movableNode);
            }

            btnSelect.gameObject.SetActive(true);
            // The cycling highlight shows only when more than one pawn can be chosen.
            if (player.GetSelectablePawnCount() > 1)
            {
                selectHighlight.SetActive(true);
            }
            else
            {
                selectHighlight.SetActive(false);
            }
        }

        public void ShowFirst(Player player)
        {
            if (owner == null)
            {
                owner = player;
            }

            if (owner.State != Player.eState.SelectMovableNode)
            {
                owner.SetState(Player.eState.SelectMovableNode);
            }
            gameObject.SetActive(true);
            DisableAllBtns();
            btnSelect.gameObject.SetActive(true);
            // After ShowFirst there are no stored nodes, and the highlight is always shown.
            selectHighlight.SetActive(true);
        }

        public void Hide()
        {
            for (int i = 0; i < listShowMovableNode.Count; ++i)
            {
                listShowMovableNode[i].HideHUDLabel();
            }

            selectHighlight.SetActive(false);
            gameObject.SetActive(false);
        }

        public void OnBtnSelect()
        {
            if (owner == null)
                return;

            // Continues from the stored pawn index, so repeated presses step through the pawns.
            Pawn pawn = owner.GetNextPawn(currentPawnIndex);

            if (pawn == null)
                return;

            SelectPawn(pawn);

            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                Hide();
                MonoSingleton<BasePlayScene>.Instance.NextState();
            }
        }

        public void SelectPawn(Pawn pawn)
        {
            // Storing the index makes the next OnBtnSelect continue from this pawn.
            currentPawnIndex = pawn.Index;
            owner.SelectChangePawn(pawn);
            if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                owner.ShowEffectShortcut(pawn);
            }
            MonoSingleton<BasePlayScene>.Instance.SetAllPawnTransparent(true, pawn);
        }

        public void OnBtnGo()
        {
            // Takes the first stored node, so Set must have kept at least one.
            selectedMovableNode = listShowMovableNode[0];
            owner.SelectNode(selectedMovableNode);

        }

        public void OnBtnForkGo(int index)
        {
            // Out-of-range fork indexes are ignored.
            if (index < 0 || index >= listShowMovableNode.Count)
                return;

            selectedMovableNode = listShowMovableNode[index];
            owner.SelectNode(selectedMovableNode);
        }
    }
}
