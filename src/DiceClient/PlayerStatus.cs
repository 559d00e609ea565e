/*
 * Sums game-table bonus values for a set of characters and one die into a single team total. Each
 * CalStatus overload reads the table data held by the GameMgr singleton, fetches a status row
 * chosen by ID or key plus level, and adds each of its fields onto the matching public field.
 * Results pile up across calls, and no method here ever resets them. Character rows feed the first
 * group of fields. Dice rows feed both groups except CharacterManaCharge. sDiceStatus instead
 * copies one dice status row into float fields without any summing.
 */
using UnityEngine;
using System.Collections.Generic;
using static CharacterTable;
using static DiceTable;

namespace DiceClient
{
    /// <summary>
    /// Running totals filled by the CalStatus overloads. Use a new instance for each team, since
    /// every call adds onto whatever an earlier call left. Example: two characters with
    /// AutoCharging 2 and 3, plus a die with 1, leave AutoCharging at 6.
    /// </summary>
    public class sTeamStatus
    {
        //char
        public int AutoCharging;
        public int DiceGaugeSpeedReduction;
        public int ManaChargeIncrease;
        public int DiceControl;
        public int DoubleChanceIncrease;
        public int GoldGetIncrease;
        /// <summary>
        /// Only character status rows add to this total; no dice step touches it.
        /// </summary>
        public float CharacterManaCharge;

        //dice
        public int BackDoIncrease;
        public int ChanceCardIncrease;
        public int MineChanceIncrease;
        public int StealthChanceIncrease;
        public int SpringChanceIncrease;
        public int FineChanceIncrease;
        public int OneMoreChanceIncrease;
        public int ManaChargeChanceIncrease;
        public int RemoveStructureChanceIncrease;
        public int EvadeChanceIncrease;
        public int HandOfGodChanceIncrease;
        public int BigWinChanceIncrease;
        public int CooltimeResetChanceIncrease;

        /// <summary>
        /// Adds the status of every listed character at its own level, then the status of the given
        /// die at its level. An empty list goes straight to the die.
        /// </summary>
        public void CalStatus(List<UserInfo.sCharacterInfo> lUsers, UserInfo.sDiceInfo userDice)
        {
            for (int i = 0; i < lUsers.Count; i++)
            {
                CharacterTable.Base.Param data = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(lUsers[i].ID);

                // The row is looked up by character ID and level together, so the level decides
                // which row's bonuses are added.
                var status
                    = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterStatus(lUsers[i].ID, lUsers[i].level);

                // A character with no status row for its ID and level is skipped, while the rest
                // of the list is still summed.
                if (status == null) continue;

                AutoCharging += status.AutoCharging;
                DiceGaugeSpeedReduction += status.DiceGaugeSpeedReduction;
                ManaChargeIncrease += status.ManaChargeIncrease;
                DiceControl += status.DiceControl;
                DoubleChanceIncrease += status.DoubleChanceIncrease;
                GoldGetIncrease += status.GoldGetIncrease;
                CharacterManaCharge += status.CharacterManaCharge;
            }

            // The die's table row is fetched first because the status lookup is keyed by that
            // row's Status value, not by the dice ID itself.
            DiceTable.Base.Param dData = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(userDice.ID);

            var dStatus
                = MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceStatus(dData.Status, userDice.level);

            // With no dice status row the method returns early, but the character bonuses already
            // added stay in the totals.
            if (dStatus == null) return;

            AutoCharging += dStatus.AutoCharging;
            DiceGaugeSpeedReduction += dStatus.DiceGaugeSpeedReduction;
            ManaChargeIncrease += dStatus.ManaChargeIncrease;
            DiceControl += dStatus.DiceControl;
            DoubleChanceIncrease += dStatus.DoubleChanceIncrease;
            GoldGetIncrease += dStatus.GoldGetIncrease;
            BackDoIncrease += dStatus.BackDoIncrease;
            ChanceCardIncrease += dStatus.ChanceCardIncrease;
            MineChanceIncrease += dStatus.MineChanceIncrease;
            SpringChanceIncrease += dStatus.SpringChanceIncrease;
            StealthChanceIncrease += dStatus.StealthChanceIncrease;
            FineChanceIncrease += dStatus.FineChanceIncrease;
            ManaChargeChanceIncrease += dStatus.ManaChargeChanceIncrease;
            OneMoreChanceIncrease += dStatus.OneMoreChanceIncrease;
            RemoveStructureChanceIncrease += dStatus.RemoveStructureChanceIncrease;
            EvadeChanceIncrease += dStatus.EvadeChanceIncrease;
            HandOfGodChanceIncrease += dStatus.HandOfGodChanceIncrease;
            BigWinChanceIncrease += dStatus.BigWinChanceIncrease;
            CooltimeResetChanceIncrease += dStatus.CooltimeResetChanceIncrease;
        }

