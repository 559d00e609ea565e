/*
 * Stores chance card rows in a serialized list and looks them up by linear scan. FindBase returns
 * the first match or null, and FindAllBase returns a new list that is empty when nothing matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChanceCardTable : ScriptableObject
{
	public List<Base.Param> Bases = new List<Base.Param>();

	/// <summary>
	/// Matches on ID, so when IDs repeat, later rows are never returned by this overload.
	/// </summary>
	public Base.Param FindBase(int KeyValue)
	{
		return Bases.Find (x => x.ID == KeyValue);
	}

	public Base.Param FindBase(System.Predicate<Base.Param> match)
	{
		return Bases.Find(match);
	}

	public List<Base.Param> FindAllBase(System.Predicate<Base.Param> match)
	{
		return Bases.FindAll(match);
	}

	#region struct

	[Serializable]public class Base
	{
		[Serializable]public class Param
		{
			public int ID;
			public string Name;
			public int Condition;
			public int TargetSelect;
			public int Action;
			public int Value;
			public string ValueExplain;
			public int Probability;
			public int GoldModeProbability;
			public string Explain;
			public string Model;
			public string Icon;
		}
	}
	#endregion
}
