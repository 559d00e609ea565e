/*
 * Builds the display model for one card cell from game tables and the player's data: for a
 * character, dice or foothold table row, for an info struct, or for a plain goods ID. The
 * table-row constructors also work out ownership, level, next-step piece count, gold and exp, and
 * a bit-flag upgrade state that the IsX methods test. CompareTo orders cells by state and then by
 * sortValue, so a sorted list groups cards by state. A maxAmount of -1 marks cards with no next
 * requirement to show.
 */
using UnityEngine;
using System;

namespace DiceClient
{
    public class UICardItemData : IReuseCellData, IComparable
    {
        /// <summary>
        /// Declared order is the primary sort key in CompareTo: Buyable sorts first and OnlyShow
        /// last.
        /// </summary>
        public enum eState
        {
            Buyable = 1,
            Use = 2,
            Holding = 3,
            NotFound = 4,
            Lock = 5,
            OnlyShow = 6
        }

		public enum eSelectType
		{
			Team = 1,
			Other = 2
		}

        /// <summary>
        /// Backing field of Index.
        /// </summary>
        public int m_Index;
        bool mIsEnableClickEvent;

        public delegate void CallBackOnClick(UICardItemData data, int msgID);
        /// <summary>
        /// Taken from the constructor's callback argument; null when none was given.
        /// </summary>
        public CallBackOnClick callBackSelectBtn;

        public GameObject go;
        /// <summary>
        /// Stays -1 until a constructor assigns it; the sPawnInfo constructor leaves it -1 when the
        /// character is not in the table.
        /// </summary>
        public int   ID = -1;
        public GoodsType type;
        public eState state;
        public string   name;
        public string   spriteName;

        public int      sortValue;
        /// <summary>
        /// Pieces needed for the next step, or -1 when there is none to show.
        /// </summary>
        public int      maxAmount;
        /// <summary>
        /// Pieces of the matching material the player holds; the info-struct and plain-ID
        /// constructors do not set it.
        /// </summary>
        public int      holdAmount;
        public ushort   level;
        public int      conditionArena;
        public bool     maxUpgrade;
        public long     price;
        public int      exp;
        public bool     isNew;
        public bool     bSelect;
        /// <summary>
        /// Bit flags that combine in one value; each literal has one set bit. For example,
        /// LackCard|LackGold is 0x00010100, for which IsLackCard and IsLackGold are true and
        /// IsUpgradable is false.
        /// </summary>
        public enum eUpgradeState
        {
            None        = 0x00000000,   
            Upgradable  = 0x00000001,   // 강화 가능       1
            NotHold     = 0x00000010,   // 보유X            16
            LackCard    = 0x00000100,   // 재료 부족        256
            LackLevel   = 0x00001000,   // 레벨업 불가      4096
            LackGold    = 0x00010000,   // 골드 부족        65536
            MaxLevel    = 0x00100000    // 최대 레벨        1048576
        }
        /// <summary>
        /// Defaults to NotHold, which stays in effect for constructors that never assign it, such
        /// as the sFootholdInfo one.
        /// </summary>
        public eUpgradeState upgradable = eUpgradeState.NotHold;

        /// <summary>
        /// These three default to true, unlike IsEnableClickEvent, which starts false.
        /// </summary>
        bool mIsEnableClick = true;
        bool mIsShowComment = true;
        bool mIsShowSlider = true;
		eSelectType mSelectType = eSelectType.Other;

		public int Index
		{
			get { return this.m_Index; }
			set { this.m_Index = value; }
		}

        public bool IsEnableClickEvent
        {
            get { return this.mIsEnableClickEvent; }
            set { this.mIsEnableClickEvent = value; }
        }

        public bool IsEnableClick
        {
            get { return this.mIsEnableClick; }
            set { this.mIsEnableClick = value; }
        }

        public bool IsShowComment
        {
            get { return this.mIsShowComment; }
            set { this.mIsShowComment = value; }
        }

        public bool IsShowSlider
        {
            get { return this.mIsShowSlider; }
            set { this.mIsShowSlider = value; }
        }

		public eSelectType SelectType
		{
			get { return mSelectType; }
			set { mSelectType = value; }
		}

