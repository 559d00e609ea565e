/*
 * Holds material rows with drop flag, grade, channel and icon fields in a Unity asset, searchable
 * by Index or by predicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaterialTable : ScriptableObject
{ 
	
	public List<Base.Param> Bases = new List<Base.Param>();

	public Base.Param FindBase(int KeyValue)
	{
		return Bases.Find(x => x.Index == KeyValue);
	}
	
	public Base.Param FindBase(System.Predicate<Base.Param> match)
	{
		return Bases.Find(match);
	}
	
	public List<Base.Param> FindAllBase(System.Predicate<Base.Param> match)
	{
		// To get only droppable materials, pass x => x.Drop; the result is a new list, empty when
		// none match.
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
			public bool Drop = false;
			public int Grade = 0;
			public int Channel = 0;
			public string AtlasName;
			public string Icon;
			
		}
	}
}
