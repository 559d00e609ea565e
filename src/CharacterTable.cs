/*
 * Holds four lists of rows in a Unity asset: character base data, level-up costs, per-grade levels
 * and status values. Each list has a key lookup plus predicate Find and FindAll wrappers over
 * List<T>. Lookups are linear scans that return the first match, so a duplicate key hides the
 * later row. Base rows carry StatusIndex and Grade values, which are also the keys used by
 * FindCharacterStatus and FindGradeAddInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterTable : ScriptableObject
{ 
	
	public List<Base.Param> Bases = new List<Base.Param>();

	public Base.Param FindBase(int KeyValue)
	{
		// Matches on Index and returns null, not an exception, when no row has it, so callers must
		// check the result before reading fields.
		return Bases.Find(x => x.Index == KeyValue);
	}
	
	public Base.Param FindBase(System.Predicate<Base.Param> match)
	{
		return Bases.Find(match);
	}
	
	public List<Base.Param> FindAllBase(System.Predicate<Base.Param> match)
	{
		// Returns a new list that is empty rather than null when nothing matches; a null predicate
		// makes List<T>.FindAll throw ArgumentNullException.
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
			public int Grade = 0;
			public int Channel = 0;
			public int CharacterPiece = 0;
			public int StatusIndex = 0;
			public int Skill = 0;
			public string AtlasName;
			public string Icon;
			public string Image;
			public string Model;
			public string AttackTargetEffect;
			public int SkillJumpReverse = 0;
			public int HideUsingSkill = 0;
			public float SkillMoveStartDelay = 0;
			public string SkillMoveStart;
			public string SkillMoveEnd;
			public float SkillTargetStartDelay = 0;
			public string SkillTargetStart;
			public string SkillTargetHolding;
			public string SkillTargetEnd;
			public string SkillStartSound;
			public string SkillEndSound;
			
		}
	}
	public List<LevelUp.Param> LevelUps = new List<LevelUp.Param>();

	public LevelUp.Param FindLevelUp(int KeyValue)
	{
		// Keys on Level and returns all four numbered column groups of the row together; this
		// method does not choose between them.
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
			public int PieceQty1 = 0;
			public int Gold1 = 0;
			public int EXP1 = 0;
			public int PieceQty2 = 0;
			public int Gold2 = 0;
			public int EXP2 = 0;
			public int PieceQty3 = 0;
			public int Gold3 = 0;
			public int EXP3 = 0;
			public int PieceQty4 = 0;
			public int Gold4 = 0;
			public int EXP4 = 0;
			
		}
	}
	public List<GradeAddInfo.Param> GradeAddInfos = new List<GradeAddInfo.Param>();

	public GradeAddInfo.Param FindGradeAddInfo(int KeyValue)
	{
		return GradeAddInfos.Find(x => x.Grade == KeyValue);
	}
	
	public GradeAddInfo.Param FindGradeAddInfo(System.Predicate<GradeAddInfo.Param> match)
	{
		return GradeAddInfos.Find(match);
	}
	
	public List<GradeAddInfo.Param> FindAllGradeAddInfo(System.Predicate<GradeAddInfo.Param> match)
	{
		return GradeAddInfos.FindAll(match);
	}

	[Serializable]
	public class GradeAddInfo
	{
		[Serializable]
		public class Param
		{
			public int Grade = 0;
			public int Attack01Level = 0;
			public int Attack02Level = 0;
			public int SkillLevel = 0;
			public int Effect01Level = 0;
			public int Effect02Level = 0;
			
		}
	}
	public List<CharacterStatus.Param> CharacterStatuss = new List<CharacterStatus.Param>();

	public CharacterStatus.Param FindCharacterStatus(int KeyValue)
	{
		// Returns only the first row with this StatusIndex, although each row also has a Level
		// field. To pick a row by both, use the predicate overload, e.g. x => x.StatusIndex == 3
		// && x.Level == 2.
		return CharacterStatuss.Find(x => x.StatusIndex == KeyValue);
	}
	
	public CharacterStatus.Param FindCharacterStatus(System.Predicate<CharacterStatus.Param> match)
	{
		return CharacterStatuss.Find(match);
	}
	
	public List<CharacterStatus.Param> FindAllCharacterStatus(System.Predicate<CharacterStatus.Param> match)
	{
		return CharacterStatuss.FindAll(match);
	}

	[Serializable]
	public class CharacterStatus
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
			public int GoldGetIncrease = 0;
			public float CharacterManaCharge = 0;
			
		}
	}
}
