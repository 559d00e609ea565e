/*
 * Holds a single new-player reward row, a list of level reward rows and a single daily reward row
 * in a Unity asset. Its getters return the stored item arrays or a level row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
	public class QQHallTable : ScriptableObject
	{ 
		public QQHallNewReward.Param NewReward = null;
	
		[Serializable]
		public class QQHallNewReward
		{
			[Serializable]
			public class Param
			{
				public int ItemCount = 0;
				public Reward[] Items = null;
				
			}
		}
		public List<QQHallLevelReward.Param> Rewards = new List<QQHallLevelReward.Param>();
	
		[Serializable]
		public class QQHallLevelReward
		{
			[Serializable]
			public class Param
			{
				public int Level = 0;
				public int ItemCount = 0;
				public Reward[] Items = null;
				
			}
		}
		public QQHallDailyReward.Param DailyReward = null;
	
		[Serializable]
		public class QQHallDailyReward
		{
			[Serializable]
			public class Param
			{
				public int ItemCount = 0;
				public Reward[] Items = null;
				
			}
		}

		public Reward[] GetNewReward()
		{
			// Dereferences NewReward directly, so it must be assigned first or a
			// NullReferenceException follows; the array returned is the stored reference, not a
			// copy.
			return NewReward.Items;
		}
		
		public QQHallLevelReward.Param GetLevelReward(int level)
		{
			return Rewards.Find(x =>
			{
				return (level == x.Level);
			});
		}

		public QQHallLevelReward.Param GetNextReward(int lastLv)
		{
			// Returns the first row in list order whose Level is above lastLv. With levels 5, 10,
			// 20 and lastLv 10 it returns 20; with lastLv 20 or an empty list it returns null.
			// This is the next level up only when Rewards is ordered by ascending Level.
			for (int i = 0; i < Rewards.Count; i++)
			{
				if (Rewards[i].Level > lastLv)
				{
					return Rewards[i];
				}
			}

			return null;
		}
		
		public Reward[] GetDailyReward()
		{
			return DailyReward.Items;
		}
	}
}
