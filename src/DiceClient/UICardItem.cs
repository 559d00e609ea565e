/*
 * Draws one reusable scroll-view cell for a goods entry (character, dice, currency, box and
 * similar) from a UICardItemData, and sends its clicks and button presses back through the data's
 * callBackSelectBtn. UpdateData stores the cell data and calls SetUI. SetUI runs SetUIGrade for
 * the grade backgrounds, lays out the icon for the goods type, fills the amount slider and labels,
 * and applies the state overlay. It then calls UpdateBtnState to show or hide the selection
 * buttons. Selection lives in itemData.bSelect: for Team cells, selecting enlarges goScale by
 * mSelectScale and raises goOffset, and ReleaseSelect restores them and hides every button. Each
 * button handler passes an eMsgType code as an int so the receiver can tell which control fired.
 */
using UnityEngine;

namespace DiceClient
{
	public class UICardItem : UIReuseScrollViewCell
	{
		/// <summary>
		/// These values reach listeners as the int second argument of callBackSelectBtn, so
		/// renumbering them changes what every receiver sees.
		/// </summary>
		public enum eMsgType
		{
			OnClick = 1,
			OnBtnUse = 2,
			OnBtnBuy = 3,
			OnBtnLevelup = 4,
            OnBtnInfo = 5,
		}

		public GameObject 		goNew;

		public GameObject goOffset;
		public GameObject goScale;
		public Animation anim;

		public UISprite 	spIcon; //상품 아이콘
		public UISlider 	sliderAmount; //보유량 슬라이더
		public GameObject goArrow; // ◀▶ 화살표
        public GameObject goFXMax;
		public UITexture 	spHighlight; //prefab에서 설정해준다. 하이라이트 이미지(ITEMICON_HIGHLIGHT)

        public UIButton btnInfo;
        public UIButton btnUse;
        public UIButton btnBuy;
        public UIButton btnLevelUp;
        public UILabel lbLevelUp;

        public UISprite spSelectBG;
        public UILabel lbCardName;
        public UILabel lbLevel;
        public UILabel lbSliderState;  //슬라이더 위에 표시되는 상태값
        public UISprite spSkillIcon;
        public GameObject goBlock;
        public GameObject transFirstBtnPos;
        public GameObject transSecondBtnPos;

        //not found
        [Header("Not Found")]
        public UILabel lbNotFound;
        public UILabel lbConditionArena;

        public UILabel lbCardCount;
        public UISprite spNotFoundPlane;
        public UISprite spCheck;


        //grade bg
        [Header("Grade BG")]
        public UISprite spCardBG;
        public UISprite spLevelBG;
        public UISprite spIconBG;
        public UISprite spSkillBG;
        public UISprite spNameBG;

        /// <summary>
        /// SetUI picks one of these icon positions by goods type. cardIconLocalpos serves Gold,
        /// both Dia types, Character, Dice, Foothold and MissionGoal; the mana, box and money
        /// positions go with their own SetDimensions sizes.
        /// </summary>
        Vector3 cardIconLocalpos    = new Vector3(-13.0f, 13.0f, 0.0f);
        Vector3 goodsIconLocalpos   = new Vector3(3.0f, 13.0f, 0.0f);
        Vector3 manaIconLocalpos    = new Vector3(-2.7f, 4.0f, 0.0f);
        Vector3 boxIconLocalpos    = new Vector3(1.0f, 7.0f, 0.0f);
        Vector3 moneyIconLocalpos    = new Vector3(2.0f, 5.0f, 0.0f);
        Vector3 goodsScale          = new Vector3(0.75f, 0.75f, 0.75f);

        /// <summary>
        /// Selected Team cells use mScale × mSelectScale; with these defaults that is 0.735 × 1.25
        /// ≈ 0.919, against 0.735 when unselected. SetScale replaces mScale, so both sizes follow
        /// it.
        /// </summary>
        private float	mSelectScale = 1.25f;
		private float 	mScale = 0.735f;

		private	UICardItemData		itemData;
		public UICardItemData		ItemData	{	get{ return itemData; } }

