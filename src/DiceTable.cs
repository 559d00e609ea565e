/*
 * Holds dice base rows, level-up costs and per-level status modifiers in a Unity asset. Each list
 * has a key lookup plus predicate Find and FindAll wrappers. All lookups are linear scans in list
 * order that return the first hit or null. Base rows carry a Status value, while status rows are
 * keyed by StatusIndex through FindDiceStatus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DiceTable : ScriptableObject
{ 
	
	public List<Base.Param> Bases = new List<Base.Param>();

	public Base.Param FindBase(int KeyValue)
	{
		// Keys on Index; a row with Show set to false is still returned, because nothing here
		// filters on it.
		return Bases.Find(x => x.Index == KeyValue);
	}
	
	public Base.Param FindBase(System.Predicate<Base.Param> match)
	{
		return Bases.Find(match);
	}
	
	public List<Base.Param> FindAllBase(System.Predicate<Base.Param> match)
	{
		return Bases.FindAll(match);
	}

	[Serializable]
	public class Base
	{
		[Serializable]
		public class Param
		{
			public int Index = 0;
			public string Name;
			public bool Show = false;
			public int SortValue = 0;
			public int Channel = 0;
			public int DicePiece = 0;
			public int Status = 0;
			public string AtlasName;
			public string Icon;
			public string Model;
			
		}
	}
	public List<LevelUp.Param> LevelUps = new List<LevelUp.Param>();

	public LevelUp.Param FindLevelUp(int KeyValue)
	{
		// Keys on Level alone; unlike CharacterTable's level rows, each row here holds a single
		// PieceQty, Gold and EXP set.
		return LevelUps.Find(x => x.Level == KeyValue);
	}
	
	public LevelUp.Param FindLevelUp(System.Predicate<LevelUp.Param> match)
	{
		return LevelUps.Find(match);
	}
	
	public List<LevelUp.Param> FindAllLevelUp(System.Predicate<LevelUp.Param> match)
	{
		return LevelUps.FindAll(match);
	}

	[Serializable]
	public class LevelUp
	{
		[Serializable]
		public class Param
		{
			public int Level = 0;
			public int PieceQty = 0;
			public int Gold = 0;
			public int EXP = 0;
			
		}
	}
	public List<DiceStatus.Param> DiceStatuss = new List<DiceStatus.Param>();

	public DiceStatus.Param FindDiceStatus(int KeyValue)
	{
		// Finds the first row for a StatusIndex. Rows also carry a Level, so choosing the row for
		// a given level needs the predicate overload, e.g. x => x.StatusIndex == 2 && x.Level ==
		// 4.
		return DiceStatuss.Find(x => x.StatusIndex == KeyValue);
	}
	
	public DiceStatus.Param FindDiceStatus(System.Predicate<DiceStatus.Param> match)
	{
		return DiceStatuss.Find(match);
	}
	
	public List<DiceStatus.Param> FindAllDiceStatus(System.Predicate<DiceStatus.Param> match)
	{
		return DiceStatuss.FindAll(match);
	}

	[Serializable]
	public class DiceStatus
	{
		[Serializable]
		public class Param
		{
			public int StatusIndex = 0;
			public int Level = 0;
			public int AutoCharging = 0;
			public int DiceGaugeSpeedReduction = 0;
			public int ManaChargeIncrease = 0;
			public int DiceControl = 0;
			public int DoubleChanceIncrease = 0;
			public int BackDoIncrease = 0;
			public int ChanceCardIncrease = 0;
			public int GoldGetIncrease = 0;
			public int MineChanceIncrease = 0;
			public int SpringChanceIncrease = 0;
			public int StealthChanceIncrease = 0;
			public int FineChanceIncrease = 0;
			public int ManaChargeChanceIncrease = 0;
			public int OneMoreChanceIncrease = 0;
			public int RemoveStructureChanceIncrease = 0;
			public int EvadeChanceIncrease = 0;
			public int HandOfGodChanceIncrease = 0;
			public int BigWinChanceIncrease = 0;
			public int CooltimeResetChanceIncrease = 0;
			
		}
	}
}
