/*
 * Stores three name/value lists in a Unity asset: Users and Shops with int values, and Statuss
 * with float values. Each list is searched by Name or by predicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConfigTable : ScriptableObject
{ 
	public List<User.Param> Users = new List<User.Param>();

	public User.Param FindUser(string KeyValue)
	{
		// Matches Name ordinally and case-sensitively, and the first row wins. A missing name
		// yields null rather than a default Value, so reading .Value directly from the result can
		// throw NullReferenceException.
		return Users.Find(x => x.Name == KeyValue);
	}
	
	public User.Param FindUser(System.Predicate<User.Param> match)
	{
		return Users.Find(match);
	}
	
	public List<User.Param> FindAllUser(System.Predicate<User.Param> match)
	{
		return Users.FindAll(match);
	}

	[Serializable]
	public class User
	{
		[Serializable]
		public class Param
		{
			public string Name;
			public int Value = 0;
			
		}
	}
	public List<Status.Param> Statuss = new List<Status.Param>();

	/// <summary>
	/// Works like FindUser but over Statuss, whose Value is a float rather than an int.
	/// </summary>
	public Status.Param FindStatus(string KeyValue)
	{
		return Statuss.Find(x => x.Name == KeyValue);
	}
	
	public Status.Param FindStatus(System.Predicate<Status.Param> match)
	{
		return Statuss.Find(match);
	}
	
	public List<Status.Param> FindAllStatus(System.Predicate<Status.Param> match)
	{
		return Statuss.FindAll(match);
	}

	[Serializable]
	public class Status
	{
		[Serializable]
		public class Param
		{
			public string Name;
			public float Value = 0;
			
		}
	}
	/// <summary>
	/// Each list is searched on its own, so the same name in Users and in Shops refers to two
	/// independent rows.
	/// </summary>
	public List<Shop.Param> Shops = new List<Shop.Param>();

	public Shop.Param FindShop(string KeyValue)
	{
		return Shops.Find(x => x.Name == KeyValue);
	}
	
	public Shop.Param FindShop(System.Predicate<Shop.Param> match)
	{
		return Shops.Find(match);
	}
	
	public List<Shop.Param> FindAllShop(System.Predicate<Shop.Param> match)
	{
		return Shops.FindAll(match);
	}

	[Serializable]
	public class Shop
	{
		[Serializable]
		public class Param
		{
			public string Name;
			public int Value = 0;
			
		}
	}
}
