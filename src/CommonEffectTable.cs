/*
 * Maps effect names to rows holding a Path and Count, stored in a Unity asset and searched in list
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommonEffectTable : ScriptableObject
{ 
	
	public List<Base.Param> Bases = new List<Base.Param>();

	public Base.Param FindBase(string KeyValue)
	{
		// Uses string equality, so the match is ordinal and case-sensitive; a null key matches a
		// row whose Name is null.
		return Bases.Find(x => x.Name == KeyValue);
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
			public string Name;
			public string Path;
			public int Count = 0;
			
		}
	}
}
