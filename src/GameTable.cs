/*
 * Stores named integer values for characters in a Unity asset and finds them by Name or by
 * predicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameTable : ScriptableObject
{ 
	public List<Character.Param> Characters = new List<Character.Param>();

	public Character.Param FindCharacter(string KeyValue)
	{
		// Matches Name ordinally and case-sensitively, and returns null when the name is absent.
		return Characters.Find(x => x.Name == KeyValue);
	}
	
	public Character.Param FindCharacter(System.Predicate<Character.Param> match)
	{
		return Characters.Find(match);
	}
	
	public List<Character.Param> FindAllCharacter(System.Predicate<Character.Param> match)
	{
		return Characters.FindAll(match);
	}

	[Serializable]
	public class Character
	{
		[Serializable]
		public class Param
		{
			public string Name;
			public int Value = 0;
			
		}
	}
}