		/// <summary>
		/// Returns 0 when no data is bound, so the reuse scroll view gets a defined index even
		/// before the first UpdateData.
		/// </summary>
		override public int Index
		{
			get
			{
				if (itemData == null)
					return 0;
				return itemData.Index;
			}
		}
            
		/// <summary>
		/// The as-cast yields null for cell data of another type, and SetUI then returns at once.
		/// The widgets keep whatever the previous bind left. Both icon sprites re-run FindPanel on
		/// every rebind, before SetUI swaps their atlases.
		/// </summary>
		override public void UpdateData(IReuseCellData CellData)
		{
			itemData = CellData as UICardItemData;
			spIcon.FindPanel();
            spSkillIcon.FindPanel();
            SetUI (); 
		}

		/// <summary>
		/// Rebinds the current data through the full UpdateData path, for use after fields of
		/// ItemData were changed elsewhere.
		/// </summary>
		public void UpdateData()
		{
			UpdateData(ItemData);
		}

		/// <summary>
		/// Later steps overwrite earlier ones, so their order matters. Slider visibility is set
		/// first by goods type, then hidden for selected, OnlyShow or no-slider data, hidden again
		/// for NotFound and Lock, and finally changed by UpdateBtnState when selected.
		/// </summary>
		public void SetUI()
		{
			if (itemData == null)
				return;

            if (goBlock != null)
            {
                // Only a Character or Dice with a negative ID shows the block overlay; OnBtnClick
                // ignores the same negative IDs. Every other case hides it.
                if ((itemData.type == GoodsType.Character || itemData.type == GoodsType.Dice) && itemData.ID < 0)
                {
                    goBlock.SetActive(true);
                }
                else
                {
                    goBlock.SetActive(false);
                }
            }

			if (lbCardCount != null)
			{
				// The count label is wiped on every bind, so SetCount has to run after SetUI for
				// its text to stay.
				lbCardCount.text = string.Empty;
			}

            // Runs before the type switch; it also sets the name label's outline and does nothing
            // if spCardBG is unassigned.
            SetUIGrade();

            // Sets 220×200 as the default size first. Money, Mana and Box override it, so a reused
            // cell never keeps the size from a previous goods type.
            spIcon.SetDimensions(220, 200);
            switch (itemData.type)
            {
                // Currency types hide the level frame, skill frame, slider and skill icon, and
                // draw from the lobby atlas.
                case GoodsType.Gold:
                case GoodsType.Free_Dia:
                case GoodsType.Cash_Dia:

                    spIcon.transform.localPosition = cardIconLocalpos;
                    spIcon.transform.localScale = Vector3.one;
                    NGUITools.SetActive(spLevelBG.gameObject, false);
                    NGUITools.SetActive(spSkillBG.gameObject, false);
                    NGUITools.SetActive(sliderAmount.gameObject, false);
                    NGUITools.SetActive(spSkillIcon.gameObject, false);
                    
                    
                    spIcon.atlas = UIMgr.Instance.Lobby_New;
                    
                    break;
                case GoodsType.Money:

                    spIcon.SetDimensions(75, 81);
                    spIcon.transform.localPosition = moneyIconLocalpos;
                    spIcon.transform.localScale = Vector3.one;
                    NGUITools.SetActive(spLevelBG.gameObject, false);
                    NGUITools.SetActive(spSkillBG.gameObject, false);
                    NGUITools.SetActive(sliderAmount.gameObject, false);
                    NGUITools.SetActive(spSkillIcon.gameObject, false);
                    
                    spIcon.atlas = UIMgr.Instance.Lobby_New;
                    break;

                case GoodsType.Character:
                    spIcon.transform.localPosition = cardIconLocalpos;
                    spIcon.transform.localScale = Vector3.one;
                    NGUITools.SetActive(spLevelBG.gameObject, true);
                    NGUITools.SetActive(spSkillBG.gameObject, true);
                    NGUITools.SetActive(sliderAmount.gameObject, true);
                    NGUITools.SetActive(spSkillIcon.gameObject, true);
                   
                    
                    spIcon.atlas = UIMgr.Instance.CharacterPortrait;
                    // The skill icon's atlas and sprite come from the skill table entry for this
                    // character's ID.
                    SkillTable.Base.Param skillParam = GameMgr.Instance.GameTableData.GetCharacterSkill(itemData.ID);
                    spSkillIcon.atlas = UIMgr.Instance.GetAtlas(skillParam.AtlasName);
                    spSkillIcon.spriteName = skillParam.SkillIcon;
                    lbLevel.text = Helper.Bold(itemData.level.ToString());
        
                    break;

            case GoodsType.Dice:
                spIcon.transform.localPosition = cardIconLocalpos;
                spIcon.transform.localScale = Vector3.one;
                NGUITools.SetActive(spLevelBG.gameObject, true);
                NGUITools.SetActive(spSkillBG.gameObject, false);
                NGUITools.SetActive(sliderAmount.gameObject, true);
                NGUITools.SetActive(spSkillIcon.gameObject, false);

                spIcon.atlas = UIMgr.Instance.DiceIcon;

                lbLevel.text = Helper.Bold(itemData.level.ToString());
            

                break;

            // Foothold changes only position, scale and the slider and skill-icon visibility, and
            // clears the level text. The atlas and the level and skill frames are left as set
            // earlier.
            case GoodsType.Foothold:

						spIcon.transform.localPosition = cardIconLocalpos;
						spIcon.transform.localScale = Vector3.one;
						NGUITools.SetActive(sliderAmount.gameObject, true);
						NGUITools.SetActive(spSkillIcon.gameObject, false);

						lbLevel.text = string.Empty;
						break;

                case GoodsType.Mana:

                    spIcon.SetDimensions(65, 78);
                    spIcon.transform.localPosition = manaIconLocalpos;
                    spIcon.transform.localScale = Vector3.one;
                    NGUITools.SetActive(spLevelBG.gameObject, false);
                    NGUITools.SetActive(spSkillBG.gameObject, false);
                    NGUITools.SetActive(sliderAmount.gameObject, false);
                    NGUITools.SetActive(spSkillIcon.gameObject, false);

                    spIcon.atlas = UIMgr.Instance.Lobby_New;
                    
                    break;

						
				case GoodsType.MissionGoal:
						spIcon.transform.localPosition = cardIconLocalpos;
						spIcon.transform.localScale = Vector3.one;
						NGUITools.SetActive(spLevelBG.gameObject, false);
						NGUITools.SetActive(spSkillBG.gameObject, false);
						NGUITools.SetActive(sliderAmount.gameObject, false);
						NGUITools.SetActive(spSkillIcon.gameObject, false);

						spIcon.atlas = UIMgr.Instance.Lobby_New;
						break;

                case GoodsType.Box:
                    spIcon.SetDimensions(140, 175);
                    spIcon.transform.localPosition = boxIconLocalpos;
                    spIcon.transform.localScale = Vector3.one;
                    NGUITools.SetActive(spLevelBG.gameObject, false);
                    NGUITools.SetActive(spSkillBG.gameObject, false);
                    NGUITools.SetActive(sliderAmount.gameObject, false);
                    NGUITools.SetActive(spSkillIcon.gameObject, false);
                    
                    spIcon.atlas = UIMgr.Instance.BoxIcon;
                    break;



                    
			}

            // This hides the slider whatever the goods type: when selected, when the state is
            // OnlyShow, or when IsShowSlider is false.
            if (itemData.bSelect || itemData.state == UICardItemData.eState.OnlyShow || !itemData.IsShowSlider)
            {
                NGUITools.SetActive(sliderAmount.gameObject, false);
            }

			// The sprite name is resolved in the atlas chosen by the type switch above.
			spIcon.spriteName = itemData.spriteName;
            // Example: holdAmount 5 and maxAmount 10 give 0.5, a yellow bar and no arrow; 10 of 10
            // gives exactly 1.0, a green bar and the arrow plus max effect.
            if (itemData.maxAmount > 0)
            {
                // Both values are cast to float before dividing; integer division would give 0 for
                // 5/10.
                sliderAmount.value = (float)itemData.holdAmount / itemData.maxAmount;
                if (sliderAmount.value == (float)1.0f)
                {
                    ActiveArrow(true);

					((UISprite)sliderAmount.foregroundWidget).spriteName = "gauge_glass_bar_green";
                }
                else
                {
                    
                    ActiveArrow(false);

                    ((UISprite)sliderAmount.foregroundWidget).spriteName = "gauge_glass_bar_yellow";

                }
                lbSliderState.text = Helper.Bold(string.Format("{0} / {1}", itemData.holdAmount, itemData.maxAmount));
                lbSliderState.color = Color.white;
            }
            else
            {
                // With no positive maximum the bar is full and red. The label is "-" when nothing
                // is held and the bare count otherwise, drawn in gray (200/255 per channel).
                ActiveArrow(false);
                sliderAmount.value = (float)1.0f;
                ((UISprite)sliderAmount.foregroundWidget).spriteName = "gauge_glass_bar_red";
                if (itemData.holdAmount <= 0)
                {
                    lbSliderState.text = "-";
                }
                else
                {
                    lbSliderState.text = Helper.Bold(string.Format("{0}", itemData.holdAmount));
                }

                lbSliderState.color = new Color(200.0f / 255.0f, 200.0f / 255.0f, 200.0f / 255.0f);
            }

            // A positive level rewrites the label. A level of 0 or less hides the level frame,
            // even for Character and Dice, which showed it above.
            if (itemData.level > 0)
            {
                lbLevel.text = Helper.Bold(itemData.level.ToString());
            }
            else
            {
                NGUITools.SetActive(spLevelBG.gameObject, false);
            }
  
            
            lbCardName.text = Helper.Bold(itemData.name);

			// Buyable, Holding and OnlyShow clear the overlay and show the icons in colour.
			// NotFound and Lock show the not-found plane, hide the slider and gray both icons.
			switch (itemData.state)
			{
				case UICardItemData.eState.Buyable:
					
					NGUITools.SetActive(spNotFoundPlane.gameObject, false);
					lbNotFound.text = string.Empty;
					lbConditionArena.text = string.Empty;
					spIcon.GrayScale(false);
                    spSkillIcon.GrayScale(false);
					break;
				case UICardItemData.eState.Holding:
				case UICardItemData.eState.OnlyShow:
					
					NGUITools.SetActive(spNotFoundPlane.gameObject, false);
					lbNotFound.text = string.Empty;
					lbConditionArena.text = string.Empty;
					spIcon.GrayScale(false);
					spSkillIcon.GrayScale(false);
					break;
				case UICardItemData.eState.NotFound:

					
					NGUITools.SetActive(spNotFoundPlane.gameObject, true);
					NGUITools.SetActive(sliderAmount.gameObject, false);
					// The not-found text shows only when the data asks for a comment; otherwise
					// the plane is shown without text.
					if (itemData.IsShowComment)
					{
						lbNotFound.text = NJGLocalization.GetBold("name_card_notfound");
					}
					else
					{
						lbNotFound.text = string.Empty;
					}
					lbConditionArena.text = string.Empty;
					spIcon.GrayScale(true);
					spSkillIcon.GrayScale(true);
					break;
				case UICardItemData.eState.Lock:
					NGUITools.SetActive(spNotFoundPlane.gameObject, true);
					NGUITools.SetActive(sliderAmount.gameObject, false);
					lbNotFound.text = string.Empty;
                    // The localized ui_arena format is filled with conditionArena to show the
                    // arena needed to unlock.
                    lbConditionArena.text = Helper.Bold(string.Format(NJGLocalization.Get("ui_arena"), itemData.conditionArena));
					spIcon.GrayScale(true);
                    spSkillIcon.GrayScale(true);
					break;
			}

            // Runs after the state overlay, so the selection layout is applied last.
            UpdateBtnState();

            // 카드에 따라 new 표시 여부 결정
            if (itemData.state == UICardItemData.eState.Holding)
            {
                // Only Holding cards can show the new badge; every other state hides it even when
                // isNew is set.
                NGUITools.SetActive(goNew, itemData.isNew);
            }
            else
            {
                NGUITools.SetActive(goNew, false);
            }
		}