        /// <summary>
        /// 상태, 정렬값 순으로 비교합니다.
        /// </summary>
        /// <param name="obj">cellData</param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // obj must be a UICardItemData; any other object becomes null and the state comparison
            // throws.
            UICardItemData thisData = this as UICardItemData;
            UICardItemData other = obj as UICardItemData;

            // Lower eState values sort first, so a Use card comes before a Lock card whatever
            // their sortValue.
            int result = thisData.state.CompareTo(other.state);
            if (result != 0)
                return result;

            // Ties fall to ascending sortValue, for NotFound and every other state alike.
            if (thisData.state == eState.NotFound)
                return thisData.sortValue.CompareTo(other.sortValue);

            return thisData.sortValue.CompareTo(other.sortValue);
        }

        public UICardItemData(CharacterTable.Base.Param charaData, GoodsType _type, eState _state, 
            CallBackOnClick callBackSelectBtn = null)
        {
            // type is fixed to Character whatever _type says, and it is set before IsNewCard reads
            // it.
            this.ID                 = charaData.Index;
            this.name               = NJGLocalization.Get(charaData.Name);
            this.spriteName         = charaData.Icon;
            this.sortValue          = charaData.SortValue;
            this.type               = GoodsType.Character;
            this.conditionArena     = charaData.Channel;
            this.upgradable         = eUpgradeState.NotHold;
            this.maxUpgrade         = false;
            this.isNew              = Helper.IsNewCard(type, this.ID);
            // Held pieces come from the character's piece material, whether or not the character
            // is owned.
            this.holdAmount         = MonoSingleton<GameMgr>.Instance.MyInfo.GetMaterialCount(charaData.CharacterPiece);

            // The player's entry for this character; null means not owned.
            UserInfo.sCharacterInfo pawnInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo.Find(x => x.ID == charaData.Index);

            if (pawnInfo != null)
            {
                // Both checks look at the next level, level+1.
                this.upgradable = MonoSingleton<GameMgr>.Instance.MyInfo.IsUpgradableChara(pawnInfo.ID, pawnInfo.level + 1);
                this.maxUpgrade = MonoSingleton<GameMgr>.Instance.MyInfo.IsMaxUpgradeChara(pawnInfo.ID, pawnInfo.level + 1);
                if (this.maxUpgrade == true) 
                {
                    // Maxed: there is no further requirement, so maxAmount is -1, and no price or
                    // exp is set.
                    maxAmount           = -1;
                    this.level              = pawnInfo.level;
                } 
                else 
                {                
                    CharacterTable.LevelUp.Param levelupData    = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindLevelUp(pawnInfo.level+1);
                    GameData.RequiredMaterial requireMaterial   = new GameData.RequiredMaterial(levelupData);
                    // Requirement lists are indexed by the character's Grade; Grade 2, for
                    // example, takes the third entry of the piece, gold and exp lists.
                    this.maxAmount          = requireMaterial.lPieceQty[charaData.Grade];
                    this.level              = pawnInfo.level;
                    this.price              = requireMaterial.lGold[charaData.Grade];
                    this.exp                = requireMaterial.lExp[charaData.Grade];
                }


            }
            else
            {
                // Not owned: level 0, no requirement, and upgradable stays NotHold.
                maxAmount               = -1;
                this.level              = 0;
            }
            // State and callback are stored as given, after all table lookups.
            this.state              = _state;
            this.callBackSelectBtn  = callBackSelectBtn;
        }

