/*
 * Holds achievement rows in a serialized list on a ScriptableObject and looks them up by scanning
 * that list. Each lookup is linear, so the first matching row wins, and a miss returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsTable : ScriptableObject
{
    public List<Base.Param> Bases = new List<Base.Param>();

    /// <summary>
    /// Matches on Index. If two rows share an Index, only the earlier one in the list can be
    /// returned here.
    /// </summary>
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

    #region struct

    [Serializable]
    public class Base
    {
        [Serializable]
        public class Param
        {
            public int Index;
            public string Name;
            public string Dec;
            public int Group;
            public int Step;
            public int Condition;
            public int ConditionCount;
            public int RewardExp;
            public int RewardDia;
        }
    }
    #endregion
}