        /// <summary>
        /// Looks up the grade and builds sprite names as prefix plus grade name. A Character's
        /// grade comes from its character table row; a Dice's comes from the material row of its
        /// DicePiece. Currency, box and mission types use normal, e.g. "card_background_normal".
        /// Foothold keeps the initial normal grade but an empty stringGrade, so its names are the
        /// bare prefixes such as "card_background_".
        /// </summary>
        private void SetUIGrade()
        {
            if( spCardBG == null )
            {
                return;
            }
            string stringGrade = string.Empty;
            GameData.eGrade grade = GameData.eGrade.normal;
            switch( itemData.type )
            {
                case GoodsType.Character:

                    CharacterTable.Base.Param charParam = GameMgr.Instance.GameTableData.CharData.FindBase(itemData.ID);
                    grade = (GameData.eGrade)charParam.Grade;
                    stringGrade = ((GameData.eGrade)charParam.Grade).ToString();

                    break;
                                
                case GoodsType.Dice:
                    
                    DiceTable.Base.Param diceParam = GameMgr.Instance.GameTableData.GetDice( itemData.ID );

                    MaterialTable.Base.Param matParam = GameMgr.Instance.GameTableData.GetMaterial(diceParam.DicePiece);
                    grade = (GameData.eGrade)matParam.Grade;
                    stringGrade = ((GameData.eGrade)matParam.Grade).ToString();

                    break;
                
                case GoodsType.Foothold: // 땅따먹기 지느 미구현
                    break;

                case GoodsType.Mana:
                case GoodsType.Box:
                case GoodsType.MissionGoal:
                case GoodsType.Gold:
                case GoodsType.Free_Dia:
                case GoodsType.Cash_Dia:
                case GoodsType.Money:                          
                    grade = GameData.eGrade.normal;
                    stringGrade = GameData.eGrade.normal.ToString();
                    break;

            }

			// The name outline is set again on every bind; its colour comes from the grade via
			// Helper.GetGradeOutlineColor.
			lbCardName.effectDistance = new Vector2(2,2);
            lbCardName.effectStyle = UILabel.Effect.Outline8;
            lbCardName.effectColor = Helper.GetGradeOutlineColor(grade);


            //back ground의 grade표시
            spCardBG.spriteName = "card_background_" + stringGrade;
            spLevelBG.spriteName = "icon_level_" + stringGrade;
            spIconBG.spriteName = "icon_circle_" + stringGrade;
            spSkillBG.spriteName = "icon_skill_" + stringGrade;
            spNameBG.spriteName = "nametap_" + stringGrade;
        }


