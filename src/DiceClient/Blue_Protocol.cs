/*
 * Defines fixed-layout request and response records and the enums that name their codes, items,
 * channels and battle states. Most structs use sequential layout with Pack = 1, so when marshaled
 * their fields sit back to back in declaration order with no padding bytes. Most response records
 * open with a ushort errorCode, and many then embed the matching request record, so a reply
 * carries back the fields that were sent. Arrays and strings marked ByValArray or ByValTStr
 * marshal inline at a fixed size. Other arrays carry no marshaling size, and neither do the few
 * structs declared without StructLayout.
 */
using System.Runtime.InteropServices;

namespace DiceClient
{
	/// <summary>
	/// With Pack = 1 the two longs marshal to 16 bytes, idxMin at offset 0 and idxMax at offset 8.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqMailList
	{
		public long idxMin;

		public long idxMax;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqMailRead
	{
		/// <summary>
		/// ByValArray with SizeConst = 10 makes mailidxs an inline block of ten longs (10 × 8 = 80
		/// bytes) rather than a reference; ReqMailItemTake and ReqMailDelete repeat this exact
		/// layout.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
		public long[] mailidxs;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqMailItemTake
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
		public long[] mailidxs;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqMailDelete
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
		public long[] mailidxs;
	}

	/// <summary>
	/// Unlike the mail request arrays, Als has no MarshalAs size, so the layout does not fix its
	/// length; cnt is declared just ahead of it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResMailList
	{
		public ushort errorCode;

		public ushort cnt;

		public sMailInfo[] Als;
	}

	/// <summary>
	/// Marshals as errorCode followed by the embedded request, 2 + 80 = 82 bytes with no padding
	/// between them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResMailRead
	{
		public ushort errorCode;

		public ReqMailRead req;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResMailItemTake
	{
		public ushort errorCode;

		public ReqMailItemTake req;

		/// <summary>
		/// A second set of ushort codes beside the overall errorCode; like SIs below, this array
		/// has no fixed marshaling size.
		/// </summary>
		public ushort[] errorCode_take;

		public ushort II_cnt;

		public UserInfo.sInvenInfo[] SIs;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResMailDelete
	{
		public ushort errorCode;

		public ReqMailDelete req;
	}

	/// <summary>
	/// Read, ItemTake and Lock take 1, 2 and 4, each a separate bit, while New is 0. The enum has
	/// no Flags attribute, so a combined value such as Read | Lock (5) prints as "5" from ToString.
	/// </summary>
	internal enum eMailState
	{
		New,
		Read,
		ItemTake = 2,
		Lock = 4
	}

	/// <summary>
	/// Free_Dia through Money use 11 to 14, the same numbers as in GoodsType, so a cast between the
	/// two enums keeps those four. Box differs: 2 here but 54 in GoodsType.
	/// </summary>
	internal enum eMailItemType
	{
		None,
		Item,
		Box,
		Free_Dia = 11,
		Cash_Dia,
		Gold,
		Money
	}

	/// <summary>
	/// Admin jumps to 10, leaving 2 to 9 unnamed.
	/// </summary>
	internal enum eMailSendType
	{
		User,
		System,
		Admin = 10
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqShopItemRefresh
	{
		public int cur_endDate;
	}

	/// <summary>
	/// Pack = 1 gives 1 + 4 + 4 = 9 bytes. Default packing would pad shopSlot to 4 bytes and give
	/// 12, so the field offsets depend on this attribute.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReqShopItemBuy
	{
		public sbyte shopSlot;

		public int shopIndex;

		public int buyCnt;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReqShopBoxBuy
	{
		public int boxID;
	}

	/// <summary>
	/// Packed size is 4 + 4 + 4 + 2 + 1 = 15 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReqShopDiaBuy
	{
		public int uID;

		public int boughtCnt;

		public int shopIndex;

		public short marketType;

		public sbyte result;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReqShopGoldBuy
	{
		public int shopIndex;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResShopItemBuy
	{
		public ushort errorCode;

		/// <summary>
		/// Embeds the 9-byte request, so the whole reply marshals to 2 + 9 = 11 bytes.
		/// </summary>
		public ReqShopItemBuy req;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResShopItemRefresh
	{
		public ushort errorCode;

		public ReqShopItemRefresh req;

		public UserInfo.sShopItemInfo shopItems;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResShopItemList
	{
		public ushort errorCode;

		public UserInfo.sShopItemInfo shopItems;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResShopBoxBuy
	{
		public ushort errorCode;

		public ReqShopBoxBuy req;

		public ushort II_cnt;

		public UserInfo.sInvenInfo[] SIs;
	}

	/// <summary>
	/// Unlike most replies, this one does not embed its request. It repeats shopIndex and result as
	/// its own fields and adds the two diamond totals.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResShopDiaBuy
	{
		public ushort errorCode;

		public int shopIndex;

		public sbyte result;

		public int cashDia;

		public int freeDia;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResShopGoldBuy
	{
		public ushort errorCode;

		public ReqShopGoldBuy req;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResQQHallRdeemLv
	{
		public ushort errorCode;

		public ushort lv;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResQQHallRdeemNew
	{
		public ushort errorCode;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResQQHallRedeemDaily
	{
		public ushort errorCode;

		public long time;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqStandBuy
	{
		public int standID;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResStandBuy
	{
		public ushort errorCode;

		public ReqStandBuy req;
	}

	/// <summary>
	/// Packs to 4 + 2 = 6 bytes; ResDiceLvUp adds its errorCode in front for 8. ReqCharacterLvUp
	/// has the same shape.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqDiceLvUp
	{
		public int diceID;

		public ushort cur_lv;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResDiceLvUp
	{
		public ushort errorCode;

		public ReqDiceLvUp req;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqCharacterLvUp
	{
		public int characterID;

		public ushort cur_lv;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResCharacterLvUp
	{
		public ushort errorCode;

		public ReqCharacterLvUp req;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReqUserLvUp
	{
		public ushort curLv;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResUserInfo
	{
		public ushort errorCode;

		public ResUserInfo_content content;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResUserInfo_content
	{
		/// <summary>
		/// A ushort size value placed ahead of the nested sUserInfo record.
		/// </summary>
		public ushort stUserInfo_size;

		public sUserInfo userInfo;

		public ushort CI_cnt;

		/// <summary>
		/// Each array below follows a ushort declared directly before it, and none has a MarshalAs
		/// size.
		/// </summary>
		public UserInfo.sCharacterInfo[] CIs;

		public ushort DI_cnt;

		public UserInfo.sDiceInfo[] DIs;

		public ushort SI_cnt;

		public UserInfo.sStandInfo[] SIs;

		public ushort II_cnt;

		public UserInfo.sInvenInfo[] IIs;

		public ushort DeI_cnt;

		public UserInfo.sDeckInfo[] DelIs;

		public ushort TI_cnt;

		public UserInfo.sTimeBoxInfo[] TIs;

		public short zoneID;
	}

	/// <summary>
	/// Packs to 2 + 2 + 8 + 4 = 16 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResUserLvUp
	{
		public ushort errorCode;

		public ReqUserLvUp req;

		public ulong rewardGold;

		public int rewardFreeDia;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReqUserInfoOther
	{
		public int uID_other;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResUserInfoOther
	{
		public ushort errorCode;

		public ReqUserInfoOther req;

		public sUserInfo_Other userInfo_other;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReqUsingDeckSet
	{
		public sbyte deckSlot;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResUsingDeckSet
	{
		public ushort errorCode;

		public ReqUsingDeckSet req;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqDeckSetCharacter
	{
		public sbyte deckSlot;

		public sbyte characterSlot;

		public int characterID;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResDeckSetCharacter
	{
		public ushort errorCode;

		public ReqDeckSetCharacter req;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqDeckSetDice
	{
		public sbyte deckSlot;

		public int diceID;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResDeckSetDice
	{
		public ushort errorCode;

		public ReqDeckSetDice req;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqDeckSetStand
	{
		public sbyte deckSlot;

		public int standID;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResDeckSetStand
	{
		public ushort errorCode;

		public ReqDeckSetStand req;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReqUserNameSet
	{
		/// <summary>
		/// ByValTStr with SizeConst = 65 marshals an inline character buffer. Under the default
		/// Ansi CharSet that is 65 bytes, and the marshaler cuts a longer name short so that a
		/// terminating null still fits.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
		public string userName;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResUserNameSet
	{
		public ushort errorCode;

		public ReqUserNameSet req;
	}

	/// <summary>
	/// Has no StructLayout attribute, so the C# default of sequential layout with default packing
	/// applies instead of Pack = 1. The same holds for ResUserNameRecommand.
	/// </summary>
	public struct ReqUserNameRecommand
	{
		public sbyte languageType;
	}

	public struct ResUserNameRecommand
	{
		public ushort errorCode;

		public sbyte cnt;

		public string[] userNames;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReqUserTutorialStep
	{
		public sbyte tutorial;

		public int time_cost;
	}

	/// <summary>
	/// Packs to 2 + 1 + 8 + 8 + 1 + 5 × 4 = 40 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResUserTutorialStep
	{
		public ushort errorCode;

		public sbyte tutorial;

		public long RewardMoney;

		public long RewardGold;

		public sbyte RewardBoxSlot;

		public int RewardBoxID;

		public int RewardItem1;

		public int RewardItemQty1;

		public int RewardItem2;

		public int RewardItemQty2;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReqRankingUserMoney
	{
		public int lastRank;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqAchievementDo
	{
		public int achievemnetID;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResAchievementList
	{
		public ushort errorCode;

		public ushort AI_cnt;

		public sAchievementInfo[] AIs;

		public ushort ADI_cnt;

		public sAchievementDoneInfo[] ADIs;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResAchievementDo
	{
		public ushort errorCode;

		/// <summary>
		/// The field is named res but holds the request record ReqAchievementDo.
		/// </summary>
		public ReqAchievementDo res;
	}

	/// <summary>
	/// Declared without StructLayout; with a single ushort, packing makes no difference to its
	/// layout.
	/// </summary>
	public struct ResExitRoom
	{
		public ushort errorCode;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct OnEnterRoom
	{
		public sbyte playerSlot;

		public RoomPlayer playerInfo;
	}

	/// <summary>
	/// No StructLayout, so default packing applies; with one sbyte the layout is unaffected.
	/// </summary>
	public struct OnExitRoom
	{
		public sbyte playerSlot;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct OnBroadcast
	{
		public byte bcType;

		public ushort bcStrLength;

		public string bcStr;
	}

	/// <summary>
	/// No StructLayout, but all five fields are longs, so default packing adds no padding and the
	/// layout is 40 bytes either way.
	/// </summary>
	public struct BlueVipInfo
	{
		public long mServerTime;

		public long mVipValidTime;

		public long mYearVipValidTime;

		public long mSuperVipValidTime;

		public long mExpandVipValidTime;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ReqBlueVipRewardRedeem
	{
		public int vipLevel;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ResBlueVipRewardRedeem
	{
		public ushort errorCode;

		public ReqBlueVipRewardRedeem req;

		public ushort InvenCount;

		public UserInfo.sInvenInfo[] Invens;
	}

	/// <summary>
	/// Packs to 1 + 4 + 4 = 9 bytes, like ReqShopItemBuy.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReqTimeBoxOpen
	{
		public sbyte boxSlot;

		public int boxID;

		public int useCash;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResTimeBoxOpen
	{
		public ushort errorCode;

		public ReqTimeBoxOpen req;

		public ushort II_cnt;

		public UserInfo.sInvenInfo[] SIs;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReqTimeBoxUnlock
	{
		public sbyte boxSlot;

		public int boxID;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ResTimeBoxUnlock
	{
		public ushort errorCode;

		public ReqTimeBoxUnlock req;
	}

	public struct ResFreeBoxOpen
	{
		public ushort errorCode;

		public ushort II_cnt;

		public UserInfo.sInvenInfo[] SIs;
	}

	/// <summary>
	/// One of the response records that has no errorCode. A short count precedes three arrays, and
	/// none of them has a marshaling size.
	/// </summary>
	public struct ResGoldBattleTimes
	{
		public short count;

		public byte[] channel;

		public short[] openTime;

		public short[] closeTime;
	}

	public struct ResMissionBoxOpen
	{
		public ushort errorCode;

		public ushort II_cnt;

		public UserInfo.sInvenInfo[] SIs;
	}

	public enum ShopType
	{
		None,
		Normal,
		VIP,
		Token,
		Rank,
		Event,
		Dia,
		Box,
		Gold
	}

	public enum PriceType
	{
		None,
		Dia,
		Gold,
		Real
	}

	/// <summary>
	/// Values form groups: 11 to 14 match eMailItemType, and Character through MissionGoal run from
	/// 50 to 55.
	/// </summary>
	public enum GoodsType
	{
		None,
		Free_Dia = 11,
		Cash_Dia,
		Gold,
		Money,
		Character = 50,
		Dice,
		Foothold,
		Mana,
		Box,
		MissionGoal
	}

	/// <summary>
	/// CN_ANROID_END = 1000 falls between the entries below 1000 and the larger ones from QQHALL
	/// on, so comparing a value against it splits the list in two.
	/// </summary>
	public enum EChannel
	{
		QUICK_DEBUG = 0,
		JIUYOU = 9,
		QIHU360 = 12,
		BAIDU = 14,
		XIAOMI = 15,
		YOUXI4399 = 27,
		YINGYONGBAO = 32,
		CN_ANROID_END = 1000,
		QQHALL = 1001,
		GooglePlay = 2001,
		IOS = 3001,
		TapTap = 12000,
		Unknown = 12345
	}

	public enum DialogStep
	{
		ShowStart,
		ShowEnd,
		HideStart,
		HideEnd
	}

	/// <summary>
	/// A parameterless void delegate.
	/// </summary>
	public delegate void CallBack();

	/// <summary>
	/// Values are grouped by tens: 1–6, 11–13, 21–22, 31–33, 41–43 and 51–53. Members in a group
	/// share a tens digit, e.g. InstallMine 31 and Demining 33.
	/// </summary>
	public enum eAction
	{
		PayRepairMoney = 1,
		TakeRepairMoney,
		BonusMoney,
		ManaCharge,
		BigWin,
		SkillCoolTimeReset,
		Stealth = 11,
		NoMovement,
		PositionChange,
		Vision = 21,
		SkipMove,
		InstallMine = 31,
		InstallSpring,
		Demining,
		DiceControl = 41,
		DiceOneSub,
		ExtraDice,
		DefenceAT1 = 51,
		DefenceAT2,
		DefenceAT3
	}

	public enum eAnimation
	{
		Idle,
		Attack,
		Hit,
		Win,
		Lose,
		UseSkill,
		Jump_Start,
		Jump_Loop,
		Jump_End
	}

	public enum eAttackType
	{
		Attack,
		NoFuel,
		PositionChange,
		Mine,
		NoMovement,
		DiceCurse
	}

	/// <summary>
	/// Backed by byte. Channel1 starts at 1, so Max = 4 is one past Channel3, and a loop from
	/// Channel1 while below Max visits three channels.
	/// </summary>
	public enum eBattleChannel : byte
	{
		Channel1 = 1,
		Channel2,
		Channel3,
		Max
	}

	/// <summary>
	/// Max = 4 equals the count of modes before it, since Individual starts at 0.
	/// </summary>
	public enum eBattleMode : byte
	{
		Individual,
		Team,
		Individual_Gold,
		Team_Gold,
		Max
	}

	public enum eBattlePlayerState : byte
	{
		None,
		Ready
	}

	public enum eBattleRoomEnter : byte
	{
		Make,
		QuickStart,
		Enter
	}

	public enum eBattleState : byte
	{
		None,
		NeedOrderingCard,
		NeedDice,
		NeedPreChanceCard,
		NeedMoveCharacter,
		NeedPostChanceCard,
		GameEnd
	}

	public enum eBehaviour
	{
		None,
		Attack
	}

	public enum eChanceCard
	{
		PayMoney10 = 1,
		PayMoney20,
		PayMoney30,
		Bonus10,
		Bonus20,
		Bonus30,
		ManaCharge1,
		ManaCharge2,
		ManaCharge3,
		BigWin,
		SkillCoolTimeReset,
		Stealth,
		NoFuel,
		Mine,
		Spring,
		Demining,
		DiceControl,
		OneMore,
		Evade
	}

	public enum eChanceCardType
	{
		Single,
		Double
	}

	/// <summary>
	/// None is -1 and BeforeMove is 0, so a zero-initialized eCondition field reads as BeforeMove,
	/// not None.
	/// </summary>
	public enum eCondition
	{
		None = -1,
		BeforeMove,
		AfterMove,
		Keeping
	}

	public enum eItemCardTargetSelect
	{
		None,
		StealthPawn,
		InstallObstacle,
		DeminingObstacle
	}

	public enum eItemCardType
	{
		None,
		Move,
		Obstacle,
		Assistance
	}

	/// <summary>
	/// Count = 3 equals the number of cards before it.
	/// </summary>
	public enum eKeepCard
	{
		AirRefuel,
		Evade,
		Protect,
		Count
	}

	/// <summary>
	/// Backed by sbyte; Cnt = 3 equals the number of languages before it.
	/// </summary>
	public enum eLanguageType : sbyte
	{
		English,
		Chinese,
		Korean,
		Cnt
	}

	/// <summary>
	/// Values run in order from 0 to 17, ending at Obstacle, and then AniEventEditor jumps to 31.
	/// </summary>
	public enum eLayer
	{
		Default,
		TransparentFX,
		IgnoreRaycast,
		Empty1,
		Water,
		UI,
		Empty2,
		Empty3,
		Node,
		Dice,
		Loading,
		Pawn,
		UIEffect,
		Map,
		UIBg,
		UIFront,
		DicePreview,
		Obstacle,
		AniEventEditor = 31
	}

	/// <summary>
	/// SkillTable.Base.Param.Reaction: None means the skill needs no answer from the board, so its
	/// use ends when the effect ends (Pawn.OnUseSkill).
	/// </summary>
	public enum eReaction
	{
		None
	}

	/// <summary>
	/// Slot n maps to 1000 + n; for example BoxSlot_2 is 1002.
	/// </summary>
	public enum eLocalNotification
	{
		BoxSlot_0 = 1000,
		BoxSlot_1,
		BoxSlot_2,
		BoxSlot_3
	}
}
