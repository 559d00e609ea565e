/*
 * Loads and instantiates game assets. LoadFromAssetBundle picks the source from AppMgr's load
 * type: Folder mode reads Resources through a cache keyed by path, and bundle modes ask
 * AssetBundleMgr for the path's last segment in the named bundle. The Instantiate overloads wrap
 * Object.Instantiate and return null once the application is quitting. The cache is cleared in
 * Awake and in Release, which also unloads unused assets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Object = UnityEngine.Object;

namespace DiceClient
{
    public class ResourceMgr : MonoSingleton<ResourceMgr>
    {
        private Dictionary<string, Object> dicCacheRes = new Dictionary<string, Object>();
		/// <summary>
		/// Set in OnApplicationQuit; from then on every Instantiate overload returns null, so
		/// nothing is spawned during shutdown.
		/// </summary>
		private bool isQuit = false;

		public GameObject goLobbyMap { get; set; }

        void Awake()
        {
            DontDestroyOnLoad();
            dicCacheRes.Clear();
			this.isQuit = false;
        }

        protected override void OnApplicationQuit()
        {
            this.isQuit = true;
            // The flag is set before Release, so nothing can be spawned while the cache is being
            // cleared.
            Release();
            base.OnApplicationQuit();
        }

        public void Release()
        {
            this.dicCacheRes.Clear();

			Resources.UnloadUnusedAssets();
        }

        public void DontDestroyGameObjectOnLoad(GameObject target)
        {
            Object.DontDestroyOnLoad(target);
            // Besides surviving scene loads, the object is registered with AppMgr.
            MonoSingleton<AppMgr>.Instance.AddObject(target);
        }

        public Object LoadFromAssetBundle(string bundleName, string path)
        {
            Config.eResLoadType resType = MonoSingleton<AppMgr>.Instance.GetResLoadType();
            if (resType == Config.eResLoadType.Folder)
            {
                // In Resource mode nothing comes from bundles, so the asset is loaded from
                // Resources through the cache.
                return LoadResourceFromCache(path);
            }
            else if (resType == Config.eResLoadType.AssetBundle_Local || resType == Config.eResLoadType.AssetBundle_Server)
            {
                // Only the file name is used in bundle mode: "fx/coin" looks up "coin" in the
                // bundle.
                string[] splitString = path.Split('/');
                return MonoSingleton<AssetBundleMgr>.Instance.GetObject(bundleName, splitString[splitString.Length - 1]);
            }

            // Any other load type gives null.
            return null;
        }

        public T LoadFromAssetBundle<T>(string bundleName, string path) where T : Object
        {
            return LoadFromAssetBundle(bundleName, path) as T;
        }

        public Object[] LoadFromAssetBundleAll(string bundleName)
        {
            Config.eResLoadType resType = MonoSingleton<AppMgr>.Instance.GetResLoadType();
            if (resType == Config.eResLoadType.Folder)
            {
                // Folder mode has no load-all path and returns null.
                return null;
            }
            else if (resType == Config.eResLoadType.AssetBundle_Local || resType == Config.eResLoadType.AssetBundle_Server)
            {
                return MonoSingleton<AssetBundleMgr>.Instance.GetAllObject(bundleName);
            }

            return null;
        }

        public static Object[] LoadAllAssetsAtPath(string path)
        {
            return null;
        }

        public Object LoadResourceFromCache(string path)
        {
            // Resources.Load takes paths without an extension, so everything from the last '.' is
            // cut: "fx/coin.prefab" becomes "fx/coin". The stripped path is also the cache key.
            int a = path.LastIndexOf('.');
            if (a >= 0)
                path = path.Substring(0, a);

            Object obj = null;
            dicCacheRes.TryGetValue(path, out obj);

            // Failed loads are not cached, so a missing asset is looked up again on each call.
            if (obj == null)
            {
                obj = Resources.Load(path);
                if (obj)
                    dicCacheRes.Add(path, obj);
            }

            return obj;
        }

        /// <summary>
        /// This overload keeps the extension and shares dicCacheRes, keyed by path alone, with the
        /// overload above.
        /// </summary>
        public Object LoadResourceFromCache(string path, System.Type systemType)
        {
            Object obj = null;
            dicCacheRes.TryGetValue(path, out obj);

            if (obj == null)
            {                
                obj = Resources.Load(path, systemType);
                if (obj)
                    dicCacheRes.Add(path, obj);
            }

            return obj;
        }

        public Object Instantiate(ref Object original)
        {
            if (isQuit == true)
                return null;

            Object retObj = Object.Instantiate(original);
            return retObj;
        }

        public Object Instantiate(ref Object original, Vector3 pos, Quaternion rot)
        {
            if (this.isQuit == true)
                return null;

            Object retObj = Object.Instantiate(original, pos, rot);
            return retObj;
        }

        public T Instantiate<T>(ref Object original) where T : Component
        {
            if (this.isQuit == true)
                return null;

            // Gives null when the original is not a GameObject; otherwise returns the clone's
            // component T, which may be null.
            GameObject gObj = this.Instantiate(ref original) as GameObject;
            if (gObj == null)
                return null;

            return gObj.GetComponent<T>();
        }

        public GameObject Instantiate(ref GameObject gObj)
        {
            if (this.isQuit == true)
                return null;

            return Object.Instantiate(gObj) as GameObject;
        }

        public GameObject Instantiate(string path, bool inactiveLoad = false)
        {
            if (this.isQuit == true)
                return null;

            Object obj = LoadFromAssetBundle("prefab", path);
            if (obj == null)
                return null;

            GameObject gObj = this.Instantiate(ref obj) as GameObject;
            if (gObj == null)
                return null;

            // Deactivated only after instantiation, so an active prefab's Awake and OnEnable have
            // already run.
            if (inactiveLoad)
                gObj.SetActive(false);

            return gObj;
        }

        public T Instantiate<T>(string path, bool inactvieLoad = false) where T : Component
        {
            if (this.isQuit == true)
                return null;

            GameObject gObj = Instantiate(path, inactvieLoad);
            if (gObj == null)
                return null;

            return gObj.GetComponent<T>();
        }

        public static void ReAssignShader(GameObject obj)
        {
            // The true argument includes inactive children.
            Renderer[] renders = obj.transform.GetComponentsInChildren<Renderer>(true);
            string shaderName = string.Empty;
            for (int i = 0; i < renders.Length; ++i)
            {
                if (renders[i].materials != null)
                {
                    for (int j = 0; j < renders[i].materials.Length; ++j)
                    {
                        shaderName = renders[i].materials[j].shader.name;
                        // Each material's shader is replaced with the shader that Shader.Find
                        // returns for the same name. Reading .materials gives the renderer its own
                        // material instances.
                        renders[i].materials[j].shader = Shader.Find(shaderName);
                    }
                }
            }
        }
    }
}