		/// <summary>
		/// Clicks with no data or a negative ID are ignored. When clicking is disabled, OnClick
		/// still fires if IsEnableClickEvent is set, but selection and the new badge are left
		/// alone. Otherwise it refreshes the buttons, clears a pending new badge and then notifies.
		/// </summary>
		public void OnBtnClick()
		{
			if(itemData == null)
			{
				return;
			}
            if (itemData.ID < 0)         // 미리보기 팀클릭 시 선택막기
            {
                return;
            }


            if (!itemData.IsEnableClick)
            {
                if (itemData.IsEnableClickEvent && itemData.callBackSelectBtn != null)
                    itemData.callBackSelectBtn(itemData, (int)eMsgType.OnClick);

                return;
            }


            // Uses bSelect as it stands at click time; this method never toggles bSelect itself.
            UpdateBtnState();


            //클릭 했을 때, new 뱃지 없애기
            if (itemData.isNew == true)
            {
                // isNew is cleared at once, so a second click skips this block. Helper.SetOldCard
                // and the guide-dot check run only once per card.
                itemData.isNew = false;
                NGUITools.SetActive(goNew, false);
                Helper.SetOldCard(itemData.type, itemData.ID, -1);
                LobbyScene.Instance.UILobby.UITeamMgr.CheckGuideDot();
            }

            if (itemData.callBackSelectBtn != null)
			{
				itemData.callBackSelectBtn(itemData, (int)eMsgType.OnClick);
			}
		}

