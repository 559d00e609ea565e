/*
 * Wires the tutorial's panels to a single click handler. OnInit builds one EventDelegate that
 * calls the named method on the first MonoBehaviour found on the given object. It then adds that
 * delegate to the onClick list of the first UIButton under each tutorial panel. Every panel field
 * except tutorialPanel_Chara_Block is wired, 23 in all. Each of those fields must be assigned, and
 * each panel must contain a UIButton, before OnInit runs.
 */
using UnityEngine;

namespace DiceClient  
{
    public class UILobbyTutorial : MonoBehaviour
    {
        /// <summary>
        /// Panels for the team management steps. The Header attribute only groups them in the
        /// inspector.
        /// </summary>
        [Header("Tutorial_TeamMgr")]
        public GameObject tutorialPanel_comment; // 도우미 설명
        public GameObject tutorialPanel_Team_1; // 기본휘장 터치
        public GameObject tutorialPanel_Team_2; // 기본휘장 카드 터치
        public GameObject tutorialPanel_Team_3; // 스페셜 휘장 터치
        public GameObject tutorialPanel_Team_4; // 출전 캐릭터 수
        public GameObject tutorialPanel_Team_5; // 빈슬롯 > 캐릭터선택
        public GameObject tutorialPanel_Team_6; // 캐릭터 카드 터치

        /// <summary>
        /// Panels for the character management steps, wired in order from 1 to 9.
        /// </summary>
        [Header("Tutorial_CharaMgr")]
        public GameObject tutorialPanel_Chara_1; // 캐릭터 선택

        public GameObject tutorialPanel_Chara_2; // 주무기 선택
        public GameObject tutorialPanel_Chara_3; // 보조무기 선택

        public GameObject tutorialPanel_Chara_4; // 캐릭터 레벨업 - 악세서리 구매
        public GameObject tutorialPanel_Chara_5; // 캐릭터 레벨업 - 레벨업
        public GameObject tutorialPanel_Chara_6; // 캐릭터 레벨업 - 캐릭터 진화
        public GameObject tutorialPanel_Chara_7; // 캐릭터 레벨업 - 악세서리 성장

        public GameObject tutorialPanel_Chara_8; // 주무기 진화
        public GameObject tutorialPanel_Chara_9; // 보조무기 진화

        /// <summary>
        /// OnInit gives this panel no click handler.
        /// </summary>
        public GameObject tutorialPanel_Chara_Block;

        /// <summary>
        /// Panels for the box opening steps. The numbering jumps from 6 to 12, and only these seven
        /// box panels exist.
        /// </summary>
        [Header("Tutorial_BoxMgr")]
        public GameObject tutorialPanel_boxopen_1; // 일반박스 강조
        public GameObject tutorialPanel_boxopen_2; // 일반박스 존재
        public GameObject tutorialPanel_boxopen_3; // 캐릭터 박스 강조
        public GameObject tutorialPanel_boxopen_4; // 캐릭터 박스 존재
        public GameObject tutorialPanel_boxopen_5; // 무기 박스
        public GameObject tutorialPanel_boxopen_6; // 악세서리 박스

        public GameObject tutorialPanel_boxopen_12; // Finish 버튼

        /// <summary>
        /// obj must carry a MonoBehaviour with a method whose name matches method. EventDelegate
        /// resolves that name at run time, so renaming the target method breaks the link without a
        /// compile error.
        /// </summary>
        public void OnInit(GameObject obj, string method)
        {
            UIButton btn = null;
            // The target is the first MonoBehaviour that GetComponent returns on obj. If obj holds
            // several scripts, the method must be on that one.
            EventDelegate dlg = new EventDelegate(obj.GetComponent<MonoBehaviour>(), method);
            // A single delegate instance is shared by all buttons. GetComponentInChildren returns
            // only the first UIButton on the panel or its descendants, so on a panel with several
            // buttons only that first button is wired.
            btn = tutorialPanel_comment.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);

            // The six team panels are wired in order.
            btn = tutorialPanel_Team_1.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Team_2.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Team_3.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Team_4.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Team_5.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Team_6.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            
            // The nine character panels are wired next. tutorialPanel_Chara_Block is skipped.
            btn = tutorialPanel_Chara_1.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Chara_2.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Chara_3.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Chara_4.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Chara_5.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Chara_6.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Chara_7.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Chara_8.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_Chara_9.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);

            // The six box panels are wired, followed by the finish panel below.
            btn = tutorialPanel_boxopen_1.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_boxopen_2.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_boxopen_3.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_boxopen_4.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_boxopen_5.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
            btn = tutorialPanel_boxopen_6.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);

            // The last wired panel is the box finish panel.
            btn = tutorialPanel_boxopen_12.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, dlg);
        }
    }
}
