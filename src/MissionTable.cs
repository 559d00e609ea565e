/*
 * Holds three mission lists in a Unity asset: base rows, continuity missions with fixed rewards,
 * and repeat missions with five reward box and probability pairs. Each list has its own Index
 * lookup and predicate wrappers. Each lookup searches only its own list, so the same Index can
 * name a different row in each.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionTable : ScriptableObject
{ 
	
	public List<Base.Param> Bases = new List<Base.Param>();

	public Base.Param FindBase(int KeyValue)
	{
		// Keys on Index and returns null when no base mission has it.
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
			public int Condition = 0;
			
		}
	}
	public List<ContinuityMission.Param> ContinuityMissions = new List<ContinuityMission.Param>();

	public ContinuityMission.Param FindContinuityMission(int KeyValue)
	{
		// Returns the first continuity row with this Index, or null. The Type, TypeNum, Condition
		// and ConditionCount codes are stored but not read here.
		return ContinuityMissions.Find(x => x.Index == KeyValue);
	}
	
	public ContinuityMission.Param FindContinuityMission(System.Predicate<ContinuityMission.Param> match)
	{
		return ContinuityMissions.Find(match);
	}
	
	public List<ContinuityMission.Param> FindAllContinuityMission(System.Predicate<ContinuityMission.Param> match)
	{
		return ContinuityMissions.FindAll(match);
	}

	[Serializable]
	public class ContinuityMission
	{
		[Serializable]
		public class Param
		{
			public int Index = 0;
			public int Type = 0;
			public int TypeNum = 0;
			public int Condition = 0;
			public int ConditionCount = 0;
			public int RewardDia = 0;
			public int RewardGold = 0;
			public int RewardItem1 = 0;
			public int RewardItem1Qty = 0;
			public int RewardItem2 = 0;
			public int RewardItem2Qty = 0;
			public int RewardItem3 = 0;
			public int RewardItem3Qty = 0;
			
		}
	}
	public List<RepeatMission.Param> RepeatMissions = new List<RepeatMission.Param>();

	public RepeatMission.Param FindRepeatMission(int KeyValue)
	{
		// Returns the row as stored. Nothing here checks that the five RewardBoxNProb values sum
		// to any total, and nothing picks a box from them.
		return RepeatMissions.Find(x => x.Index == KeyValue);
	}
	
	public RepeatMission.Param FindRepeatMission(System.Predicate<RepeatMission.Param> match)
	{
		return RepeatMissions.Find(match);
	}
	
	public List<RepeatMission.Param> FindAllRepeatMission(System.Predicate<RepeatMission.Param> match)
	{
		return RepeatMissions.FindAll(match);
	}

	[Serializable]
	public class RepeatMission
	{
		[Serializable]
		public class Param
		{
			public int Index = 0;
			public int Condition = 0;
			public int ConditionQty = 0;
			public int RewardBox1 = 0;
			public int RewardBox1Prob = 0;
			public int RewardBox2 = 0;
			public int RewardBox2Prob = 0;
			public int RewardBox3 = 0;
			public int RewardBox3Prob = 0;
			public int RewardBox4 = 0;
			public int RewardBox4Prob = 0;
			public int RewardBox5 = 0;
			public int RewardBox5Prob = 0;
			
		}
	}
}