		/// <summary>
		/// When unselected, it calls ReleaseSelect(true), which keeps the slider visibility SetUI
		/// chose. When selected, Buyable, Holding and OnlyShow hide the slider and show the select
		/// background. Team cells also get their buttons, the enlarged scale and goOffset y of -35.
		/// A selected NotFound or Lock cell changes nothing here.
		/// </summary>
		void UpdateBtnState()
		{
			if(!itemData.bSelect)
			{
                ReleaseSelect(true);
                return;
			}

			switch(itemData.state)
			{
				case UICardItemData.eState.Buyable:

				NGUITools.SetActive(sliderAmount.gameObject, false);
                NGUITools.SetActive(spSelectBG.gameObject, true);
                if (itemData.SelectType == UICardItemData.eSelectType.Team)
                {
                    NGUITools.SetActive(btnBuy.gameObject, true);
                    btnBuy.transform.localPosition = transFirstBtnPos.transform.localPosition;
                    goScale.transform.localScale = Vector3.one * mScale * mSelectScale;
                    Vector3 localPos = goOffset.transform.localPosition;
                    localPos.y = -35;
                    goOffset.transform.localPosition = localPos;
               
                }
                    break;
                case UICardItemData.eState.Holding:
                    case UICardItemData.eState.OnlyShow:

                        NGUITools.SetActive(sliderAmount.gameObject, false);
                    NGUITools.SetActive(spSelectBG.gameObject, true);
                    if (itemData.SelectType == UICardItemData.eSelectType.Team)
                    {
                        // Level Up and Use appear when the card is upgradable, or when there are
                        // enough cards but not enough gold; otherwise Info and Use appear. The
                        // first slot always holds Level Up or Info, the second holds Use.
                        if (itemData.IsUpgradable() || (!itemData.IsLackCard() && itemData.IsLackGold()))
                        {
                            NGUITools.SetActive(btnLevelUp.gameObject, true);
                            NGUITools.SetActive(btnUse.gameObject, true);

                            btnLevelUp.transform.localPosition = transFirstBtnPos.transform.localPosition;
                            btnUse.transform.localPosition = transSecondBtnPos.transform.localPosition;
                        }
                        else
                        {
                            NGUITools.SetActive(btnUse.gameObject, true);
                            NGUITools.SetActive(btnInfo.gameObject, true);

                            btnInfo.transform.localPosition = transFirstBtnPos.transform.localPosition;
                            btnUse.transform.localPosition = transSecondBtnPos.transform.localPosition;
                        }
                        

                        goScale.transform.localScale = Vector3.one * mScale * mSelectScale;
                        Vector3 localPos = goOffset.transform.localPosition;
                        localPos.y = -35;
                        goOffset.transform.localPosition = localPos;
               
                    }
                        break;
                    
                case UICardItemData.eState.NotFound:
				case UICardItemData.eState.Lock:
                break;
			}
		}


