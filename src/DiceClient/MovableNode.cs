/*
 * Holds one candidate destination for a player's move: the target node, the path to it, the
 * direction to the node's straight line and the dice value. It isn't a component, so it runs its
 * icon coroutine on Owner and adds a Navigator to the owner's GameObject for path arrows. SetNode
 * marks the node, stores the path and starts ShowMsg, which shows attack, combine or alternating
 * icons over the first pawn on the node. Hide removes marks, icons, label and arrows, and Reset
 * also clears the stored node and pawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
    public class MovableNode
    {
        public enum eMsgType
        {
            None,
            Attack,
            Combine,
            AttackAndCombine,
        }

        GameObject sprAttack;                   // 공격
        GameObject sprCombine;                  // 합체
        /// <summary>
        /// Icon currently shown by the alternating loop in ShowMsg; InactiveIcons sets it to null
        /// to end that loop.
        /// </summary>
        GameObject currentSpr;
        Coroutine msgRoutine;                   // 아이콘 표시 코루틴
        HUDLabel hlIndex = null;                // label
        Navigator navi;                         // 경로 화살표
        Color naviColor;                        // 경로 색상

        // ---------------------------------------------------------------------------
        // Public Property Function
        // ---------------------------------------------------------------------------

        public Player Owner { get; private set; } // 자기 자신
        public int Index { get; private set; }    // 인덱스
        public Node MyNode { get; private set; }  // 여기로 이동할 수 있다.
        public List<Node> Path { get; private set; }   // 지나가는 길
        public Vector3 Dir { get; private set; }    // 노드 중심에서 직선까지의 방향
        public int DiceValue { get; private set; }

        public List<Pawn> ListTargetPawnOnNode { get; set; } // MyNode 에 표시할 Pawn 리스트
        public Pawn CombinePawnOnNode { get; set; }  // MyNode 에 표시할 합성할 Pawn

        /// <summary>
        /// These fields are always null in a new instance, so each prefab is loaded once per
        /// object; if any load fails the constructor returns early, leaving ListTargetPawnOnNode
        /// and navi unassigned.
        /// </summary>
        public MovableNode(Player owner, int index)
        {
            Owner = owner;
            Index = index;

            Path = new List<Node>();

            if (sprAttack == null)
            {
                sprAttack = ResourceMgr.Instance.Instantiate("Prefab/Effect/UI/InGame/AttackIcon_Anim.prefab");

                if (sprAttack == null)
                {
                    return;
                }

                Helper.SetLayer(sprAttack.gameObject, 13, true);
            }

            if (sprCombine == null)
            {
                sprCombine = ResourceMgr.Instance.Instantiate("Prefab/Effect/UI/InGame/WithIcon_Anim.prefab");

                if (sprCombine == null)
                {
                    return;
                }

                Helper.SetLayer(sprCombine.gameObject, 13, true);
            }

            if (hlIndex == null)
            {
                hlIndex = ResourceMgr.Instance.Instantiate<HUDLabel>("Prefab/UI/Scene/Play/UILabelNodeIndex.prefab");

                if (hlIndex == null)
                {
                    return;
                }

                // Parented under the UI root and hidden until ShowHUDLabel attaches it to a node.
                hlIndex.transform.SetParent(UIMgr.Instance.UIRoot.transform);
                hlIndex.Active(false);
            }

            ListTargetPawnOnNode = new List<Pawn>();
            navi = owner.gameObject.AddComponent<Navigator>();
            navi.Create(50);
        }

        /// <summary>
        /// Ignored for inactive nodes. Passed pawns are appended to the stored list rather than
        /// replacing it, and a null combine pawn keeps the previous one, so Reset is what clears
        /// them between uses.
        /// </summary>
        public void SetNode(Node node, Color color, int diceValue, List<Node> listPath, eMsgType msgType, List<Pawn> listTargetPawnOnNode, Pawn combinePawnOnNode, Color naviColor)
        {
            if (!node.gameObject.activeSelf)
            {
                return;
            }

            node.ShowMark(true, naviColor, false, diceValue);

            // Dir is the node-to-straight-line direction on the ground plane with y dropped;
            // without a straight line, Dir keeps its previous value.
            if (node.straightLine)
            {
                Vector3 destPos = node.straightLine.transform.position;
                destPos = new Vector3(destPos.x, 0, node.straightLine.transform.position.z);

                Vector3 originPos = node.transform.position;
                originPos = new Vector3(originPos.x, 0, node.transform.position.z);

                Dir = Vector3.Normalize(destPos - originPos);
            }

            MyNode = node;
            Path.Clear();
            Path.AddRange(listPath);

            // The previous icon routine is stopped so two routines never toggle the same icons.
            if (msgRoutine != null)
            {
                Owner.StopCoroutine(msgRoutine);
            }
            msgRoutine = Owner.StartCoroutine(ShowMsg(msgType));
            this.DiceValue = diceValue;

            if (listTargetPawnOnNode != null && listTargetPawnOnNode.Count > 0)
            {
                this.ListTargetPawnOnNode.AddRange(listTargetPawnOnNode);
            }

            if (combinePawnOnNode != null)
            {
                this.CombinePawnOnNode = combinePawnOnNode;
            }

            this.naviColor = naviColor;
        }

        public void ShowNavi()
        {
            // Draws arrows along the path stored by SetNode or SetPath, in the color saved by
            // SetNode.
            navi.ShowNavi(Path, naviColor);
        }

        public void SetNode(Node node)
        {
            MyNode = node;
        }

        public void SetPath(List<Node> listPath)
        {
            Path.Clear();
            Path.AddRange(listPath);
        }

        /// <summary>
        /// Also hides everything through Hide, so a reset entry shows nothing.
        /// </summary>
        public void Reset()
        {
            MyNode = null;
            ListTargetPawnOnNode.Clear();
            CombinePawnOnNode = null;

            Hide();
        }

        public void Hide()
        {
            // Clearing marks below touches only path nodes, so MyNode's mark stays unless it is on
            // the path.
            if (msgRoutine != null)
            {
                Owner.StopCoroutine(msgRoutine);
                msgRoutine = null;
            }

            InactiveIcons();

            for (int i = 0; i < Path.Count; i++)
            {
                Path[i].ShowMark(false, Color.white, false, 0);
            }

            HideHUDLabel();
            navi.Hide();
        }

        IEnumerator ShowMsg(eMsgType msgType)
        {
            yield return new WaitForFixedUpdate();

            if (msgType == eMsgType.None)
            {
                InactiveIcons();
            }
            else
            {
                Color combineColor = new Color(0, 1, 1);

                if (msgType == eMsgType.Attack)
                {
                    ShowAttackIcon();
                }
                else if (msgType == eMsgType.Combine)
                {
                    ShowCombineIcon();
                }
                // 합체 & 전투 상황
                else if (msgType == eMsgType.AttackAndCombine)
                {
                    ShowAttackIcon();
                    ShowCombineIcon();

                    // 번갈아 가면서 표시
                    currentSpr = sprAttack;
                    // Alternates the attack and combine icons every 0.5 s until InactiveIcons
                    // nulls currentSpr, as Hide does.
                    while (currentSpr != null)
                    {
                        currentSpr.SetActive(true);
                        yield return new WaitForSeconds(0.5f);

                        if (currentSpr != null)
                        {
                            currentSpr.SetActive(false);

                            if (currentSpr == sprAttack)
                            {
                                currentSpr = sprCombine;
                            }
                            else
                            {
                                currentSpr = sprAttack;
                            }
                        }
                    }
                }
            }
        }

        void ShowAttackIcon()
        {
            if (MyNode == null)
            {
                return;
            }

            // The icon is shown only when MyNode holds a pawn, and is placed at the first pawn's
            // position.
            List<Pawn> listPawn = MyNode.GetAllPawnOnNode();

            if (listPawn == null || listPawn.Count <= 0)
            {
                return;
            }

            sprAttack.SetActive(true);

            // 충돌 Effect
            sprAttack.transform.localPosition = listPawn[0].GetPos();
        }

        void ShowCombineIcon()
        {
            if (MyNode == null)
            {
                return;
            }

            List<Pawn> listPawn = MyNode.GetAllPawnOnNode();

            if (listPawn == null || listPawn.Count <= 0)
            {
                return;
            }

            sprCombine.SetActive(true);
            sprCombine.transform.localPosition = listPawn[0].GetPos();
        }

        void InactiveIcons()
        {
            currentSpr = null;

            if (sprAttack != null)
            {
                sprAttack.SetActive(false);
            }

            if (sprCombine != null)
            {
                sprCombine.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing without MyNode; otherwise parents the label to the node, resets its
        /// transform and shows the text in white.
        /// </summary>
        public void ShowHUDLabel(string str)
        {
            if (MyNode == null)
            {
                return;
            }

            hlIndex.Parent = MyNode.gameObject;
            Helper.InitialTransform(hlIndex.gameObject);
            hlIndex.SetText(str, Color.white, true);
            hlIndex.Active(true);
        }

        /// <summary>
        /// Called by Hide, so the label disappears with the rest of the display.
        /// </summary>
        public void HideHUDLabel()
        {
            hlIndex.Active(false);
        }
    }
}
