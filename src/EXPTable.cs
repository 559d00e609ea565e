/*
 * Holds player level rows and VIP level rows in a Unity asset, each searchable by its level number
 * or by predicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EXPTable : ScriptableObject
{ 
	public List<Level.Param> Levels = new List<Level.Param>();

	public Level.Param FindLevel(int KeyValue)
	{
		// Returns the first row whose Level equals the key, or null for any level without a row,
		// so callers asking beyond the last defined level must handle null.
		return Levels.Find(x => x.Level == KeyValue);
	}
	
	public Level.Param FindLevel(System.Predicate<Level.Param> match)
	{
		return Levels.Find(match);
	}
	
	public List<Level.Param> FindAllLevel(System.Predicate<Level.Param> match)
	{
		return Levels.FindAll(match);
	}

	[Serializable]
	public class Level
	{
		[Serializable]
		public class Param
		{
			public int Level = 0;
			public int EXP = 0;
			public int MaxMana = 0;
			public int RewardGold = 0;
			public int RewardDia = 0;
			
		}
	}
	public List<VIP.Param> VIPs = new List<VIP.Param>();

	public VIP.Param FindVIP(int KeyValue)
	{
		// Keys on VIPLevel, not on a Level field.
		return VIPs.Find(x => x.VIPLevel == KeyValue);
	}
	
	public VIP.Param FindVIP(System.Predicate<VIP.Param> match)
	{
		return VIPs.Find(match);
	}
	
	public List<VIP.Param> FindAllVIP(System.Predicate<VIP.Param> match)
	{
		return VIPs.FindAll(match);
	}

	[Serializable]
	public class VIP
	{
		[Serializable]
		public class Param
		{
			public int VIPLevel = 0;
			public int EXP = 0;
			
		}
	}
}