        /// <summary>
        /// Notifies first, then deselects. It passes false to ReleaseSelect so the slider is
        /// restored from IsShowSlider, and then redraws the cell with SetUI.
        /// </summary>
        public void OnBtnUse()
        {
            

            if(itemData.callBackSelectBtn != null)
            {
                itemData.callBackSelectBtn(itemData, (int)eMsgType.OnBtnUse);
                
            }
            itemData.bSelect = false;
            ReleaseSelect(false);
            SetUI();
        }

        /// <summary>
        /// Buy, Level Up and Info only forward their code; selection and layout stay as they are.
        /// </summary>
        public void OnBtnBuy()
        {
            if (itemData.callBackSelectBtn != null)
            {
                itemData.callBackSelectBtn(itemData, (int)eMsgType.OnBtnBuy);
            }
        }

        public void OnBtnLevelup()
        {
            if (itemData.callBackSelectBtn != null)
            {
                itemData.callBackSelectBtn(itemData, (int)eMsgType.OnBtnLevelup);
            }
        }

        public void OnBtnInfo()
        {
            if (itemData.callBackSelectBtn != null)
            {
                itemData.callBackSelectBtn(itemData, (int)eMsgType.OnBtnInfo);
            }
        }

        public void SetActiveSelectBG(bool show)
        {
            NGUITools.SetActive(spSelectBG.gameObject, show);
        }

