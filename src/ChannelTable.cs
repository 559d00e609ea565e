/*
 * Holds three lists of channel, gold-mode and map rows as a Unity asset. Each list has the same
 * three lookups: one by key, one by a single predicate, and one that filters by predicate. Every
 * lookup scans its list in order, so the first matching row wins and nothing is indexed or cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChannelTable : ScriptableObject
{ 
	
	public List<Base.Param> Bases = new List<Base.Param>();

	public Base.Param FindBase(int KeyValue)
	{
		// Returns the first row whose ChannelIndex equals the key, or null when no row has it; if
		// two rows share an index, this overload never reaches the later one.
		return Bases.Find(x => x.ChannelIndex == KeyValue);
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
			public int ChannelIndex = 0;
			public string Name;
			public int LimitMoneyMin = 0;
			public int LimitMoneyMax = 0;
			public int SingleBetting = 0;
			public int TeamBetting = 0;
			public int MapIndex = 0;
			public int MatchMoneyAdd = 0;
			public int MatchMoneyTime = 0;
			
		}
	}
	public List<GoldMode.Param> GoldModes = new List<GoldMode.Param>();

	public GoldMode.Param FindGoldMode(int KeyValue)
	{
		// Keys on ChannelIndex, the same field FindBase uses, and returns null when no gold-mode
		// row carries that value.
		return GoldModes.Find(x => x.ChannelIndex == KeyValue);
	}
	
	public GoldMode.Param FindGoldMode(System.Predicate<GoldMode.Param> match)
	{
		return GoldModes.Find(match);
	}
	
	public List<GoldMode.Param> FindAllGoldMode(System.Predicate<GoldMode.Param> match)
	{
		return GoldModes.FindAll(match);
	}

	[Serializable]
	public class GoldMode
	{
		[Serializable]
		public class Param
		{
			public int ChannelIndex = 0;
			public int BettingMoney = 0;
			public int Fees = 0;
			
		}
	}
	public List<Map.Param> Maps = new List<Map.Param>();

	public Map.Param FindMap(int KeyValue)
	{
		// Keys on Index rather than ChannelIndex, and returns null when no map has it.
		return Maps.Find(x => x.Index == KeyValue);
	}
	
	public Map.Param FindMap(System.Predicate<Map.Param> match)
	{
		return Maps.Find(match);
	}
	
	public List<Map.Param> FindAllMap(System.Predicate<Map.Param> match)
	{
		return Maps.FindAll(match);
	}

	[Serializable]
	public class Map
	{
		[Serializable]
		public class Param
		{
			public int Index = 0;
			public string Name;
			public string MapModel;
			public int IsFog = 0;
			public int FogColor_R = 0;
			public int FogColor_G = 0;
			public int FogColor_B = 0;
			public float Linear_Start = 0;
			public float Linear_End = 0;
			
		}
	}
}
