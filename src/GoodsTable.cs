/*
 * Lists goods rows with type, amount, bonus, price and text fields in a Unity asset, found by Id
 * or by predicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoodsTable : ScriptableObject
{ 
	
	public List<Base.Param> Bases = new List<Base.Param>();

	public Base.Param FindBase(int KeyValue)
	{
		// Keys on Id; the first row with that Id wins, and null means no such goods row exists.
		return Bases.Find(x => x.Id == KeyValue);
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
			public int Id = 0;
			public int GoodsType = 0;
			public int Amount = 0;
			public int Bonus = 0;
			public int Price = 0;
			public string Name;
			public string Desc;
			public string Quantifier;
			
		}
	}
}
