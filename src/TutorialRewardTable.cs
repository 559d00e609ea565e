/*
 * Keeps tutorial reward rows in a ScriptableObject, found by ID or by predicate. FindBase returns
 * the first row with that ID, or null if there is none.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialRewardTable : ScriptableObject
{
	[SerializeField]	public List<Base.Param> Bases = new List<Base.Param>();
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
		return Bases.FindAll(match);
	}
	[System.Serializable]
	public class Base
	{
		[System.Serializable]
		public class Param
		{
			public int ID;
			public int RewardMoney;
			public int RewardGold;
			public int RewardBox;
			public int RewardItem1;
			public int RewardItemQty1;
			public int RewardItem2;
			public int RewardItemQty2;
		}
	}
}
