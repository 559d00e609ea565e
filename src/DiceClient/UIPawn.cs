/*
 * Drives one pawn card widget: it stores its starting position, sets the icons and grade-based
 * frames, greys or highlights the icon, and plays a summon effect. Init moves the card back to its
 * start, rewires the skill button's press handlers and caches the pawn button's collider;
 * Show(false) runs Init before hiding.
 */
using UnityEngine;
using DG.Tweening;

namespace DiceClient
{
    public class UIPawn : MonoBehaviour
	{
		public UIButton btnPawn;
		public GameObject goCharaCard;
		public UISprite sprPawnIcon;
		public UISprite sprBg;
		public UISprite sprCircle;
		public UISprite sprSkill;
		public GameObject goCheck;
		public GameObject arrow;	//원격 공격위치 추가
		public UILabel labelArrow;	//원격 공격위치 추가
        public UISkill uiSkill; // 스킬
        public UILabel labelSkillCost;
        public UISprite uiSkillBg;

        public GameObject goCardAtHandPos;
		public GameObject goCardAtBoardPos;
		public Vector3 InitialLocalPos{get;private set;}
		public Vector3 InitialPos{get;private set;}
		
		public GameObject disable;	//사망표시

        public ParticleSystem psSummon;
        public GameObject highlight;

        public BoxCollider BoxBtnPawn { get; private set; }

		void Awake()
		{
			// Captured once in Awake, before anything moves the card, so Init can return it here.
			InitialLocalPos = transform.localPosition;
			InitialPos = transform.position;
		}

        public void Init()
        {
            transform.localPosition = InitialLocalPos;

            UIPressingButton btn = uiSkill.GetComponent<UIPressingButton>();
            if (btn != null)
            {
                // The handlers are bound to uiSkill by method name, so renaming those methods
                // breaks the binding. Clearing each list first stops repeated Init calls from
                // adding duplicate handlers.
                EventDelegate ed1 = new EventDelegate(uiSkill, "OnBtnShowSkillInfo");
                btn.onPressing.Clear();
                EventDelegate.Add(btn.onPressing, ed1);

                EventDelegate ed2 = new EventDelegate(uiSkill, "OnBtnHideSkillInfo");
                btn.onPressed.Clear();
                EventDelegate.Add(btn.onPressed, ed2);
            }

            // Stays null until Init has run, and Show(true) does not call Init.
            BoxBtnPawn = btnPawn.GetComponent<BoxCollider>();
        }

        public void Show(bool show)
		{
            if (show == false) Init();

			gameObject.SetActive(show);
		}

		public void SetPawnIcon(string iconName, string skillIconName, int grade, bool disable)
		{
			sprPawnIcon.spriteName = iconName;
			sprSkill.spriteName = skillIconName;

			string bgName = string.Empty;
			string circleName = string.Empty;
            string skillBg = string.Empty;
            // Grades 1 to 4 select matching frame sprites; any other grade sets all three names to
            // the empty string.
            if (grade == 1) { bgName = "card_background_normal"; circleName = "icon_circle_normal"; skillBg = "icon_skill_normal"; }
			else if (grade == 2) { bgName = "card_background_rare"; circleName= "icon_circle_rare"; skillBg = "icon_skill_rare"; }
			else if (grade == 3) { bgName = "card_background_epic"; circleName = "icon_circle_epic"; skillBg = "icon_skill_epic"; }
			else if (grade == 4) { bgName = "card_background_legend"; circleName = "icon_circle_legend"; skillBg = "icon_skill_legend"; }

			sprBg.spriteName = bgName;
			sprCircle.spriteName = circleName;
            uiSkillBg.spriteName = skillBg;
            
			// The parameter disable hides the field of the same name, so this.disable is the
			// optional death-marker object and the bool only switches it on or off.
			if (this.disable != null)
			{
				if (disable == true)
				{
					this.disable.SetActive(true);
				}
				else
				{
					this.disable.SetActive(false);
				}
			}
		}

        public void DisablePawnIcon()
        {
            sprPawnIcon.color = Color.grey;
        }

        public void ResetPawnIcon()
        {
            sprPawnIcon.color = Color.white;
        }

        public void Highlight(bool on)
        {
            highlight.SetActive(on);
        }

        #region 효과
        public void PlayEffSummon() { psSummon.Play(); }
        /// <summary>
        /// Reads the duration, in seconds, from the particle system's main module.
        /// </summary>
        public float GetEffSummonDuration() { return psSummon.main.duration; }

        #endregion
    }
}
