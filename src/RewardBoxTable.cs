/*
 * Holds reward box rows with a gold range, card counts and display assets in a Unity asset, found
 * by Index or by predicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardBoxTable : ScriptableObject
{ 
	
	public List<Base.Param> Bases = new List<Base.Param>();

	public Base.Param FindBase(int KeyValue)
	{
		// Returns the first row with this Index, or null. GoldMin, GoldMax and the card counts are
		// only stored: no range check or roll happens here.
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
			public int Channel = 0;
			public int BoxType = 0;
			public int OpenTime = 0;
			public int GoldMin = 0;
			public int GoldMax = 0;
			public int TotalCardQty = 0;
			public int RareQty = 0;
			public int EpicQty = 0;
			public int LegendQty = 0;
			public string AtlasName;
			public string Icon;
			public string Image;
			public string OpenPrefabs;
			
		}
	}
}
