/*
 * Holds per-level reward rows in a Unity asset, each with RewardGold, RewardDia and up to four
 * item and quantity pairs, looked up by Level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelUpEventTable : ScriptableObject
{ 
	
	public List<Base.Param> Bases = new List<Base.Param>();

	public Base.Param FindBase(int KeyValue)
	{
		// Returns null for a level with no row. The four item slots are plain fields, so callers
		// read each RewardItemN together with its RewardItemNQty themselves.
		return Bases.Find(x => x.Level == KeyValue);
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
			public int Level = 0;
			public int RewardGold = 0;
			public int RewardDia = 0;
			public int RewardItem1 = 0;
			public int RewardItem1Qty = 0;
			public int RewardItem2 = 0;
			public int RewardItem2Qty = 0;
			public int RewardItem3 = 0;
			public int RewardItem3Qty = 0;
			public int RewardItem4 = 0;
			public int RewardItem4Qty = 0;
			
		}
	}
}
