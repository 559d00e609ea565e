/*
 * Runs the roll-the-dice panel and the skill target choice for a player's turn. Show opens roll
 * mode, where Select cycles the player's pawns with usable skills and Use Skill fires the chosen
 * one. ShowSelectTarget, ShowSelectObstacle and ShowSelectWaitingPawn switch to modes where Select
 * cycles active pawns, demining nodes or waiting pawns, and Use Skill passes the choice to the
 * Player before HideAll closes the panel. selectTargetType routes both buttons, and psSelect holds
 * the selection effect, which is stopped whenever the choice changes or the panel hides. OnBtnBack
 * leaves the skill choice and returns to the roll button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
    public class UIRollTheDicePanel : MonoBehaviour
    {
        private enum eSelectTargetType
        {
            None,
            Pawn,
            Obstacle,
            WaitingPawn
        }

        public UIRollTheDice uiRollTheDice;
        public GameObject skillPanel;
        public UIButton btnBackToRoll;
        public UIButton btnUseSkill;
        public UIButton btnSelect;
        public GameObject progressBar;
        public GameObject selectHighlight;
        public GameObject finger;

        private Player currentPlayer = null;
        private Pawn currentActiveSkillPawn;

        /// <summary>
        /// Routes both OnBtnSelect and OnBtnUseSkill: None cycles skill pawns, and each other value
        /// cycles targets of one kind. HideAll sets it back to None.
        /// </summary>
        private eSelectTargetType selectTargetType = eSelectTargetType.None;

        private Pawn currentTargetPawn;
        private int currentTargetPawnListIndex;

        private Node selectedNode;

        private List<Pawn> listWaitingPawn = new List<Pawn>();

        private int currentWaitingPawnListIndex = 0;
        private ParticleSystem psSelect;

        UIPlay uiPlay;

        /// <summary>
        /// Skill icon kept across calls so that OnBtnBack can show the roll button with it again.
        /// OnBtnBack clears it afterwards.
        /// </summary>
        public string KeepSkillIconName = string.Empty;

        public void Show(Player player, int diceCurseRemainTurn, string skillIconName, bool luckyItemCard)
        {
            currentPlayer = player;

            // Only a non-empty name replaces the kept icon, so a call with no icon still shows the
            // last kept one.
            if (!string.IsNullOrEmpty(skillIconName))
                KeepSkillIconName = skillIconName;

            gameObject.SetActive(true);
            uiRollTheDice.Show(player.MyColor, diceCurseRemainTurn, KeepSkillIconName, player.OneMoreRollCount, currentPlayer.DiceBufType, luckyItemCard);

            // The first pawn with a usable skill becomes the starting choice for the Select
            // button.
            currentActiveSkillPawn = player.GetActiveSkillFirstPawn();

            // Auto players and turns with no skill pawn get no skill panel, and selectTargetType
            // keeps its previous value in that case.
            if (currentActiveSkillPawn == null || player.IsAuto == true)
            {
                skillPanel.SetActive(false);
            }
            else
            {
                selectTargetType = eSelectTargetType.None;

                currentPlayer.SkillHighlight();
            }
        }

        public void ShowSelectTarget(Player player)
        {
            currentPlayer = player;
            gameObject.SetActive(true);

            selectTargetType = eSelectTargetType.Pawn;

            selectHighlight.SetActive(false);

            // The cycling highlight appears only when there is more than one active pawn.
            // ListActivePawn must hold at least one pawn, since index 0 is read below.
            if (currentPlayer.ListActivePawn.Count <= 1)
            {
            }
            else
            {
                selectHighlight.SetActive(true);
            }

            currentTargetPawn = currentPlayer.ListActivePawn[0];
            currentTargetPawnListIndex = 0;

            MonoSingleton<BasePlayScene>.Instance.SetAllPawnTransparent(true, currentTargetPawn);

            skillPanel.SetActive(true);
            btnBackToRoll.gameObject.SetActive(false);
            btnUseSkill.gameObject.SetActive(true);
            btnSelect.enabled = true;

            // In the tutorial, Use Skill starts disabled. The Pawn branch of OnBtnSelect enables
            // it after the first Select.
            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                btnUseSkill.enabled = false;
            }
            else
            {
                btnUseSkill.enabled = true;
            }
        }

        public void ShowSelectObstacle(Player player)
        {
            currentPlayer = player;
            gameObject.SetActive(true);

            selectTargetType = eSelectTargetType.Obstacle;

            selectHighlight.SetActive(false);

            // The highlight shows only when more than one demining node exists. The first node is
            // taken and the camera zooms to it.
            if (MonoSingleton<Board>.Instance.GetDeminingNodeCount() > 1)
            {
                selectHighlight.SetActive(true);
            }

            selectedNode = MonoSingleton<Board>.Instance.GetNextDeminingNode();
            MonoSingleton<CameraController>.Instance.ZoomIn(selectedNode);

            skillPanel.SetActive(true);
            btnBackToRoll.gameObject.SetActive(false);
            btnUseSkill.gameObject.SetActive(true);
            btnSelect.enabled = true;

            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                btnUseSkill.enabled = false;
            }
            else
            {
                btnUseSkill.enabled = true;
            }
        }

        public void ShowSelectWaitingPawn(Player player)
        {
            currentPlayer = player;
            gameObject.SetActive(true);

            selectTargetType = eSelectTargetType.WaitingPawn;

            selectHighlight.SetActive(false);

            // The list is rebuilt on each call. It must not be empty, because the first pawn's
            // card is moved out straight away.
            listWaitingPawn = currentPlayer.GetWaitingPawn();

            if (listWaitingPawn.Count > 1)
            {
                selectHighlight.SetActive(true);
            }

            currentWaitingPawnListIndex = 0;

            currentPlayer.GetUIPlayerInfo().MovePawnCard(listWaitingPawn[currentWaitingPawnListIndex].Index, false);

            skillPanel.SetActive(true);

            btnBackToRoll.gameObject.SetActive(false);
            btnUseSkill.gameObject.SetActive(true);
            btnSelect.enabled = true;

            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                btnUseSkill.enabled = false;
            }
            else
            {
                btnUseSkill.enabled = true;
            }
        }

        public void HideRollTheDice()
        {
            uiRollTheDice.Hide();
            progressBar.SetActive(false);
        }

        /// <summary>
        /// Pawn mode hides the roll button and skill highlights but keeps the skill panel and this
        /// object open. WaitingPawn mode hides only the roll button and progress bar. Any other
        /// mode waits delay seconds, then hides everything. Unlike HideAll, this does not reset
        /// selectTargetType.
        /// </summary>
        public IEnumerator Hide(float delay)
        {
            if (selectTargetType == eSelectTargetType.Pawn )
            {
                uiRollTheDice.Hide();
                progressBar.SetActive(false);
                HideSkill(true);
            }
            else if (selectTargetType == eSelectTargetType.WaitingPawn )
            {
                uiRollTheDice.Hide();
                progressBar.SetActive(false);
            }
            else
            {
                yield return new WaitForSeconds(delay);
                uiRollTheDice.Hide();
                progressBar.SetActive(false);
                HideSkill();
                gameObject.SetActive(false);
            }

            // The selection effect is stopped in every mode once the branch above finishes.
            if (psSelect != null)
            {
                MonoSingleton<EffectMgr>.Instance.Stop(psSelect);
            }
        }

        public void HideAll()
        {
            uiRollTheDice.Hide();
            progressBar.SetActive(false);
            HideSkill();
            gameObject.SetActive(false);

            if (psSelect != null)
            {
                MonoSingleton<EffectMgr>.Instance.Stop(psSelect);
            }

            selectTargetType = eSelectTargetType.None;
        }

        /// <summary>
        /// keepSkillPanel leaves the panel visible but still turns every skill highlight off.
        /// </summary>
        private void HideSkill(bool keepSkillPanel = false)
        {
            if (!keepSkillPanel)
            {
                skillPanel.SetActive(false);
            }

            if (currentPlayer != null)
                currentPlayer.AllSkillHighlightOff();
        }

        public bool IsActive()
        {
            if (gameObject.activeSelf)
                return true;

            return false;
        }

        public GameObject GetGameObject()
        {
            return uiRollTheDice.gameObject;
        }

        /// <summary>
        /// Unity does not call Update on a disabled component, so this freezes the gauge and the
        /// Pressed handling.
        /// </summary>
        public void Enable(bool enable)
        {
            uiRollTheDice.enabled = enable;
        }

        public void OnBtnSelect()
        {
            // Skill mode: removes the mana highlight of the previous pawn, moves to the next skill
            // pawn, shows its info and selection effect, and highlights its mana cost.
            if (selectTargetType == eSelectTargetType.None)
            {
                if (currentActiveSkillPawn != null)
                {
                    currentActiveSkillPawn.Owner.StartCoroutine(
                        currentActiveSkillPawn.Owner.GetUIPlayerInfo().uiPlayerMana.Highlight(false,
                        (int)currentActiveSkillPawn.Owner.Mana, -1));
                }

                // With no current skill pawn, the choice starts again from the first active one.
                if (currentActiveSkillPawn == null)
                    currentActiveSkillPawn = currentPlayer.GetActiveSkillFirstPawn();
                else
                    currentActiveSkillPawn = currentPlayer.GetNextSkillFirstPawn(currentActiveSkillPawn.Index);
                // When no skill pawn is found, the old selection effect keeps playing and no mana
                // cost is highlighted.
                if (currentActiveSkillPawn == null)
                    return;

                currentPlayer.ShowSkillInfo(currentActiveSkillPawn.Index);

                MonoSingleton<BasePlayScene>.Instance.SetAllPawnTransparent(true, currentActiveSkillPawn);

                if (psSelect != null)
                {
                    MonoSingleton<EffectMgr>.Instance.Stop(psSelect);
                }

                Vector3 pos = currentActiveSkillPawn.transform.localPosition;
                // A pawn combined as a child gets the selection effect at the position of its
                // carriage's main pawn.
                if (currentActiveSkillPawn.CombineState == Pawn.eCombineState.Child)
                    pos = currentActiveSkillPawn.MyCarriage.MainPawn.GetPos();

                psSelect = MonoSingleton<EffectMgr>.Instance.Play("PawnSelect",
                    pos + new Vector3(0, 0.2f, 0), false, false);

                currentActiveSkillPawn.Owner.StartCoroutine(
                    currentActiveSkillPawn.Owner.GetUIPlayerInfo().uiPlayerMana.Highlight(true,
                    (int)currentActiveSkillPawn.Owner.Mana, currentActiveSkillPawn.SkillMana));
            }
            else if (selectTargetType == eSelectTargetType.Pawn)
            {
                // GetNextTargetPawn returns both the new target and its list index through out
                // parameters.
                currentPlayer.GetNextTargetPawn(currentTargetPawnListIndex, out currentTargetPawn, out currentTargetPawnListIndex);

                MonoSingleton<BasePlayScene>.Instance.SetAllPawnTransparent(true, currentTargetPawn);

                // In the tutorial, one Select completes the step: Select turns off and Use Skill
                // turns on.
                if (MonoSingleton<GameMgr>.Instance.IsTutorial())
                {
                    btnSelect.enabled = false;
                    btnUseSkill.enabled = true;
                    selectHighlight.SetActive(false);
                    MonoSingleton<BasePlayScene>.Instance.NextState();
                }
            }
            else if (selectTargetType == eSelectTargetType.Obstacle)
            {

                selectedNode = MonoSingleton<Board>.Instance.GetNextDeminingNode();

                // When no next node exists, the previous node and camera position are kept.
                if (selectedNode == null)
                    return;

                MonoSingleton<CameraController>.Instance.ZoomIn(selectedNode);
            }
            else if (selectTargetType == eSelectTargetType.WaitingPawn)
            {
                // Wraps to the start: with 3 waiting pawns, index 2 becomes 0. With one pawn the
                // index is unchanged, so nothing moves.
                int currIndex = currentWaitingPawnListIndex;
                currentWaitingPawnListIndex++;
                if (currentWaitingPawnListIndex >= listWaitingPawn.Count)
                    currentWaitingPawnListIndex = 0;

                if (currIndex == currentWaitingPawnListIndex)
                    return;

                Pawn pawn = listWaitingPawn[currentWaitingPawnListIndex];

                if (pawn == null)
                    return;

                // The card shown before goes back before the newly chosen card is moved out.
                currentPlayer.GetUIPlayerInfo().MoveBackPawnCard(listWaitingPawn[currIndex].Index, false, false);
                currentPlayer.GetUIPlayerInfo().MovePawnCard(listWaitingPawn[currentWaitingPawnListIndex].Index, false);
            }
        }

        public void OnBtnUseSkill()
        {
            if (selectTargetType == eSelectTargetType.None)
            {
                currentPlayer.UseSkill(currentActiveSkillPawn);
            }
            else if (selectTargetType == eSelectTargetType.Pawn)
            {
                currentPlayer.SelectPawn(currentTargetPawn);

                // Outside the tutorial, the chosen target stays opaque and the camera zooms out.
                if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
                {
                    MonoSingleton<BasePlayScene>.Instance.SetAllPawnTransparent(true, currentTargetPawn);
                    MonoSingleton<CameraController>.Instance.ZoomOut();
                }
            }
            else if (selectTargetType == eSelectTargetType.Obstacle)
            {
                // These early returns skip HideAll, so the panel stays open.
                if (selectedNode == null)
                    return;

                currentPlayer.SelectInstallNode(selectedNode);
            }
            else if (selectTargetType == eSelectTargetType.WaitingPawn)
            {
                if (listWaitingPawn == null || listWaitingPawn.Count <= 0)
                    return;

                currentPlayer.SelectWaitingPawn(listWaitingPawn[currentWaitingPawnListIndex].Index);
            }

            HideAll();
        }

        /// <summary>
        /// Returns from skill choice to rolling. It stops the selection effect, hides the skill UI
        /// and info, shows the roll button again with the kept icon and then forgets that icon. It
        /// also restores the carriage's main pawn and resets transparency and the camera. Nothing
        /// happens if no UIPlay is current.
        /// </summary>
        public void OnBtnBack()
        {
            if (uiPlay == null)
            {
                uiPlay = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIPlay>();
                if (uiPlay == null)
                    return;
            }

            uiPlay.ResetGuide(true);

            if (psSelect != null)
            {
                MonoSingleton<EffectMgr>.Instance.Stop(psSelect);
            }

            HideSkill();
            currentPlayer.HideSkillInfo();
            // Passing false turns the lucky item card flag off for this roll, so OnPress will not
            // open the button's progress bar.
            uiRollTheDice.Show(currentPlayer.MyColor, currentPlayer.remainDiceCurseTurn, KeepSkillIconName, currentPlayer.OneMoreRollCount, currentPlayer.DiceBufType, false);
            KeepSkillIconName = string.Empty;
            if (currentActiveSkillPawn != null)
            {
                currentActiveSkillPawn.MyCarriage.RestoreMainPawn();
            }

            progressBar.SetActive(true);

            MonoSingleton<BasePlayScene>.Instance.SetAllPawnTransparent(false, null);
            MonoSingleton<CameraController>.Instance.ZoomOut();
        }

        public IEnumerator ShowLucky()
        {
            // Unity cannot start a coroutine on an inactive object, so an inactive panel ends here
            // at once.
            if (gameObject.activeSelf == false)
                yield break;

            yield return StartCoroutine(uiRollTheDice.ShowLucky());
        }
    }
}
