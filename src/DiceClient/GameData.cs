/*
 * Loads the game's table assets from the "table" asset bundle and answers lookups over them: rows
 * by id or by piece id, sprite names, grades, level-up material counts, achievement progress and a
 * random tip. LoadDatas must run first, because each table property is null until it does. Many
 * queries combine a table row with the player's state read from the GameMgr singleton's MyInfo,
 * such as ownership, channel and deck contents. The previous/next browsers for dice and characters
 * step through entries by SortValue and filter them with IsSkipDice or IsSkipCharacter, and some
 * paths sort the shared Bases lists in place. Two nested classes hold derived data:
 * RequiredMaterial spreads a level-up row's costs by grade, and AchievementGroup works out a
 * group's current step and progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
    /// <summary>
    /// Holds one loaded instance of each table. The properties have private setters, so only
    /// LoadDatas assigns them.
    /// </summary>
    public class GameData
    {
        // 주사위 소팅을 위한 Comparer
        static private Comparison<DiceTable.Base.Param> _diceAscCompare = (lv, rv) => { return rv.SortValue.CompareTo(lv.SortValue); };
        /// <summary>
        /// Orders by SortValue from lowest to highest, so GetNextDice meets the nearest higher
        /// neighbour first.
        /// </summary>
        static private Comparison<DiceTable.Base.Param> _diceDescCompare = (lv, rv) => { return lv.SortValue.CompareTo(rv.SortValue); };

        // 캐릭터 소팅을 위한 Comparer
        static private Comparison<CharacterTable.Base.Param> _charAscCompare = (lv, rv) => { return rv.SortValue.CompareTo(lv.SortValue); };
        static private Comparison<CharacterTable.Base.Param> _charDescCompare = (lv, rv) => { return lv.SortValue.CompareTo(rv.SortValue); };

        /// <summary>
        /// Every table property stays null until LoadDatas runs, so each lookup below needs
        /// LoadDatas to have been called.
        /// </summary>
        public ConfigTable Config { get; private set; }
        public CharacterTable CharData { get; private set; }
        public DiceTable DiceData { get; private set; }
        public EXPTable ExpData { get; private set; }
        public GameTable GameTableData { get; private set; }
        public MaterialTable MaterialData { get; private set; }
        public StandTable StandData { get; private set; }
        public LevelUpEventTable LevelUpEventData { get; private set; }
        public ChannelTable ChannelData { get; private set; }
        public RewardBoxTable RewardBoxData { get; private set; }
        public ShopTable ShopData { get; private set; }
        public StoreTable StoreData { get; private set; }
        public ChanceCardTable ChanceCardData { get; private set; }
        public SkillTable SkillData { get; private set; }
        public AchievementsTable AchievementsData { get; private set; }
        public CommonEffectTable CommonEffectData { get; private set; }
        public GameTipTable GameTipData { get; private set; }
        public ItemCardTable ItemCardData { get; private set; }
        public BlueVipTable BlueVipData { get; private set; }
        public QQHallTable QQHallData { get; private set; }
        public GoodsTable GoodsData { get; private set; }
        public TutorialRewardTable TutorialRewardData { get; private set; }

        /// <summary>
        /// Loads each table from the bundle named "table" at a fixed asset path. Each call stands
        /// alone, and every later lookup reads these properties directly.
        /// </summary>
        public void LoadDatas()
        {
            Config = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<ConfigTable>("table", "Table/Config.asset");

            // Character
            CharData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<CharacterTable>("table", "Table/Character.asset");

            //Dice
            DiceData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<DiceTable>("table", "Table/Dice.asset");

            // EXP
            ExpData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<EXPTable>("table", "Table/EXP.asset");

            // Game
            GameTableData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<GameTable>("table", "Table/Game.asset");

            // Material
            MaterialData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<MaterialTable>("table", "Table/Material.asset");

            // Stand
            StandData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<StandTable>("table", "Table/Stand.asset");

            // Event
            LevelUpEventData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<LevelUpEventTable>("table", "Table/LevelUpEvent.asset");

            // Channel
            ChannelData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<ChannelTable>("table", "Table/Channel.asset");

            // RewardBox
            RewardBoxData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<RewardBoxTable>("table", "Table/RewardBox.asset");

            // Shop
            ShopData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<ShopTable>("table", "Table/Shop.asset");

            // Store
            StoreData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<StoreTable>("table", "Table/Store.asset");

            // ChanceCard
            ChanceCardData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<ChanceCardTable>("table", "Table/ChanceCard.asset");

            // Skill
            SkillData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<SkillTable>("table", "Table/Skill.asset");

            // Achievements
            AchievementsData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<AchievementsTable>("table", "Table/Achievements.asset");

            // CommonEffect
            CommonEffectData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<CommonEffectTable>("table", "Table/CommonEffect.asset");

            // GameTip
            GameTipData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<GameTipTable>("table", "Table/GameTip.asset");

            // ItemCard
            ItemCardData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<ItemCardTable>("table", "Table/ItemCard.asset");

            // BlueVip
            BlueVipData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<BlueVipTable>("table", "Table/BlueVip.asset");

            // QQHall
            QQHallData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<QQHallTable>("table", "Table/QQHall.asset");

            // Goods
            GoodsData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<GoodsTable>("table", "Table/Goods.asset");

            // TutorialReward
            TutorialRewardData = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle<TutorialRewardTable>("table", "Table/TutorialReward.asset");
        }

        /// <summary>
        /// 소재 스프라이트 명을 찾습니다.
        /// </summary>
        /// <param name="matID"></param>
        /// <param name="spriteName"></param>
        /// <returns></returns>
        public bool GetMaterialSpriteName(int matID, out string spriteName)
        {
            // When the id has no material row, this returns false with an empty name, so callers
            // can test the result before using the sprite name.
            MaterialTable.Base.Param data = MaterialData.FindBase(matID);
            if (data == null)
            {
                spriteName = string.Empty;
                return false;
            }

            spriteName = data.Icon;
            return true;
        }

        public bool GetMaterialName(int matID, out string MatName)
        {
            // Same lookup pattern as the sprite name, but it yields the material's display name.
            MaterialTable.Base.Param data = MaterialData.FindBase(matID);
            if (data == null)
            {
                MatName = string.Empty;
                return false;
            }

            MatName = data.Name;
            return true;
        }

        public MaterialTable.Base.Param GetMaterial(int matID)
        {
            // Passes FindBase's result through unchanged. GetDiceGrade and GetCharacterGrade read
            // Grade straight from it, so their piece ids must exist in the material table.
            var data = MaterialData.FindBase(matID);
            return data;
        }

        /// <summary>
        /// 해당 상자 정보를 찾습니다.
        /// </summary>
        /// <param name="id"></param>
        public RewardBoxTable.Base.Param GetBoxInfo(int id)
        {
            // Returns the reward box row exactly as FindBase gives it.
            var data = RewardBoxData.FindBase(id);
            return data;
        }


        ////////////////////////////////////////////////////////////////////////

        #region Dice

        /// <summary>
        /// 주사위 정보 검색.
        /// </summary>
        /// <param name="diceID"></param>
        /// <returns></returns>
        public DiceTable.Base.Param GetDice(int diceID)
        {
            // The null branch returns the same value as the fall-through, so this is a plain
            // FindBase wrapper.
            DiceTable.Base.Param data = DiceData.FindBase(diceID);
            if (data == null)
                return (null);

            return (data);
        }

        public DiceTable.Base.Param GetPrevDice(int id)
        {
            // Walks backward by SortValue from the given dice and returns the closest lower entry
            // that IsSkipDice accepts. If nothing lower qualifies, it wraps to the highest
            // SortValue. It returns the starting dice when no entry qualifies anywhere, and null
            // only for an unknown id.
            DiceTable.Base.Param data = DiceData.FindBase(id);

            if (data == null)
                return null;

            // Whether the player owns the starting dice sets the filter. An owned start admits
            // only owned candidates, and an unowned start admits only unowned ones, so browsing
            // stays within one group. The initial Holding value is always overwritten below.
            UICardItemData.eState state = UICardItemData.eState.Holding;

            if(MonoSingleton<GameMgr>.Instance.MyInfo.ContainDice(data.Index))
            {
                state = UICardItemData.eState.Holding;
            }
            else
            {
                state = UICardItemData.eState.NotFound;
            }

            // Collects the dice ranked below the start. FindAll returns a new list, so sorting it
            // leaves the table's own list untouched.
            var prevList = DiceData.Bases.FindAll(x => x.SortValue < data.SortValue);

            // Nothing ranks lower, so the search wraps around to the top of the whole table.
            if (prevList.Count == 0)
            {
                // Sorts the table's own list in place, highest SortValue first. The list keeps
                // that order afterwards for every other reader of DiceData.Bases, including the
                // Find calls by piece or index.
                DiceData.Bases.Sort(_diceAscCompare);

                DiceTable.Base.Param lastparam = null;
                bool isHolding = false;

                // Takes the first entry that is not skipped. The start dice is in this list too,
                // so it can come back here if no higher entry qualifies.
                for (int i = 0; i < DiceData.Bases.Count; ++i)
                {
                    lastparam = DiceData.Bases[i];
                    bool isSkip = IsSkipDice(state, lastparam);
                    
                    if(!isSkip)
                    {
                        isHolding = true;
                        break;
                    }
                }

                // When the loop ends without a match, lastparam still points at the final entry.
                // The flag therefore decides the result, and the fallback is the start dice.
                if (isHolding == true)
                    return lastparam;
                else
                    return data;
            }
            else
            {
                // Highest first puts the nearest lower neighbour at the front. Example: with
                // SortValues 10, 20, 30 and the start at 30, the list is 20, 10, so 20 is tried
                // before 10.
                prevList.Sort(_diceAscCompare);

                DiceTable.Base.Param lastparam = null;
                bool isHolding = false;

                for (int i = 0; i < prevList.Count; ++i)
                {
                    lastparam = prevList[i];
                    bool isSkip = IsSkipDice(state, lastparam);

                    if (!isSkip)
                    {
                        isHolding = true;
                        break;
                    }
                }

                // Every lower entry was skipped, so the wrap-around search runs over the whole
                // table. Example: start at 20, and the lower list holds only 10, which is skipped.
                // The full list sorts to 30, 20, 10, and 30 is returned if it qualifies.
                if (isHolding == true)
                    return lastparam;
                else
                {
                    DiceData.Bases.Sort(_diceAscCompare);

                    lastparam = null;
                    isHolding = false;

                    for (int i = 0; i < DiceData.Bases.Count; ++i)
                    {
                        lastparam = DiceData.Bases[i];
                        bool isSkip = IsSkipDice(state, lastparam);

                        if (!isSkip)
                        {
                            isHolding = true;
                            break;
                        }
                    }

                    if (isHolding == true)
                        return lastparam;
                    else
                        return data;
                }
            }
        }

        public DiceTable.Base.Param GetNextDice(int id)
        {
            // Mirror of GetPrevDice. It steps to the closest higher SortValue that passes
            // IsSkipDice and wraps to the lowest SortValue. The start dice is the last resort, and
            // an unknown id gives null.
            DiceTable.Base.Param data = DiceData.FindBase(id);

            if (data == null)
                return null;
            
            UICardItemData.eState state = UICardItemData.eState.Holding;

            if (MonoSingleton<GameMgr>.Instance.MyInfo.ContainDice(data.Index))
            {
                state = UICardItemData.eState.Holding;
            }
            else
            {
                state = UICardItemData.eState.NotFound;
            }

            // The entries ranked above the start, collected as a fresh list.
            var nextList = DiceData.Bases.FindAll(x => x.SortValue > data.SortValue);

            if(nextList.Count == 0)
            {
                // Nothing ranks higher, so the search wraps to the bottom. The table's own list is
                // sorted in place, lowest SortValue first.
                DiceData.Bases.Sort(_diceDescCompare);

                DiceTable.Base.Param firstParam = null;
                bool isHolding = false;

                for (int i = 0; i < DiceData.Bases.Count; ++i)
                {
                    firstParam = DiceData.Bases[i];

                    bool isSkip = IsSkipDice(state, firstParam);

                    if (!isSkip)
                    {
                        isHolding = true;
                        break;
                    }
                }

                if (isHolding == true)
                    return firstParam;
                else
                    return data;
            }
            else
            {
                // Lowest first puts the nearest higher neighbour at the front. Example: a start of
                // 10 among 10, 20, 30 gives the list 20, 30.
                nextList.Sort(_diceDescCompare);

                DiceTable.Base.Param firstParam = null;
                bool isHolding = false;

                for (int i = 0; i < nextList.Count; ++i)
                {
                    firstParam = nextList[i];

                    bool isSkip = IsSkipDice(state, firstParam);

                    if (!isSkip)
                    {
                        isHolding = true;
                        break;
                    }
                }

                if (isHolding == true)
                    return firstParam;
                else
                {
                    // All higher entries were skipped, so the search wraps around the whole table
                    // from the lowest SortValue, again reordering DiceData.Bases in place.
                    // Example: start at 20, with only 30 above and skipped. The full list 10, 20,
                    // 30 yields 10 if it qualifies.
                    DiceData.Bases.Sort(_diceDescCompare);

                    firstParam = null;
                    isHolding = false;

                    for (int i = 0; i < DiceData.Bases.Count; ++i)
                    {
                        firstParam = DiceData.Bases[i];

                        bool isSkip = IsSkipDice(state, firstParam);

                        if (!isSkip)
                        {
                            isHolding = true;
                            break;
                        }
                    }

                    if (isHolding == true)
                        return firstParam;
                    else
                        return data;
                }
            }
        }

        /// <summary>
        /// 발판 검색.
        /// </summary>
        /// <param name="standID"></param>
        /// <returns></returns>
        public StandTable.Base.Param GetStand(int standID)
        {
            // Plain FindBase wrapper. GetFoothold below does the same lookup.
            StandTable.Base.Param data = StandData.FindBase(standID);
            if (data == null)
                return (null);

            return (data);
        }

        public StandTable.Base.Param GetStandByPiece(int pieceID)
        {
            // Find returns the first row whose StandPiece matches, in list order.
            // GetFootholdByPiece performs the identical search.
            StandTable.Base.Param data = StandData.Bases.Find(x => x.StandPiece == pieceID);
            if (data == null)
                return (null);

            return (data);
        }

        public GoodsType GetCardType(int index)
        {
            // Material ids are resolved by asking, in order, whether the id is a character piece,
            // a dice piece or a stand piece, and the first hit decides the type. These lookups go
            // through the GameMgr singleton's GameTableData rather than this instance's tables.
            if (Helper.IsMaterial(index) == true)
            {
                var chara = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece(index);
                if (chara != null)   return GoodsType.Character;

                var dice = MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece(index);
                if (dice != null)    return GoodsType.Dice;

                var stand = MonoSingleton<GameMgr>.Instance.GameTableData.GetFootholdByPiece(index);
                if (stand != null)   return GoodsType.Foothold;
            }
            else
            {
                // Non-material ids are read directly as a GoodsType value. Only the seven listed
                // kinds pass through. Any other value, including a material id that matches no
                // piece, ends at None.
                switch((GoodsType)index)
                {
                    case GoodsType.Free_Dia:        return GoodsType.Free_Dia;
                    case GoodsType.Cash_Dia:        return GoodsType.Cash_Dia;
                    case GoodsType.Gold:            return GoodsType.Gold;
                    case GoodsType.Money:           return GoodsType.Money;
                    case GoodsType.Mana:            return GoodsType.Mana;
                    case GoodsType.Box:             return GoodsType.Box;
                    case GoodsType.MissionGoal:     return GoodsType.MissionGoal;
                }
            }

            return GoodsType.None;
        }

        public DiceTable.Base.Param GetDiceByPiece(int pieceID)
        {
            // Returns the first dice whose DicePiece equals the id, searching in the list's
            // current order, which GetPrevDice and GetNextDice may have rearranged.
            DiceTable.Base.Param data = DiceData.Bases.Find(x => x.DicePiece == pieceID);
            if (data == null)
                return (null);

            return (data);
        }

        public int GetDiceGrade(int diceId)
        {
            // Requires diceId to exist in the dice table and its DicePiece to exist in the
            // material table, since both results are read directly. The grade comes from the
            // piece's material row, not from the dice row.
            var data = DiceData.Bases.Find(x => x.Index == diceId);

            return GetMaterial(data.DicePiece).Grade;           
        }

        public DiceTable.DiceStatus.Param GetDiceStatus(int statusIndex, int level)
        {
            // Takes the status index itself rather than a dice id, unlike GetCharacterStatus. Both
            // fields must match, and a missing level returns null.
            DiceTable.DiceStatus.Param data = DiceData.DiceStatuss.Find(x => x.StatusIndex == statusIndex && x.Level == level);
            if (data == null)
                return (null);

            return (data);
        }

        public bool GetDiceSpriteName(int diceID, out string spriteName)
        {
            // Gives an empty name and false when the dice id is unknown.
            DiceTable.Base.Param data = DiceData.FindBase(diceID);
            if (data == null)
            {
                spriteName = string.Empty;
                return false;
            }

            spriteName = data.Icon;
            return true;
        }

        #endregion

        #region Foothold

        /// <summary>
        /// 발판 스프라이트 명 찾기.
        /// </summary>
        /// <param name="footholdID"></param>
        /// <param name="spriteName"></param>
        /// <returns></returns>
        public bool GetFootholdSpriteName(int footholdID, out string spriteName)
        {
            // Footholds are read from the stand table, so foothold ids and stand ids are the same
            // rows.
            StandTable.Base.Param data = StandData.FindBase(footholdID);
            if (data == null)
            {
                spriteName = string.Empty;
                return false;
            }

            spriteName = data.Icon;
            return true;
        }

        /// <summary>
        /// 발판 정보 검색.
        /// </summary>
        /// <param name="footholdID"></param>
        /// <returns></returns>
        public StandTable.Base.Param GetFoothold(int footholdID)
        {
            // Same lookup as GetStand.
            StandTable.Base.Param data = StandData.FindBase(footholdID);
            if (data == null)
                return (null);

            return (data);
        }

        public StandTable.Base.Param GetFootholdByPiece(int pieceId)
        {
            // Same search as GetStandByPiece: the first row with a matching StandPiece.
            StandTable.Base.Param data = StandData.Bases.Find(x => x.StandPiece == pieceId);
            if (data == null)
                return (null);

            return (data);
        }

        #endregion

        #region Character

        /// <summary>
        /// 캐릭터 정보 검색.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public CharacterTable.Base.Param GetCharacter(int id)
        {
            // Plain FindBase wrapper for the character table.
            CharacterTable.Base.Param data = CharData.FindBase(id);
            if (data == null)
                return (null);

            return (data);
        }

        public CharacterTable.Base.Param GetPrevCharacter(int id)
        {
            // Character counterpart of GetPrevDice. It returns the closest lower SortValue
            // accepted by IsSkipCharacter, wraps to the highest, falls back to the start
            // character, and gives null for an unknown id.
            CharacterTable.Base.Param data = CharData.FindBase(id);

            if (data == null)
                return null;

            UICardItemData.eState state = UICardItemData.eState.Holding;

            // Ownership of the starting character fixes which group, owned or unowned, the walk
            // stays in.
            if (MonoSingleton<GameMgr>.Instance.MyInfo.ContainCharacter(data.Index))
            {
                state = UICardItemData.eState.Holding;
            }
            else
            {
                state = UICardItemData.eState.NotFound;
            }

            var prevList = CharData.Bases.FindAll(x => x.SortValue < data.SortValue);

            if (prevList.Count == 0)
            {
                // Sorts CharData.Bases in place, highest SortValue first. This also changes the
                // order that GetCharacterByPiece and GetCharacterGrade search.
                CharData.Bases.Sort(_charAscCompare);

                CharacterTable.Base.Param lastparam = null;
                bool isHolding = false;

                for (int i = 0; i < CharData.Bases.Count; ++i)
                {
                    lastparam = CharData.Bases[i];
                    bool isSkip = IsSkipCharacter(state, lastparam);

                    if (!isSkip)
                    {
                        isHolding = true;
                        break;
                    }
                }

                if (isHolding == true)
                    return lastparam;
                else
                    return data;
            }
            else
            {
                // Nearest lower character first, on a fresh list that leaves the table order
                // alone.
                prevList.Sort(_charAscCompare);

                CharacterTable.Base.Param lastparam = null;
                bool isHolding = false;

                for (int i = 0; i < prevList.Count; ++i)
                {
                    lastparam = prevList[i];
                    bool isSkip = IsSkipCharacter(state, lastparam);

                    if (!isSkip)
                    {
                        isHolding = true;
                        break;
                    }
                }

                if (isHolding == true)
                    return lastparam;
                else
                {
                    // Every lower candidate was skipped, so the search wraps around the whole
                    // table from the highest SortValue.
                    CharData.Bases.Sort(_charAscCompare);

                    lastparam = null;
                    isHolding = false;

                    for (int i = 0; i < CharData.Bases.Count; ++i)
                    {
                        lastparam = CharData.Bases[i];
                        bool isSkip = IsSkipCharacter(state, lastparam);

                        if (!isSkip)
                        {
                            isHolding = true;
                            break;
                        }
                    }

                    if (isHolding == true)
                        return lastparam;
                    else
                        return data;
                }
            }
        }

        public CharacterTable.Base.Param GetNextCharacter(int id)
        {
            // Mirror of GetPrevCharacter: it moves up in SortValue and wraps to the lowest.
            CharacterTable.Base.Param data = CharData.FindBase(id);

            if (data == null)
                return null;

            UICardItemData.eState state = UICardItemData.eState.Holding;

            if (MonoSingleton<GameMgr>.Instance.MyInfo.ContainCharacter(data.Index))
            {
                state = UICardItemData.eState.Holding;
            }
            else
            {
                state = UICardItemData.eState.NotFound;
            }

            var nextList = CharData.Bases.FindAll(x => x.SortValue > data.SortValue);

            if (nextList.Count == 0)
            {
                // No character ranks higher, so the shared list is sorted lowest first and the
                // search wraps to the bottom.
                CharData.Bases.Sort(_charDescCompare);

                CharacterTable.Base.Param firstParam = null;
                bool isHolding = false;

                for (int i = 0; i < CharData.Bases.Count; ++i)
                {
                    firstParam = CharData.Bases[i];

                    bool isSkip = IsSkipCharacter(state, firstParam);

                    if (!isSkip)
                    {
                        isHolding = true;
                        break;
                    }
                }

                if (isHolding == true)
                    return firstParam;
                else
                    return data;
            }
            else
            {
                // Nearest higher character first, on a fresh list.
                nextList.Sort(_charDescCompare);

                CharacterTable.Base.Param firstParam = null;
                bool isHolding = false;

                for (int i = 0; i < nextList.Count; ++i)
                {
                    firstParam = nextList[i];

                    bool isSkip = IsSkipCharacter(state, firstParam);

                    if (!isSkip)
                    {
                        isHolding = true;
                        break;
                    }
                }

                if (isHolding == true)
                    return firstParam;
                else
                {
                    // All higher entries were skipped, so the search wraps over the whole table
                    // from the lowest SortValue.
                    CharData.Bases.Sort(_charDescCompare);

                    firstParam = null;
                    isHolding = false;

                    for (int i = 0; i < CharData.Bases.Count; ++i)
                    {
                        firstParam = CharData.Bases[i];

                        bool isSkip = IsSkipCharacter(state, firstParam);

                        if (!isSkip)
                        {
                            isHolding = true;
                            break;
                        }
                    }

                    if (isHolding == true)
                        return firstParam;
                    else
                        return data;
                }
            }
        }

        private bool IsSkipCharacter(UICardItemData.eState state, CharacterTable.Base.Param data)
        {
            // Any one of four checks marks the character as skipped: it is hidden by Show, its
            // ownership differs from the starting character's, it is unowned and locked behind a
            // channel above the player's, or it is already in the player's deck. The checks only
            // ever set the flag, so their order does not matter. Example: with the player on
            // channel 2, an unowned character whose Channel is 3 is skipped even when the start is
            // also unowned.
            bool isSkip = false;

            // Ownership of this candidate, which is compared below with the start's state.
            UICardItemData.eState holdingState = UICardItemData.eState.Holding;

            if (MonoSingleton<GameMgr>.Instance.MyInfo.ContainCharacter(data.Index))
            {
                holdingState = UICardItemData.eState.Holding;
            }
            else
            {
                holdingState = UICardItemData.eState.NotFound;
            }

            if (data.Show == false)
                isSkip = true;

            //홀딩 상태가 다르다
            if (state != holdingState)
                isSkip = true;

            //습득하지 못했고 그리고 채널 보다 활성화 채널이 높을 경우
            if (!MonoSingleton<GameMgr>.Instance.MyInfo.ContainCharacter(data.Index) && MonoSingleton<GameMgr>.Instance.MyInfo.Channel < data.Channel)
                isSkip = true;

            // 덱에 들어가 있을 경우.
            if (MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck().Contain(GoodsType.Character, data.Index) == true)
                isSkip = true;

            return isSkip;
        }

        private bool IsSkipDice(UICardItemData.eState state, DiceTable.Base.Param data)
        {
            // Applies the same four skip checks as IsSkipCharacter to dice, testing the deck's
            // Dice entries.
            bool isSkip = false;

            UICardItemData.eState holdingState = UICardItemData.eState.Holding;

            if (MonoSingleton<GameMgr>.Instance.MyInfo.ContainDice(data.Index))
            {
                holdingState = UICardItemData.eState.Holding;
            }
            else
            {
                holdingState = UICardItemData.eState.NotFound;
            }

            if (data.Show == false)
                isSkip = true;

            //홀딩 상태가 다르다
            if (state != holdingState)
                isSkip = true;

            //습득하지 못했고 그리고 채널 보다 활성화 채널이 높을 경우
            if (!MonoSingleton<GameMgr>.Instance.MyInfo.ContainDice(data.Index) && MonoSingleton<GameMgr>.Instance.MyInfo.Channel < data.Channel)
                isSkip = true;

            // 덱에 들어가 있을 경우.
            if (MonoSingleton<GameMgr>.Instance.MyInfo.GetDeck().Contain(GoodsType.Dice, data.Index) == true)
                isSkip = true;

            return isSkip;
        }

        public CharacterTable.Base.Param GetCharacterByPiece(int pieceId)
        {
            // Returns the first character whose CharacterPiece matches, in the list's current
            // order.
            CharacterTable.Base.Param data = CharData.Bases.Find(x => x.CharacterPiece == pieceId);
            if (data == null)
                return (null);

            return (data);
        }

        public int GetCharacterGrade(int charaId)
        {
            // Requires the id to exist in the character table and its piece to exist in the
            // material table. The grade is the piece material's Grade.
            var data = CharData.Bases.Find(x => x.Index == charaId);

            return GetMaterial(data.CharacterPiece).Grade;
        }

        public SkillTable.Base.Param GetCharacterSkill(int id)
        {
            CharacterTable.Base.Param data = CharData.FindBase(id);
            if (data == null)
                return (null);

            // The skill table is reached through the GameMgr singleton. The method returns null
            // only for an unknown character; otherwise it returns whatever the skill lookup gives.
            SkillTable.Base.Param skillData = MonoSingleton<GameMgr>.Instance.GameTableData.SkillData.FindBase(data.Skill);
            
            return (skillData);
        }

        public CharacterTable.CharacterStatus.Param GetCharacterStatus(int charaID, int level)
        {
            // Two-step lookup: the character row supplies a StatusIndex, and the status row must
            // match both that index and the level. Characters sharing a StatusIndex therefore
            // share stats.
            CharacterTable.Base.Param chara = GetCharacter(charaID);
            if (chara == null)
                return (null);

            CharacterTable.CharacterStatus.Param data = CharData.CharacterStatuss.Find(x => x.StatusIndex == chara.StatusIndex && x.Level == level);
            if (data == null)
                return (null);

            return (data);
        }

        /// <summary>
        /// 스프라이트 명 찾기
        /// </summary>
        /// <param name="id"></param>
        /// <param name="spriteName"></param>
        /// <returns></returns>
        public bool GetCharacterSpriteName(int id, out string spriteName)
        {
            // Gives an empty name and false when the character id is unknown.
            CharacterTable.Base.Param data = CharData.FindBase(id);
            if (data == null)
            {
                spriteName = string.Empty;
                return false;
            }

            spriteName = data.Icon;
            return true;
        }

        #endregion

        /// <summary>
        /// 카드 강화에 필요한 소재 수량을 가져옵니다.
        /// (보유한 수량, 강화에 필요한 최대 수량)
        /// </summary>
        /// <param name="pieceID"></param>
        /// <param name="holdAmount"></param>
        /// <param name="maxAmount"></param>
        /// <returns></returns>
        public bool GetCharaMaterialHoldCount(int pieceID, out int holdAmount, out int maxAmount)
        {
            // pieceID must be a character piece, because the found row is read directly. The
            // method returns false with both counts at -1 when the player does not own the
            // character.
            var charaData = GetCharacterByPiece(pieceID);

            var charaInfo = MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo.Find(x => x.ID == charaData.Index);

            if(charaInfo == null)
            {
                holdAmount = -1;
                maxAmount = -1;
                return false;
            }

            // holdAmount is the player's stock of that piece material.
            holdAmount = MonoSingleton<GameMgr>.Instance.MyInfo.GetMaterialCount(charaData.CharacterPiece);
            
            // The cost of the next level comes from the row for current level plus one. A null row
            // means no further level exists. That case is reported as maxAmount -1, and true is
            // still returned.
            CharacterTable.LevelUp.Param nextLevelParam = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindLevelUp(charaInfo.level + 1);

            if (nextLevelParam == null)
            {
                maxAmount = -1;
            }
            else
            {
                // Costs are split by grade, and the character's Grade indexes the per-grade array
                // in slots 1 to 4. Example: a grade 2 character at level 3 reads PieceQty2 from
                // the level 4 row.
                var requiredMaterial = new RequiredMaterial(nextLevelParam);
                maxAmount = requiredMaterial.lPieceQty[(int)charaData.Grade];
            }

            return true;
        }

        public bool GetDiceMaterialHoldCount(int pieceID, out int holdAmount, out int maxAmount)
        {
            // Same contract as the character version, for dice: pieceID must be a dice piece, and
            // false with -1 counts means the dice is not owned.
            var diceData = GetDiceByPiece(pieceID);

            var info = MonoSingleton<GameMgr>.Instance.MyInfo.listDiceInfo.Find(x => x.ID == diceData.Index);

            if (info == null)
            {
                holdAmount = -1;
                maxAmount = -1;
                return false;
            }

            holdAmount = MonoSingleton<GameMgr>.Instance.MyInfo.GetMaterialCount(diceData.DicePiece);

            // Dice level-up rows carry one PieceQty with no grade split. A missing next row gives
            // maxAmount -1.
            DiceTable.LevelUp.Param nextLevelParam = MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.FindLevelUp(info.level + 1);

            if (nextLevelParam == null)
            {
                maxAmount = -1;
            }
            else
            {
                maxAmount = nextLevelParam.PieceQty;
            }

            return true;
        }

        public bool GetStandMaterialHoldCount(int pieceID, out int holdAmount, out int maxAmount)
        {
            // pieceID must belong to a stand. The method always returns true. Owned stands report
            // -1 as the maximum, and unowned stands report their OpenQty as the target.
            var stand = GetFootholdByPiece(pieceID);

            var info = MonoSingleton<GameMgr>.Instance.MyInfo.listFootholdInfo.Find(x => x.ID == stand.Index);

            if (info != null)
            {
                holdAmount = MonoSingleton<GameMgr>.Instance.MyInfo.GetMaterialCount(stand.StandPiece);
                maxAmount = -1;
            }
            else
            {
                holdAmount = MonoSingleton<GameMgr>.Instance.MyInfo.GetMaterialCount(stand.StandPiece);
                maxAmount = stand.OpenQty;
            }

            return true;
        }

        #region BaseParam

        public ConfigTable.Status.Param FindConfigStatus(string key)
        {
            // Reads the GameMgr singleton's GameTableData rather than this instance's Config, and
            // returns null when the key has no row.
            ConfigTable.Status.Param data = MonoSingleton<GameMgr>.Instance.GameTableData.Config.FindStatus(key);
            if (data == null)
                return (null);

            return (data);
        }

        public int GetMaxMana(int level)
        {
            // Returns -1 when the level has no EXP row, otherwise that level's MaxMana.
            var data = MonoSingleton<GameMgr>.Instance.GameTableData.ExpData.FindLevel(level);
            if (data == null)
                return -1;

            return data.MaxMana;
        }

        #endregion

        public List<MaterialTable.Base.Param> GetMaterialByChannel(int channel)
        {
            // Returns a new list of the droppable materials for exactly this channel. It is an
            // empty list, not null, when none match.
            return MaterialData.Bases.FindAll(x => x.Channel == channel && x.Drop == true);
        }

        #region Achievement

        public List<AchievementGroup> GetAchievementGroups()
        {
            // Builds one group per distinct Group value, in the order each first appears in the
            // table, taking the name from that first row. Steps and progress stay unset until
            // Update is called on each group.
            List<AchievementGroup> groupList = new List<AchievementGroup>();
            //업적을 토대로 리스트를 채웁니다.
            for (int i = 0; i < AchievementsData.Bases.Count; i++)
            {
                // A linear search of the groups built so far keeps duplicates out, so the cost
                // grows with rows times groups.
                if (groupList.Find(x => x.groupID == AchievementsData.Bases[i].Group) == null)
                {
                    AchievementGroup _ag = new AchievementGroup();
                    _ag.groupID = AchievementsData.Bases[i].Group;
                    _ag.name = AchievementsData.Bases[i].Name;
                    groupList.Add(_ag);
                }
            }

            return groupList;
        }

        /// <summary>
        /// FindAll returns a new list, so AchievementGroup.Update can sort the result without
        /// disturbing the table.
        /// </summary>
        public List<AchievementsTable.Base.Param> GetAchievementByGroup(int group)
        {
            //그룹에 맞는 업적들을 모두 리턴합니다.
            return AchievementsData.Bases.FindAll(x => x.Group == group);
        }

        #endregion

        #region  Store

        public GoodsTable.Base.Param GetDiaGoodsByShopIndex(int index)
        {
            // Finds the shop's diamond entry by Index and resolves its GoodsID in the goods table.
            // Returns null when the shop entry is missing.
            var targetItem = ShopData.DiaLists.Find(x => x.Index == index);
            if(targetItem != null)
            {
                return GoodsData.FindBase(targetItem.GoodsID);
            }

            return null;
        }
        #endregion

        /// <summary>
        /// 카드의 등급을 받아옵니다.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public int GetCardGrade(GoodsType type, int ID)
        {
            // Only characters and dice have a grade here. Every other type, stands included,
            // returns -1.
            if (type == GoodsType.Character)
            {
                return GetCharacterGrade(ID); 
            }
            else if (type == GoodsType.Dice)
            {
                return GetDiceGrade(ID);
            }

            return -1;
        }

        /// <summary>
        /// 랜덤 게임팁 하나 받기
        /// </summary>
        /// <returns></returns>
        public string GetRandomGameTip()
        {
            // Unity's integer Random.Range excludes the maximum, so the result is a valid index.
            // With an empty tip table it returns 0, and the bounds check turns that into an empty
            // string.
            int rootNum = UnityEngine.Random.Range(0, GameTipData.Bases.Count);

            if (rootNum < 0 || rootNum >= GameTipData.Bases.Count)
                return string.Empty;
            string Gametip = GameTipData.Bases[rootNum].Name ;
            return NJGLocalization.GetBold(Gametip); //bold체로 바꾸기
        }

        #region RequiredMaterial Data Class

        /// <summary>
        /// 레벨업에 필요한 등급별 소재, 골드, 경험치
        /// </summary>
        public class RequiredMaterial
        {
            /// <summary>
            /// The arrays are indexed directly by grade value 1 to 4, and slot 0 stays zero.
            /// </summary>
            public int level;
            public int[] lPieceQty;
            public int[] lGold;
            public int[] lExp;

            public RequiredMaterial()
            {
                Init();
            }

            /// <summary>
            /// Builds costs straight from a character level-up row. The parameterless constructor
            /// leaves every slot at zero until Set is called.
            /// </summary>
            public RequiredMaterial(CharacterTable.LevelUp.Param data)
            {
                Init();
                Set(data);
            }

            private void Init()
            {
                // 등급은 1부터 시작하므로 한 칸 더 잡습니다.
                int size = Enum.GetValues(typeof(eGrade)).Length + 1;
                // eGrade has four members, so size is 5: index 0 is unused, and grades 1 to 4 map
                // straight to their slots.
                lPieceQty = new int[size];
                lGold = new int[size];
                lExp = new int[size];
            }

            public void Set(CharacterTable.LevelUp.Param data)
            {
                // Copies one row's costs, with each grade's piece, gold and EXP values landing at
                // the same index in the three arrays. Set relies on Init having sized the arrays,
                // which both constructors ensure.
                level = data.Level;

                lPieceQty[1] = data.PieceQty1;
                lGold[1] = data.Gold1;
                lExp[1] = data.EXP1;

                lPieceQty[2] = data.PieceQty2;
                lGold[2] = data.Gold2;
                lExp[2] = data.EXP2;

                lPieceQty[3] = data.PieceQty3;
                lGold[3] = data.Gold3;
                lExp[3] = data.EXP3;

                lPieceQty[4] = data.PieceQty4;
                lGold[4] = data.Gold4;
                lExp[4] = data.EXP4;
            }
        }

        #endregion

        #region Achievemnet Data Class

        public class AchievementGroup
        {
            /// <summary>
            /// groupID and name are set by GetAchievementGroups, and the fields below are filled by
            /// Update.
            /// </summary>
            public int groupID;
            public string name;
            //유저의 플레이 정보를 토대로 이 업적의 달성 현황을 정리합니다.
            public int curStep = 0; //정의된 이 업적의 달성 스텝 ex) hp 달성도 1step등등
            public AchievementsTable.Base.Param curAchiveData; //지금 스텝에 맞는 업적 정보
            public int curConditionCnt;//업적 달성을 위한 조건치 ex) 50000골드를 벌기 위한 현재 골드 등등
            public bool bComplete = false; //모든 업적을 달성했는지?
            /// <summary>
            /// These values are matched against the table's Condition column. Any condition other
            /// than these two leaves curConditionCnt unchanged in Update.
            /// </summary>
            private enum eCondition
            {
                ArenaReach = 1,
                CardCollect = 3,
            }

            public void Update()
            {
                // The fresh list from GetAchievementByGroup is sorted by Step ascending, so list
                // position follows step order.
                List<AchievementsTable.Base.Param> params_achievement = MonoSingleton<GameMgr>.Instance.GameTableData.GetAchievementByGroup(groupID);
                params_achievement.Sort((lv, rv) => { return lv.Step.CompareTo(rv.Step); });

                List<sAchievementDoneInfo> achiveDone = MonoSingleton<GameMgr>.Instance.MyInfo.listAchievementDoneInfo;

                // The player's record of the last completed step for this group, or null when the
                // group has none.
                sAchievementDoneInfo achiveDone_forThisGroup = achiveDone.Find(x => x.agroup == groupID);

                int startIndex = 0;
                //지금 현재 달성한 업적이 없을 때.
                if (achiveDone_forThisGroup == null)
                {
                    startIndex = 0;
                }
                else
                {//현재 최종 달성한 업적이 있으면 그 다음 업적부터 시작
                    // The position after the completed step in the sorted list. A recorded step
                    // missing from the list gives -1 + 1 = 0, the same as having no record.
                    startIndex = params_achievement.FindIndex(x => x.Step == achiveDone_forThisGroup.astep) + 1;
                }

                //지금 스텝 기준으로 다음 업적이 존재하지 않을 때.
                if (params_achievement.Find(x => x.Step == startIndex + 1) == null)
                {
                    // Looking steps up by startIndex + 1 assumes the steps are numbered 1, 2, 3
                    // with no gaps, so that list position plus one equals the step. Example with
                    // steps 1 to 3: last done 1 gives startIndex 1 and targets step 2. Last done 3
                    // gives startIndex 3; no step 4 exists, so the group is marked complete, step
                    // 3 stays as the data, and curStep becomes 4.
                    bComplete = true;
                    curAchiveData = params_achievement.Find(x => x.Step == startIndex);
                    curStep = startIndex + 1;
                }
                else
                {
                    // Not complete, so the next step's row becomes the target. With no record,
                    // startIndex 0 targets step 1.
                    bComplete = false;
                    curAchiveData = params_achievement.Find(x => x.Step == startIndex + 1);
                    curStep = curAchiveData.Step;
                }

                //유저 정보를 읽어서 [curConditionCnt]를 설정해 줍니다.
                switch((eCondition)curAchiveData.Condition)
                {
                    case eCondition.ArenaReach:
                        {
                            // Arena progress is the player's current channel number.
                            curConditionCnt = MonoSingleton<GameMgr>.Instance.MyInfo.Channel;
                        }
                        break;
                    case eCondition.CardCollect:
                        {                            
                            // Card collection counts owned characters, dice and footholds
                            // together. Example: 5 + 3 + 2 gives 10.
                            curConditionCnt = 0;
                            curConditionCnt += MonoSingleton<GameMgr>.Instance.MyInfo.listPawnInfo.Count;
                            curConditionCnt += MonoSingleton<GameMgr>.Instance.MyInfo.listDiceInfo.Count;
                            curConditionCnt += MonoSingleton<GameMgr>.Instance.MyInfo.listFootholdInfo.Count;
                        }
                        break;
                }
            }

            public bool IsAchieve()
            {
                // With no target row there is nothing to measure, so the achievement counts as not
                // achieved.
                if (curAchiveData == null)
                {
                    return false;
                }

                // Float division keeps partial progress fractional. Example: 30 of 50 gives 0.6,
                // not achieved, while 50 or more gives 1 or above. A ConditionCount of 0 gives
                // infinity for positive progress, which counts as achieved, and NaN for zero
                // progress, which does not.
                float ratio = curConditionCnt / (float)curAchiveData.ConditionCount;

                if (ratio >= 1f)
                {
                }
                else
                {
                    return false;
                }
                return true;
            }
        }

        #endregion

        /// <summary>
        /// Grade numbers start at 1. They match the RequiredMaterial slots and the per-grade
        /// columns numbered 1 to 4.
        /// </summary>
        public enum eGrade
        {
            normal = 1,
            rare = 2,
            epic = 3,
            legend = 4,
        }
    }
}
