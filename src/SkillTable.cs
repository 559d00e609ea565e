/*
 * Keeps skill rows in a ScriptableObject and looks them up by Index or by predicate. FindBase
 * returns the first matching row or null, and FindAllBase returns a new list, empty when nothing
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillTable : ScriptableObject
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
			public string SkillName;
			public string SkillDec;
			public string TargetUIName;
			public string AtlasName;
			public string SkillIcon;
			public string ActiveEffect;
			public string AttackEffect;
			public string BuffEffect;
			public string SkillProjectile;
			public int CostMana;
			public int SkillType;
			public int Value;
			public int Reaction;
		}
	}
}
