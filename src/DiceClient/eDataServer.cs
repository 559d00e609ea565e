/*
 * Declares integer-backed pawn identifiers and small structs whose fields are laid out in
 * declaration order with no padding, so each marshals to a fixed byte image. Every field is a
 * signed byte, so counts such as remaining turns or rounds range from -128 to 127.
 */
using System;
using System.Runtime.InteropServices;
namespace DiceClient
{
	public enum ePawn : int
	{
		/// <summary>
		/// Zero is the default for an ePawn field, so an unset field reads as None.
		/// </summary>
		None = 0,
		Hellboy = 1,
		Wukong = 2,
		Pirate = 3,
		FrozenQueen = 4,
		Terminator = 5,
		Hacker = 6,
		InvisibleMan = 7,
		Falcon = 8,
		RobinHood = 9,
		HipHop = 10,
		Piero = 11,
		Poisonivy = 12,
		Spartan = 13,
		Werewolf = 14,
		Vampire = 15,
		Gang = 16,
		Commando = 17,
	}

	/// <summary>
	/// Pack=1 removes padding, so with two SByte fields Marshal.SizeOf reports 2 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct sOnGAPlayerSetDiceControlBackDo
	{
		public SByte playerSlot;
		public SByte pawnSlot;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct sOnGAPlayerSetDiceControlDouble
	{
		public SByte playerSlot;
		public SByte pawnSlot;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct sOnGAPlayerSetDiceCurse
	{
		public SByte playerSlot;
		public SByte remainTurn;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct sOnGAPlayerSetGetManaPerKill
	{
		public SByte playerSlot;
		public SByte pawnSlot;
		/// <summary>
		/// The third SByte makes this struct 3 bytes long.
		/// </summary>
		public SByte remainRound;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct sOnGAPlayerSetSkipMove
	{
		public SByte playerSlot;
		/// <summary>
		/// Marshaled as one byte instead of the default four-byte Win32 BOOL, which keeps this
		/// struct at 2 bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.I1)] public Boolean autoDefence;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct sOnGASetBufDefenceACS
	{
		public SByte carriageIndex;
		public SByte remainTurn;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct sOnGASetBufNoMove
	{
		public SByte carriageIndex;
		public SByte remainTurn;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct sOnGASetBufStealth
	{
		public SByte carriageIndex;
		public SByte remainTurn;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct sOnGASetNoUseSkill
	{
		public SByte playerSlot;
		public SByte remainTurn;
	}
}
