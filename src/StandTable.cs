/*
 * Keeps stand rows in a ScriptableObject, found by Index or by predicate. FindBase returns the
 * first match or null, and FindAllBase returns a new list, which may be empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class StandTable : ScriptableObject
{
	[SerializeField]	public List<Base.Param> Bases = new List<Base.Param>();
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
		return Bases.FindAll(match);
	}
	[System.Serializable]
	public class Base
	{
		[System.Serializable]
		public class Param
		{
			public int Index;
			public string Name;
			public bool Show;
			public int SortValue;
			public int Channel;
			public int StandPiece;
			public int OpenQty;
			public int OpenGold;
			public int EXP;
			public string AtlasName;
			public string Icon;
			public string Image;
			public string Model;
		}
	}
}