        public UICardItemData(DiceTable.Base.Param diceData, GoodsType _type, eState _state, 
            CallBackOnClick callBackSelectBtn = null)
        {
            // Same flow as the character constructor but with dice tables and type fixed to Dice;
            // the next-level row gives piece, gold and exp directly, without a grade index.
            this.ID                 = diceData.Index;
            this.name               = NJGLocalization.Get( diceData.Name);
            this.spriteName         = diceData.Icon;
            this.sortValue          = diceData.SortValue;
            this.type               = GoodsType.Dice;
            this.conditionArena     = diceData.Channel;
            this.upgradable         = eUpgradeState.NotHold;
            this.maxUpgrade         = false;
            this.isNew              = Helper.IsNewCard(type, this.ID);
            this.holdAmount         = MonoSingleton<GameMgr>.Instance.MyInfo.GetMaterialCount(diceData.DicePiece);

            UserInfo.sDiceInfo diceInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listDiceInfo.Find(x => x.ID == diceData.Index);
            if (diceInfo != null)
            {
                this.upgradable     = MonoSingleton<GameMgr>.Instance.MyInfo.IsUpgradableDice(diceInfo.ID, diceInfo.level + 1);
                this.maxUpgrade     = MonoSingleton<GameMgr>.Instance.MyInfo.IsMaxUpgradeDice(diceInfo.ID, diceInfo.level + 1);
                if (this.maxUpgrade == true)
                {
                    this.level          = diceInfo.level;
                    maxAmount           = -1;
                }
                else
                {
                    DiceTable.LevelUp.Param levelupData = MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.FindLevelUp(diceInfo.level + 1);
                    this.maxAmount      = levelupData.PieceQty;
                    this.level          = diceInfo.level;
                    this.price          = levelupData.Gold;
                    this.exp = levelupData.EXP;
                }

            }
            else
            {
                maxAmount = -1;
                this.level = 0;
            }
            this.state              = _state;
            this.callBackSelectBtn  = callBackSelectBtn;
        }

        public UICardItemData(StandTable.Base.Param standData, GoodsType _type, eState _state, 
            CallBackOnClick callBackSelectBtn = null)
        {
            // Footholds have no levels, so level is always 0. When the card is not OnlyShow and
            // the player does not own it, the fields describe the cost to open it; otherwise it is
            // marked MaxLevel with no requirement.
            this.ID                 = standData.Index;
            this.name               = NJGLocalization.Get( standData.Name);
            this.spriteName         = standData.Icon;
            this.sortValue          = standData.SortValue;
            this.type               = GoodsType.Foothold;
            this.conditionArena     = standData.Channel;
            this.isNew              = Helper.IsNewCard(type, this.ID);
            this.holdAmount         = MonoSingleton<GameMgr>.Instance.MyInfo.GetMaterialCount(standData.StandPiece);
            this.level              = 0;

            UserInfo.sStandInfo standInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listFootholdInfo.Find(x => x.ID == standData.Index);
            if (_state != eState.OnlyShow && standInfo == null)
            {
                // IsProducableFoothold supplies the whole flag value from the table row.
                this.upgradable      = MonoSingleton<GameMgr>.Instance.MyInfo.IsProducableFoothold(standData);
                this.maxAmount       = standData.OpenQty;
                this.price           = standData.OpenGold;
                this.exp             = standData.EXP;
            }
            else
            {
                // MaxLevel here also covers OnlyShow cards the player does not own.
                this.upgradable     = eUpgradeState.MaxLevel;
                maxAmount           = -1;
            }
            this.state              = _state;
            this.callBackSelectBtn  = callBackSelectBtn;
        }
        public UICardItemData(sPawnInfo pawnInfo, GoodsType _type, eState _state, CallBackOnClick callBackSelectBtn)
        {
            // Builds from a character info struct and fills only table display data, level and
            // state; upgradable stays NotHold, maxUpgrade stays false, and piece counts are not
            // filled.
            CharacterTable.Base.Param info = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(pawnInfo.id);
            // An unknown character id returns early, leaving ID at -1, no name, and state at its
            // default of 0 rather than _state.
            if( info == null )
                return;

            this.ID                 = pawnInfo.id;
            this.name               = NJGLocalization.Get(info.Name);
            this.spriteName         = info.Icon;
            this.sortValue          = info.SortValue;
            this.type               = GoodsType.Character;
            this.conditionArena     = info.Channel;
            this.upgradable         = eUpgradeState.NotHold;
            this.maxUpgrade         = false;
            this.isNew              = Helper.IsNewCard(type, this.ID);
            this.level              = pawnInfo.level;
            this.state              = _state;
            this.callBackSelectBtn  = callBackSelectBtn;
        }
        public UICardItemData(sDiceInfo diceInfo, GoodsType _type, eState _state, CallBackOnClick callBackSelectBtn)
        {
            // Dice counterpart of the constructor above, with type fixed to Dice.
            DiceTable.Base.Param info = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(diceInfo.id);

            this.ID                 = diceInfo.id;
            this.name               = NJGLocalization.Get( info.Name);
            this.spriteName         = info.Icon;
            this.sortValue          = info.SortValue;
            this.type               = GoodsType.Dice;
            this.conditionArena     = info.Channel;
            this.upgradable         = eUpgradeState.NotHold;
            this.maxUpgrade         = false;
            this.isNew              = Helper.IsNewCard(type, this.ID);
            this.level              = diceInfo.level;
            this.state              = _state;
            this.callBackSelectBtn  = callBackSelectBtn;
        }
        public UICardItemData(sFootholdInfo standInfo, GoodsType _type, eState _state, CallBackOnClick callBackSelectBtn)
        {
            // Foothold counterpart: upgradable keeps its NotHold default and level stays 0.
            StandTable.Base.Param info = MonoSingleton<GameMgr>.Instance.GameTableData.GetStand(standInfo.id);

            this.ID                 = standInfo.id;
            this.name               = NJGLocalization.Get(info.Name);           
            this.spriteName         = info.Icon;
            this.sortValue          = info.SortValue;
            this.type               = GoodsType.Foothold;
            this.conditionArena     = info.Channel;
            this.isNew              = Helper.IsNewCard(type, this.ID);
            this.state              = _state;
            this.callBackSelectBtn  = callBackSelectBtn;
        }

