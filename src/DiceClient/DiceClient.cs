/*
 * Declares the binary message bodies that the dice game client and its servers exchange, one
 * struct per message, with fields laid out in order and `Pack = 1` so that no padding bytes appear
 * between them. The naming follows a pattern: `sReq*` is a request, `sRes*` puts an error code
 * before the echoed request, and many `sOn*` notifications put a `playerSlot` byte before the
 * request they echo. Nested structs such as `sRoomInfoHeader`, `sServerConnectInfo` and
 * `sReqMovePawn` are laid out inline inside their parents. Fixed-length strings and arrays use
 * `MarshalAs` sizes so each field takes a set number of bytes on the wire.
 */
using System.Runtime.InteropServices;

namespace DiceClient
{
	#region net message

	/// <summary>
	/// Holds only a two-byte id and has no `StructLayout` attribute; with a single field, packing
	/// does not change its layout.
	/// </summary>
	public struct sProtocol
	{
		public ushort id;
	}

	/// <summary>
	/// With `Pack = 1` the layout is 2 (size) + 4 (uID) + 65 (name) + 2 (level) + 8 (coin), or 81
	/// bytes in total.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sPlayerInfo
	{
		public ushort size;
		
		public int uID;
		
		/// <summary>
		/// `ByValTStr` with `SizeConst = 65` reserves a 65-byte buffer that includes the
		/// terminator, so at most 64 characters survive marshaling and longer names are truncated.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
		public string name;
		public ushort level;
		public long coin;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sPawnInfo
	{
		public int id;
		public ushort level;
	}

	/// <summary>
	/// Two signed version bytes followed by two ints give a 10-byte body, and the first int starts
	/// at offset 2 because nothing pads it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqBSAuth
	{
		public sbyte protocolVer_major;
		public sbyte protocolVer_minor;
		public int uID;
		public int serverKey;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sResBSAuth
	{
		public ushort errorCode;
		public int serverDate;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqReEnterRoom
	{
		public int uID;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnReEnterRoom
	{
		public ushort err;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnLSWaitUserCnt
	{
		public int waitUserCnt;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnSimplePlayerSlot
	{
		public sbyte playerSlot;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqEnterRoom
	{
		public byte enterType;
		public sRoomInfoHeader roomInfoHeader;
		public RoomPlayer roomPlayer;
		/// <summary>
		/// `UnmanagedType.I1` marshals the bool as one byte. Without it the default 4-byte boolean
		/// would shift every later field.
		/// </summary>
		[MarshalAs(UnmanagedType.I1)]
		public bool testBot;
	}

	/// <summary>
	/// Repeats the whole enter request after the two-byte error code, so a handler gets the room
	/// header and the player back with the result.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sResEnterRoom
	{
		public ushort errorCode;
		public sReqEnterRoom req;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnWSBattleStart
	{
		public sServerConnectInfo battleSCI;
	}

	/// <summary>
	/// The layout is a 40-byte IP buffer, holding up to 39 characters plus terminator, then a
	/// 2-byte port and a 4-byte key, for 46 bytes in all.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sServerConnectInfo
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
		public string severIP;
		public ushort serverPort;
		public int serverKey;
	}

	/// <summary>
	/// Has the same first three fields as `sOnGAMoveDice`, followed by the player and pawn slots,
	/// giving 5 bytes against 3.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAMoveDiceStart
	{
		public sbyte carriageIndex;
		public sbyte nodeId;
		public sbyte diceNumber;
		public sbyte playerSlot;
		public sbyte pawnSlot;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAMoveDice
	{
		public sbyte carriageIndex;
		public sbyte nodeId;
		public sbyte diceNumber;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqMovePawn
	{
		public sbyte pawnSlot;
		public sbyte diceNumber;
		public sbyte targetNodeId;
	}

	/// <summary>
	/// Follows the broadcast pattern: one `playerSlot` byte, then the 3-byte move request laid out
	/// inline, for 4 bytes in total.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnMovePawn
	{
		public sbyte playerSlot;
		public sReqMovePawn reqMovePawn;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnDiceEnd
	{
		public sbyte playerSlot;
	}


	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqDiceNumber
	{
		public sbyte luckyNumber;
	}

	/// <summary>
	/// The layout is 1 + 1 + 3 dice bytes + 2 × 4 card-id bytes, or 13 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnDiceNumber
	{
		public sbyte playerSlot;
		public sbyte luckyNumber;
		/// <summary>
		/// `ByValArray` makes these arrays fixed-length inline blocks. When writing with
		/// `Marshal.StructureToPtr`, each array must hold exactly `SizeConst` elements, here 3 and
		/// 2.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public sbyte[] diceNumber;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public int[] chanceCardIds;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sDiceInfo
	{
		//----------------------
		// packing raw data
		//----------------------
		public int id;
		public ushort level;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqUseChanceCard
	{
		public int chanceCardId;        // content ID
		public sbyte targetPlayerSlot;
		public sbyte targetCarriageIndex;
		public sbyte targetNodeId;
		public sbyte myCarriageIndex;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnUseChanceCard
	{
		public sbyte playerSlot;
		public sReqUseChanceCard reqUseChanceCard;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqUseItemCard
	{
		public int itemCardId;
		public sbyte target;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnUseItemCard
	{
		public sbyte playerSlot;
		public sReqUseItemCard reqUseItemCard;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqDiscardItemCard
	{
		public int itemCardId;      // content ID
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnDiscardItemCard
	{
		public sbyte playerSlot;
		public sReqDiscardItemCard reqDiscardItemCard;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqSelectOrderingCard
	{
		public sbyte cardSlot;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnSelectOrderingCard
	{
		public sbyte playerSlot;
		public sbyte cardSlot;
		[MarshalAs(UnmanagedType.I1)]
		public bool leadCard;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqUserChannelNotice
	{
		public sbyte channelNotice;
	}

	/// <summary>
	/// Uses the same response shape as `sResEnterRoom`: the error code, then the one-byte request
	/// that was answered.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sResUserChannelNotice
	{
		public ushort errorCode;
		public sReqUserChannelNotice req;
	}

	/// <summary>
	/// Each field sits directly after the previous one. The three 65-byte strings and the nested
	/// `sBlueVipInfo` are stored inline, so reordering or resizing any field moves every offset
	/// after it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sUserInfo
	{
		public int uID;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
		public string userName;
		public ushort lv;
		public int expe;
		public int cashdia;
		public int freedia;
		public long gold;
		public long money;
		public sbyte usingdeck;

		public int freeBoxDate;
		public long moneyMax;

		public int winCnt;
		public int missionBoxDate;
		public int missionGoalCount;

		public sbyte tutorial;
		public sbyte channelnotice;

		public sBlueVipInfo bluvipInfo;
		public sbyte blueVipRewardRedeemed;

		public sbyte qqhallRewardNew;
		public int qqhallRewardDaily;
		public ushort qqhallRewardLv;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
		public string qqPID;
		public short platform;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
		public string pID;
		public int online;
		public int timeBoxOpenCnt;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sResWSBattleEnter
	{
		public ushort errorCode;
		public sReqWSBattleEnter req;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sResWSBattleExit
	{
		public ushort errorCode;
	}

	/// <summary>
	/// The layout is a 4-byte skill index and four slot or node bytes, or 8 bytes. `sOnUseSkill`
	/// adds one `playerSlot` byte in front, for 9.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqUseSkill
	{
		public int skillIndex;
		public sbyte pawnSlot;
		public sbyte targetPlayerSlot;
		public sbyte targetPawnSlot;
		public sbyte targetNodeId;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnUseSkill
	{
		public sbyte playerSlot;
		public sReqUseSkill reqUseSkill;
	}

	/// <summary>
	/// 플레이어가 보드위에서 MoveSkill을 선언.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAMoveSkill
	{
		/// <summary>
		/// Because of `Pack = 1`, `skillIndex` starts at offset 3, directly after the three sbytes,
		/// and the struct totals 7 bytes.
		/// </summary>
		public sbyte pawnSlot;
		public sbyte carriageIndex;
		public sbyte nodeId;
		public int skillIndex;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAMoveSeparate
	{
		public sbyte carriageIndex;
		public sbyte nodeId;
		public sbyte playerSlot;
		public sbyte pawnSlot;
	}

	/// <summary>
	/// The 33-byte message buffer holds at most 32 characters plus terminator, so the body is 34
	/// bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqClientRelay
	{
		public sbyte pawnIndex;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public string msg;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnClientRelay
	{
		public sbyte playerSlot;
		public sReqClientRelay reqClientRelay;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sFootholdInfo
	{
		//----------------------
		// packing raw data
		//----------------------
		public int id;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAMoveSpring
	{
		public sbyte carriageIndex;
		/// <summary>
		/// 밀려난 후, 도착 노드 ID
		/// </summary>
		public sbyte nodeId;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGASpringInstall
	{
		/// <summary>
		/// 스프링 설치된 NodeId
		/// </summary>
		public sbyte nodeId;
		[MarshalAs(UnmanagedType.I1)]
		public bool install;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAFlypaperInstall
	{
		public sbyte playerSlot;
		/// <summary>
		/// 파리채 설치된 NodeId
		/// </summary>
		public sbyte nodeId;
		[MarshalAs(UnmanagedType.I1)]
		public bool install;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAMineInstall
	{
		/// <summary>
		/// 지뢰 설치된 NodeId
		/// </summary>
		public sbyte nodeId;
		/// <summary>
		/// false : 지뢰 파괴
		/// </summary>
		[MarshalAs(UnmanagedType.I1)]
		public bool install;
	}

	/// <summary>
	/// 팬 위치 변화 알림
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAPositionChange
	{
		public sbyte carriageIndex;
		public sbyte myCarriageIndex;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAPlayerSetKeepBuf
	{
		public sbyte playerSlot;
		public sbyte keepBufSlot;
		[MarshalAs(UnmanagedType.I1)]
		public bool keepBuf;
	}

	/// <summary>
	/// The int follows the slot byte at offset 1, making a 5-byte body. `sOnUseKeepBufSlot`
	/// prefixes it with `playerSlot` for 6 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqUseKeepBufSlot
	{
		public sbyte keepBufSlot;
		public int askUseKeepBufIndex;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnUseKeepBufSlot
	{
		public sbyte playerSlot;
		public sReqUseKeepBufSlot reqUseKeepBufSlot;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGADemining
	{
		public sbyte nodeId;
	}

	/// <summary>
	/// The layout is 1 node byte, a 1-byte bool through `I1`, and a 4-byte card id, or 6 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAChanceCardInstall
	{
		public sbyte boardNodeID;
		[MarshalAs(UnmanagedType.I1)]
		public bool bInstall;       // false : Remove
		public int chanceCardID;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAComplete
	{
		public sbyte carriageIndex;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGACombine
	{
		public sbyte destCarriageIndex;
		public sbyte srcCarriageIndex;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGADeathSkill
	{
		public sbyte carriageIndex;
		public sbyte attackerCarriageIndex;
		public int skillIndex;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGADeathMoveAt
	{
		public sbyte carriageIndex;
		public sbyte attackerCarriageIndex;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGADeathMine
	{
		public sbyte carriageIndex;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAPlayerResetSkillCoolTime
	{
		public sbyte playerSlot;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAPlayerVision
	{
		public sbyte team;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGARepairMoney
	{
		public sbyte playerSlot;
		public int repairMoney;
	}

	/// <summary>
	/// The float is written as its 4 raw IEEE bytes after the slot byte, for 5 bytes in total;
	/// `sOnGAPlayerMana` uses the same shape.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAPlayerSetBigWin
	{
		public sbyte playerSlot;
		public float bigWin;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGABonusCoin
	{
		public sbyte playerSlot;
		public int bonusCoin;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sVisionInfo
	{
		public sbyte visionTeam;
		public byte visionTeamCarriageIndexCount;
		public sbyte[] visionTeamCarriageIdxs;
	}

	/// <summary>
	/// The two item card ids form a fixed 8-byte block after the slot byte, for 9 bytes in total.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAPlayerAddItemCard
	{
		public sbyte playerSlot;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public int[] itemCards;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGASetPlayerBuf
	{
		public sbyte playerSlot;
		public sbyte playerBufType;
		public sbyte bufValue;
		public sbyte pawnSlot;
		[MarshalAs(UnmanagedType.I1)]
		public bool defence;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGASetPawnBuf
	{
		public sbyte carriageIndex;
		public sbyte bufType;
		public sbyte bufValue;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReEnterPlayerInfo
	{
		public RoomPlayer roomPlayer;

		public sBattlePlayer battlePlayer;

		[MarshalAs(UnmanagedType.I1)]
		public bool loadingEnd;
		public sbyte selectOrderingCardPos;

		/// <summary>
		/// `ArraySubType = U1` and `I1` keep each element to one byte, so each of these arrays
		/// takes exactly 4 bytes inline.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.U1)]
		public byte[] completePawn;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.I1)]
		public sbyte[] skillCoolTime;

		public int[] itemCardIds;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAUpdateScore
	{
		public sbyte playerSlot;
		public int score;
	}

	/// <summary>
	/// The win flag takes one byte. The two `long` arrays take 3 × 8 = 24 bytes each, and the two
	/// must hold exactly three entries when written.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnEndGame
	{
		[MarshalAs(UnmanagedType.I1)]
		public bool win;
		public sBattleReward battleReward;
		public sbyte winTeam;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public long[] changeMoneys;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public long[] changeGolds;
	}

	/// <summary>
	/// All three fields are single signed bytes, so the request body is 3 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sReqWSBattleEnter
	{
		public sbyte mode;
		public sbyte playerNum;     // 방 인원
		public sbyte channelGold;
	}

	/// <summary>
	/// The layout is an 8-byte battle id, then channel, mode and player-count bytes, then `mapId`
	/// at offset 11, or 15 bytes. `sReqEnterRoom` and `sResEnterRoom` embed this header inline.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sRoomInfoHeader
	{
		public long battleId;
		public byte channel;
		public byte mode;
		public byte playerNum;
		public int mapId;
	}

	/// <summary>
	/// 사기 약화
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAPlayerMana
	{
		public sbyte playerSlot;
		public float mana;
	}

	/// <summary>
	/// Three signed bytes identify the player, the pawn and the carriage, making a 3-byte body.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct sOnGAAddPawn
	{
		public sbyte playerSlot;
		public sbyte pawnIndex;
		public sbyte carriageIndex;
	}
	#endregion net message
}
