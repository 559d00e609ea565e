// The game's own record of one seat of a match (missing from the first commit). The battle
// server sends it in MSG_BS_ON_START_GAME and MSG_BS_RE_ENTER_ROOM; it is marshalled with
// Helper.PtrToStructure<RoomPlayer>, so the fields below are its wire order:
// i32 uID, char[65] name, u16 level, i64 coin, i8 slot, 4 x sPawnInfo{i32 id, u16 level},
// sDiceInfo{i32 id, u16 level}, sFootholdInfo{i32 id}, i64 bettingMoney, sBlueVipInfo
// (128 bytes). It is a class because GameMgr.GetPlayer answers null for an empty seat.
using System.Runtime.InteropServices;

namespace DiceClient
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class RoomPlayer
    {
        public int uID;

        /// <summary>
        /// Fixed 65-byte text, like the other user names of the protocol.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
        public string name;

        public ushort level;

        /// <summary>
        /// The player's money when the match starts.
        /// </summary>
        public long coin;

        public sbyte slot;

        /// <summary>
        /// The four pawns; an id of -1 marks an empty pawn slot.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public sPawnInfo[] pawnInfos;

        public sDiceInfo diceInfo;

        public sFootholdInfo footholdInfo;

        /// <summary>
        /// The stake this player put into the pot; the ante is the sum over all seats.
        /// </summary>
        public long bettingMoney;

        public sBlueVipInfo bluevipInfo;

        public sPawnInfo GetPawnInfoBySlot(int index)
        {
            return pawnInfos[index];
        }
    }
}
