/*
 * Keeps four shop lists in a ScriptableObject asset: boxes per channel, diamond goods with
 * per-platform store IDs, gold packages, and items per channel. Each list has an int-key Find,
 * which matches Channel for box and item rows and Index for diamond and gold rows. Each list also
 * has predicate Find and FindAll overloads. Find returns the first match or null, so with
 * duplicate keys the earlier row wins.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopTable : ScriptableObject
{
	/// <summary>
	/// SerializeField on the list and System.Serializable on the Param classes let the asset save
	/// and load its rows.
	/// </summary>
	[SerializeField]	public List<BoxList.Param> BoxLists = new List<BoxList.Param>();
	public BoxList.Param FindBoxList(int KeyValue)
	{
		return BoxLists.Find(x => x.Channel == KeyValue);
	}
	public BoxList.Param FindBoxList(System.Predicate<BoxList.Param> match)
	{
		return BoxLists.Find(match);
	}
	public List<BoxList.Param> FindAllBoxList(System.Predicate<BoxList.Param> match)
	{
		// FindAll returns a new list, which is empty when nothing matches.
		return BoxLists.FindAll(match);
	}
	[System.Serializable]
	public class BoxList
	{
		[System.Serializable]
		public class Param
		{
			public int Channel;
			/// <summary>
			/// A channel row holds four box slots, and each slot has its own price type and price.
			/// </summary>
			public int Box1;
			public int Box1PriceType;
			public int Box1Price;
			public int Box2;
			public int Box2PriceType;
			public int Box2Price;
			public int Box3;
			public int Box3PriceType;
			public int Box3Price;
			public int Box4;
			public int Box4PriceType;
			public int Box4Price;
		}
	}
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
			public int GoodsID;
			/// <summary>
			/// One product ID per store platform lets a single row be looked up on either platform.
			/// </summary>
			public string ShopIDGoogle;
			public string ShopIDIOS;
		}
	}
	[SerializeField]	public List<GoldList.Param> GoldLists = new List<GoldList.Param>();
	public GoldList.Param FindGoldList(int KeyValue)
	{
		return GoldLists.Find(x => x.Index == KeyValue);
	}
	public GoldList.Param FindGoldList(System.Predicate<GoldList.Param> match)
	{
		return GoldLists.Find(match);
	}
	public List<GoldList.Param> FindAllGoldList(System.Predicate<GoldList.Param> match)
	{
		return GoldLists.FindAll(match);
	}
	[System.Serializable]
	public class GoldList
	{
		[System.Serializable]
		public class Param
		{
			public int Index;
			public int Gold;
			public string Icon;
			public int PriceType;
			public int Price;
		}
	}
	[SerializeField]	public List<ItemList.Param> ItemLists = new List<ItemList.Param>();
	public ItemList.Param FindItemList(int KeyValue)
	{
		// Item rows are keyed by Channel, so FindItemList(int) returns only the first item row of
		// that channel; FindAllItemList gets them all.
		return ItemLists.Find(x => x.Channel == KeyValue);
	}
	public ItemList.Param FindItemList(System.Predicate<ItemList.Param> match)
	{
		return ItemLists.Find(match);
	}
	public List<ItemList.Param> FindAllItemList(System.Predicate<ItemList.Param> match)
	{
		return ItemLists.FindAll(match);
	}
	[System.Serializable]
	public class ItemList
	{
		[System.Serializable]
		public class Param
		{
			public int Channel;
			public int ShopIndex;
			public int ItemIndex;
			public int MaxQty;
			public int PriceType;
			public int Price;
		}
	}
}