        /// <summary>
        /// Sums the same way as the overload above, but from pawn and dice info records read
        /// through their lowercase id and level fields. The character table row is not fetched
        /// here.
        /// </summary>
        public void CalStatus(List<sPawnInfo> lUsers, sDiceInfo userDice)
        {
            for (int i = 0; i < lUsers.Count; i++)
            {
                var status
                    = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterStatus(lUsers[i].id, lUsers[i].level);

                if (status == null) continue;

                AutoCharging += status.AutoCharging;
                DiceGaugeSpeedReduction += status.DiceGaugeSpeedReduction;
                ManaChargeIncrease += status.ManaChargeIncrease;
                DiceControl += status.DiceControl;
                DoubleChanceIncrease += status.DoubleChanceIncrease;
                GoldGetIncrease += status.GoldGetIncrease;
                CharacterManaCharge += status.CharacterManaCharge;
            }

            DiceTable.Base.Param dData = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(userDice.id);

            var dStatus
                = MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceStatus(dData.Status, userDice.level);

            if (dStatus == null) return;

            AutoCharging += dStatus.AutoCharging;
            DiceGaugeSpeedReduction += dStatus.DiceGaugeSpeedReduction;
            ManaChargeIncrease += dStatus.ManaChargeIncrease;
            DiceControl += dStatus.DiceControl;
            DoubleChanceIncrease += dStatus.DoubleChanceIncrease;
            GoldGetIncrease += dStatus.GoldGetIncrease;
            BackDoIncrease += dStatus.BackDoIncrease;
            ChanceCardIncrease += dStatus.ChanceCardIncrease;
            MineChanceIncrease += dStatus.MineChanceIncrease;
            StealthChanceIncrease += dStatus.StealthChanceIncrease;
            SpringChanceIncrease += dStatus.SpringChanceIncrease;
            FineChanceIncrease += dStatus.FineChanceIncrease;
            OneMoreChanceIncrease += dStatus.OneMoreChanceIncrease;
            ManaChargeChanceIncrease += dStatus.ManaChargeChanceIncrease;
            RemoveStructureChanceIncrease += dStatus.RemoveStructureChanceIncrease;
            EvadeChanceIncrease += dStatus.EvadeChanceIncrease;
            HandOfGodChanceIncrease += dStatus.HandOfGodChanceIncrease;
            BigWinChanceIncrease += dStatus.BigWinChanceIncrease;
            CooltimeResetChanceIncrease += dStatus.CooltimeResetChanceIncrease;
        }

        /// <summary>
        /// Adds only the bonuses of one die at the given level and leaves CharacterManaCharge
        /// untouched. The die is looked up again by its Index, so the Status key comes from the
        /// table's own row.
        /// </summary>
        public void CalStatus(DiceTable.Base.Param userDice, int level)
        {
            DiceTable.Base.Param dData = MonoSingleton<GameMgr>.Instance.GameTableData.GetDice(userDice.Index);

            var dStatus
                = MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceStatus(dData.Status, level);

            if (dStatus == null) return;

            AutoCharging += dStatus.AutoCharging;
            DiceGaugeSpeedReduction += dStatus.DiceGaugeSpeedReduction;
            ManaChargeIncrease += dStatus.ManaChargeIncrease;
            DiceControl += dStatus.DiceControl;
            DoubleChanceIncrease += dStatus.DoubleChanceIncrease;
            GoldGetIncrease += dStatus.GoldGetIncrease;
            BackDoIncrease += dStatus.BackDoIncrease;
            ChanceCardIncrease += dStatus.ChanceCardIncrease;
            MineChanceIncrease += dStatus.MineChanceIncrease;
            StealthChanceIncrease += dStatus.StealthChanceIncrease;
            SpringChanceIncrease += dStatus.SpringChanceIncrease;
            FineChanceIncrease += dStatus.FineChanceIncrease;
            OneMoreChanceIncrease += dStatus.OneMoreChanceIncrease;
            ManaChargeChanceIncrease += dStatus.ManaChargeChanceIncrease;
            RemoveStructureChanceIncrease += dStatus.RemoveStructureChanceIncrease;
            EvadeChanceIncrease += dStatus.EvadeChanceIncrease;
            HandOfGodChanceIncrease += dStatus.HandOfGodChanceIncrease;
            BigWinChanceIncrease += dStatus.BigWinChanceIncrease;
            CooltimeResetChanceIncrease += dStatus.CooltimeResetChanceIncrease;
        }

        /// <summary>
        /// Adds only one character's bonuses, looked up by its Index and the given level. It
        /// returns with no change when no row exists.
        /// </summary>
        public void CalStatus(CharacterTable.Base.Param user, int level)
        {
            CharacterTable.Base.Param Data = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacter(user.Index);

            var status
                = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterStatus(user.Index, level);

            if (status == null) return;

            AutoCharging += status.AutoCharging;
            DiceGaugeSpeedReduction += status.DiceGaugeSpeedReduction;
            ManaChargeIncrease += status.ManaChargeIncrease;
            DiceControl += status.DiceControl;
            DoubleChanceIncrease += status.DoubleChanceIncrease;
            GoldGetIncrease += status.GoldGetIncrease;
            CharacterManaCharge += status.CharacterManaCharge;
        }
    }

    /// <summary>
    /// Holds a copy of one dice status table row as float fields, filled once by the constructor.
    /// </summary>
    public class sDiceStatus
    {
        public int Level;
        public float AutoCharging = 0.0f;
        public float DiceControl = 0.0f;
        public float DoubleChanceIncrease = 0.0f;
        public float BackDoIncrease = 0.0f;
        public float ChanceCardIncrease = 0.0f;
        public float GoldGetIncrease = 0.0f;
        public float EXPGetIncrease = 0.0f;
        public float RPGetIncrease = 0.0f;
        /// <summary>
        /// Copies Level and six bonus values straight from the row.
        /// </summary>
        public sDiceStatus(DiceTable.DiceStatus.Param data)
        {
            Level = data.Level;
            AutoCharging = data.AutoCharging;
            DiceControl = data.DiceControl;
            DoubleChanceIncrease = data.DoubleChanceIncrease;
            BackDoIncrease = data.BackDoIncrease;
            ChanceCardIncrease = data.ChanceCardIncrease;
            GoldGetIncrease = data.GoldGetIncrease;
        }
    }
}
