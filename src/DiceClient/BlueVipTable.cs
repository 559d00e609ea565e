/*
 * Holds VIP reward rows in a serialized list. GetReward scans for the first row whose Level equals
 * vipLv and returns its Items array, or null if no row has that level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace DiceClient
{
    public class BlueVipTable : ScriptableObject
    {
        #region struct

        [Serializable]
        public class VipReward
        {
            [Serializable]
            public class Param
            {
                public int Level;
                public int ItemCount;
                public Reward[] Items;
            }
        }

        #endregion

        public List<VipReward.Param> Rewards = new List<VipReward.Param>();

        public Reward[] GetReward(int vipLv)
        {
            VipReward.Param param = Rewards.Find
                (x => vipLv == x.Level);

            return param == null ? null : param.Items;
        }
    }
}
