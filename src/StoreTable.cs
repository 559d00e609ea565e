/*
 * Keeps two store lists in a ScriptableObject: diamond packages keyed by Index and gold
 * probability rows keyed by GoldRatio. The Find methods return the first match or null, and the
 * FindAll methods return a new list, empty when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreTable : ScriptableObject
{
	[SerializeField]	public List<DiaList.Param> DiaLists = new List<DiaList.Param>();
	public DiaList.Param FindDiaList(int KeyValue)
	{
		return DiaLists.Find(x => x.Index == KeyValue);
	}
	public DiaList.Param FindDiaList(System.Predicate<DiaList.Param> match)
	{
		return DiaLists.Find(match);
	}
	public List<DiaList.Param> FindAllDiaList(System.Predicate<DiaList.Param> match)
	{
		return DiaLists.FindAll(match);
	}
	[System.Serializable]
	public class DiaList
	{
		[System.Serializable]
		public class Param
		{
			public int Index;
			public int SortValue;
			public int Type;
			public int FirstPurchase;
			public int Dia;
			public int Price;
			public int VIPEXP;
			public string Comment;
		}
	}
	[SerializeField]	public List<GoldProb.Param> GoldProbs = new List<GoldProb.Param>();
	public GoldProb.Param FindGoldProb(int KeyValue)
	{
		// The key here is a ratio value rather than an index, and the first row holding that ratio
		// is returned.
		return GoldProbs.Find(x => x.GoldRatio == KeyValue);
	}
	public GoldProb.Param FindGoldProb(System.Predicate<GoldProb.Param> match)
	{
		return GoldProbs.Find(match);
	}
	public List<GoldProb.Param> FindAllGoldProb(System.Predicate<GoldProb.Param> match)
	{
		return GoldProbs.FindAll(match);
	}
	[System.Serializable]
	public class GoldProb
	{
		[System.Serializable]
		public class Param
		{
			public int GoldRatio;
			public int Prob;
		}
	}
}