        /// <summary>
        /// Only Team cells return to scale mScale and goOffset y of -92, keeping x and z. bUpdate
        /// true leaves slider visibility to SetUI; false reapplies IsShowSlider. Every call hides
        /// the select background and all four buttons and clears bSelect.
        /// </summary>
        public void ReleaseSelect(bool bUpdate = false)
        {
            if (itemData.SelectType == UICardItemData.eSelectType.Team)
            {
                goScale.transform.localScale = Vector3.one * mScale;
                Vector3 localPos = goOffset.transform.localPosition;
                localPos.y = -92;
                goOffset.transform.localPosition = localPos;
            }

            if( !bUpdate )
            {
                NGUITools.SetActive(sliderAmount.gameObject, itemData.IsShowSlider );
            }
            NGUITools.SetActive(spSelectBG.gameObject, false);

            
            NGUITools.SetActive(btnUse.gameObject, false);
            NGUITools.SetActive(btnInfo.gameObject, false);
            NGUITools.SetActive(btnBuy.gameObject, false);
            NGUITools.SetActive(btnLevelUp.gameObject, false);

            itemData.bSelect = false;
            
        }

		#region 애니메이션

		/// <summary>
		/// Turning off playAutomatically means only the requested clip runs.
		/// </summary>
		public void PlayAnim(string clipName)
		{
			anim.enabled = true;
			anim.playAutomatically = false;
			anim.Play(clipName);
		}

		public void StopAnim()
		{
			Helper.StopInit(anim);
		}

		/// <summary>
		/// The new scale becomes the unselected base for ReleaseSelect and for selection
		/// (×mSelectScale). It is applied at once, even to a selected cell.
		/// </summary>
		public void SetScale(float scale)
		{
			mScale = scale;
			goScale.transform.localScale = Vector3.one * mScale;
		}

		/// <summary>
		/// Sets the full position, while selecting or releasing a Team cell later rewrites only y,
		/// to -35 or -92.
		/// </summary>
		public void SetOffset(Vector3 offset)
		{
			goOffset.transform.localPosition = offset;
		}

		public void ResetOffset()
		{
			goOffset.transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Expects a BoxCollider on goScale.
		/// </summary>
		public void EnableCollider(bool bEnable)
		{
			BoxCollider bc = goScale.GetComponent<BoxCollider>() as BoxCollider;
			bc.enabled = bEnable;
		}

		#endregion
        
		/// <summary>
		/// The check mark and the not-found plane are toggled together, only when spCheck is
		/// assigned. A later SetUI sets the plane again from the card state.
		/// </summary>
		public void SetCheck(bool flag)
        {
            if (spCheck != null)
            {
                spCheck.gameObject.SetActive(flag);
                spNotFoundPlane.gameObject.SetActive(flag);
            }

            
        }
        
        /// <summary>
        /// Bolds the text after setting it; this does nothing when the label is unassigned.
        /// </summary>
        public void SetCount(string str)
        {
            if (lbCardCount != null)
            {
                lbCardCount.text = str;
                Helper.ToBold(lbCardCount);
            }
        }
        
		/// <summary>
		/// The arrow and the optional max effect always switch together; SetUI turns them on only
		/// for a full slider.
		/// </summary>
		public void ActiveArrow(bool bActive)
		{
			NGUITools.SetActive(goArrow.gameObject, bActive);
            if(goFXMax != null)
                goFXMax.SetActive(bActive);
		}
	}
}
