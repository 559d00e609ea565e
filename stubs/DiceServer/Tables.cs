// Stand-in for the game's servers: the game tables, read the way the client reads them (the
// "table" asset bundle folder under Application.streamingAssetsPath, one asset per table), plus
// the client's Config (Resources/System/Config) for the version it expects.
using System;
using System.Collections.Generic;
using DiceClient;
using UnityEngine;

namespace DiceServer
{
    public class Tables
    {
        public ConfigTable Config;
        public CharacterTable Character;
        public DiceTable Dice;
        public StandTable Stand;
        public EXPTable Exp;
        public MaterialTable Material;
        public ChannelTable Channel;
        public RewardBoxTable RewardBox;
        public ShopTable Shop;
        public AchievementsTable Achievements;
        public TutorialRewardTable TutorialReward;
        public BlueVipTable BlueVip;
        public QQHallTable QQHall;
        public string ClientVersion;

        public static Tables Load()
        {
            Tables t = new Tables();
            AssetBundle bundle = AssetBundle.LoadFromFileAsync(Application.streamingAssetsPath + "/AssetBundles/table").assetBundle;
            if (bundle != null)
            {
                t.Config = bundle.LoadAsset("Config.asset") as ConfigTable;
                t.Character = bundle.LoadAsset("Character.asset") as CharacterTable;
                t.Dice = bundle.LoadAsset("Dice.asset") as DiceTable;
                t.Stand = bundle.LoadAsset("Stand.asset") as StandTable;
                t.Exp = bundle.LoadAsset("EXP.asset") as EXPTable;
                t.Material = bundle.LoadAsset("Material.asset") as MaterialTable;
                t.Channel = bundle.LoadAsset("Channel.asset") as ChannelTable;
                t.RewardBox = bundle.LoadAsset("RewardBox.asset") as RewardBoxTable;
                t.Shop = bundle.LoadAsset("Shop.asset") as ShopTable;
                t.Achievements = bundle.LoadAsset("Achievements.asset") as AchievementsTable;
                t.TutorialReward = bundle.LoadAsset("TutorialReward.asset") as TutorialRewardTable;
                t.BlueVip = bundle.LoadAsset("BlueVip.asset") as BlueVipTable;
                t.QQHall = bundle.LoadAsset("QQHall.asset") as QQHallTable;
            }
            t.Config = t.Config ?? new ConfigTable();
            t.Character = t.Character ?? new CharacterTable();
            t.Dice = t.Dice ?? new DiceTable();
            t.Stand = t.Stand ?? new StandTable();
            t.Exp = t.Exp ?? new EXPTable();
            t.Material = t.Material ?? new MaterialTable();
            t.Channel = t.Channel ?? new ChannelTable();
            t.RewardBox = t.RewardBox ?? new RewardBoxTable();
            t.Shop = t.Shop ?? new ShopTable();
            t.Achievements = t.Achievements ?? new AchievementsTable();
            t.TutorialReward = t.TutorialReward ?? new TutorialRewardTable();
            t.BlueVip = t.BlueVip ?? new BlueVipTable();
            t.QQHall = t.QQHall ?? new QQHallTable();

            DiceClient.Config config = Resources.Load("System/Config") as DiceClient.Config;
            t.ClientVersion = config != null ? config.version : null;
            return t;
        }

        /// <summary>
        /// A number from the Config table's User list (start values), or the fallback.
        /// </summary>
        public int User(string name, int fallback)
        {
            ConfigTable.User.Param p = Config.FindUser(name);
            return p != null ? p.Value : fallback;
        }

        /// <summary>
        /// User values name1, name2, ... while they exist.
        /// </summary>
        public List<int> UserList(string name)
        {
            List<int> list = new List<int>();
            for (int i = 1; Config.FindUser(name + i) != null; ++i)
            {
                list.Add(Config.FindUser(name + i).Value);
            }
            return list;
        }

        public int ShopRefreshPrice
        {
            get
            {
                ConfigTable.Shop.Param p = Config.FindShop("NormalShopRefreshPrice");
                return p != null ? p.Value : Constants.SHOP_ITEM_REFRESH_CASH;
            }
        }

        /// <summary>
        /// The arena of a money amount, as UserInfo.Channel works it out.
        /// </summary>
        public int ChannelOf(long money)
        {
            ChannelTable.Base.Param param = Channel.Bases.Find(x => money >= x.LimitMoneyMin && money <= x.LimitMoneyMax);
            if (param != null)
            {
                return param.ChannelIndex;
            }
            int channel = 1;
            int bestMin = int.MinValue;
            foreach (ChannelTable.Base.Param row in Channel.Bases)
            {
                if (money >= row.LimitMoneyMin && row.LimitMoneyMin > bestMin)
                {
                    bestMin = row.LimitMoneyMin;
                    channel = row.ChannelIndex;
                }
            }
            return channel;
        }

        public int Grade(int materialId)
        {
            MaterialTable.Base.Param m = Material.FindBase(materialId);
            return m != null ? m.Grade : 1;
        }
    }
}
