/*
 * Holds item card rows with condition, target, type, action and value codes plus display text in a
 * Unity asset, searchable by ID or by predicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemCardTable : ScriptableObject
{ 
	
	public List<Base.Param> Bases = new List<Base.Param>();

	public Base.Param FindBase(int KeyValue)
	{
		// Returns null for an unknown ID; this class passes the row's integer codes through
		// without reading them.
		return Bases.Find(x => x.ID == KeyValue);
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
			public int ID = 0;
			public string Name;
			public int Condition = 0;
			public int TargetSelect = 0;
			public int Type = 0;
			public int Action = 0;
			public int Value = 0;
			public string ValueExplain;
			public int CardQty = 0;
			public string Explain;
			public string Icon;
			
		}
	}
}