        public UICardItemData(int id, GoodsType _type, eState _state, 
            CallBackOnClick callBackSelectBtn)
        {
            // Card for a currency, a mission goal or a box reward given by ID. Only this
            // constructor takes type from _type; name and sprite come from the switch, and types
            // not listed there leave both null.
            this.ID = id;
            this.type = _type;
            switch (this.type)
            {
            case GoodsType.Gold:
                this.name               = NJGLocalization.Get("name_gold");
                this.spriteName         = "reward_gold";
                break;
            case GoodsType.Free_Dia:
            // Free and paid diamonds share the same name and icon.
            case GoodsType.Cash_Dia:
                this.name               = NJGLocalization.Get("name_dia");
                this.spriteName         = "reward_dia";
                break;
            case GoodsType.Mana:
                this.name               = NJGLocalization.Get("name_mana");
                this.spriteName         = "icon_mana";
                break;
            case GoodsType.Money:
                this.name               = NJGLocalization.Get("name_money");
                this.spriteName         = "icon_papermoney";
                break;
            case GoodsType.MissionGoal:
                this.name               = NJGLocalization.Get("name_missiongoal");
                this.spriteName         = "reward_flag";
                break;
            case GoodsType.Box:
                // For boxes, the ID is a box table ID, used to look up the name and icon.
                RewardBoxTable.Base.Param boxInfo = MonoSingleton<GameMgr>.Instance.GameTableData.GetBoxInfo(this.ID);
                this.name               = NJGLocalization.Get(boxInfo.Name);
                this.spriteName         = boxInfo.Icon;
                break;
            }
            // With these fixed values, such cards tie with each other in CompareTo unless their
            // states differ, and None clears every flag so each IsX check returns false.
            this.sortValue              = 1;
            this.conditionArena         = 0;
            this.upgradable             = eUpgradeState.None;
            this.maxUpgrade             = false;
            this.isNew                  = Helper.IsNewCard(type, this.ID);

            this.state                  = _state;
            this.callBackSelectBtn      = callBackSelectBtn;
        }

        public bool IsUpgradable()
        {
            // Each IsX method masks upgradable with one flag, so it is true whenever that bit is
            // set, even alongside other bits.
            return (eUpgradeState.Upgradable & upgradable) == eUpgradeState.Upgradable;
        }

        public bool IsNotHold()
        {
            return (eUpgradeState.NotHold & upgradable) == eUpgradeState.NotHold;
        }

        public bool IsLackCard()
        {
            return (eUpgradeState.LackCard & upgradable) == eUpgradeState.LackCard;
        }

        public bool IsLackLevel()
        {
            return (eUpgradeState.LackLevel & upgradable) == eUpgradeState.LackLevel;
        }

        public bool IsLackGold()
        {
            return (eUpgradeState.LackGold & upgradable) == eUpgradeState.LackGold;
        }

        public bool IsMaxLevel()
        {
            // MaxLevel is also the value stand cards get when they are owned or only shown.
            return (eUpgradeState.MaxLevel & upgradable) == eUpgradeState.MaxLevel;
        }
    }

}
