/*
 * Keeps tip rows, each an ID and a Name, in a Unity asset, with lookups by ID or by predicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameTipTable : ScriptableObject
{ 
	
	public List<Base.Param> Bases = new List<Base.Param>();

	public Base.Param FindBase(int KeyValue)
	{
		return Bases.Find(x => x.ID == KeyValue);
	}
	
	public Base.Param FindBase(System.Predicate<Base.Param> match)
	{
		return Bases.Find(match);
	}
	
	public List<Base.Param> FindAllBase(System.Predicate<Base.Param> match)
	{
		// Returns every matching row in list order as a new list, which can be empty but is never
		// null.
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
			
		}
	}
}
