/*
 * Serialized settings asset that chooses how resources load, which publisher and server set the
 * client uses, and which asset bundles exist. AppMgr loads it once and reads resLoadType,
 * publisherType and serverType to pick bundle paths, login addresses and ports. Each server type
 * has its own address and port pair, and serverType selects which pair is used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace DiceClient
{
    [Serializable]
    public class Config : ScriptableObject
    {
        [Header("Version")]
        public string version;

        #region ResourceLoadType

        /// <summary>
        /// Folder skips bundle paths. The two AssetBundle values choose between a packaged local
        /// path and a server path in AppMgr.GetDataPath.
        /// </summary>
        public enum eResLoadType
        {
            Folder,
            AssetBundle_Local,
            AssetBundle_Server,
        }

        [Header("Resource Load Type")]
        public eResLoadType resLoadType;

        #endregion

        #region ServerType

        [Header("StandAlone Mode")]
        public bool standAlone;

        [Header("Publisher Type")]
        public ePublisher publisherType = ePublisher.QQ_HALL;

        public enum eServerType
        {
            Dev,
            Test,
            Test_Phone,
            Chaina_Phone,
            China_Test_Phone,
            Tencent,
            Singapore,
        }

        /// <summary>
        /// Selects the login address and port pair used by AppMgr. The value serialized in the
        /// asset replaces this default.
        /// </summary>
        [Header("Server Type")]
        public eServerType serverType = eServerType.Test;

        [Header("Dev Server Address Port")]
        public string loginDevServerAddr = "192.168.0.106";
        public int loginDevServerPort = 3320;

        [Header("Test Server Address Port")]
        public string loginTestServerAddr = "192.168.0.20";
        public int loginTestServerPort = 3320;

        [Header("Test Server Adress Phone Port")]
        public string loginTestPhoneServerAddr = "203.0.113.10";
        public int loginTestPhoneServerPort = 3320;

        [Header("Chaina Server Address Phone Port")]
        public string loginChainaServerPhoneAddr = "203.0.113.20";
        public int loginChainaServerPort = 33301;

        [Header("China Test Server Address Phone Port")]
        public string loginChinaTestServerPhoneAddr = "203.0.113.20";
        public int loginChinaTestServerPort = 33301;
        
        [Header("Tencent Server Address Port")]
        public string loginTencentServerAddr = "203.0.113.30";
        public int loginTencentServerPort = 33301;

        [Header("Singapore Server Address Port")]
        public string loginSingaporeServerAddr = "203.0.113.40";
        public int loginSingaporeServerPort = 33301;

        #endregion

        #region AssetBunlde

        [Header("AssetBundles")]
        public List<string> listAssetBundleName = new List<string>();

        #endregion
        
        public void ClearAssetBundleName()
        {
            listAssetBundleName.Clear();
        }

        public void AddAssetBundleName(string name)
        {
            // The add is skipped when an entry exactly equal to name already exists. Otherwise the
            // name is stored lower-cased.
            string assetBundleName = listAssetBundleName.Find(x => x == name);
            if (null != assetBundleName)
                return;

            listAssetBundleName.Add(name.ToLower());
        }

        /// <summary>
        /// . 모두 지우고 int형으로 반환 한다.
        /// </summary>
        /// <returns></returns>
        public int GetVersion()
        {
            // Removes every dot and parses what is left as an integer. For example, "1.2.3"
            // becomes "123" and returns 123. int.Parse throws if anything other than digits and an
            // optional sign remains.
            string str = version;
            str = str.Replace(".", string.Empty);
            return int.Parse(str);
        }
    }
}
