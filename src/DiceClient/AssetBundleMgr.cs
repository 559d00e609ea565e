/*
 * Tracks every asset bundle the client can load, keyed by bundle name, and decides for each
 * whether its file comes from the streaming assets folder or the persistent data folder. StartUp
 * fills the table from the bundled version file, then lets the persistent version file override
 * entries whose CRC differs and whose file exists. StartupDownLoad compares the server version
 * file against that table and queues the bundles that changed. TickDownload fetches them one at a
 * time, and FinishDownload merges them into the table and rewrites the persistent version file.
 * TickAssetLoad loads every entry asynchronously, after which GetObject and GetAllObject read
 * assets from the loaded bundles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Security.Cryptography;
using UnityEngine.Networking;

namespace DiceClient
{
    /// <summary>
    /// Pairs one bundle's version entry with its loaded AssetBundle and its pending async load.
    /// mInternal picks which directory TickAssetLoad reads the file from, and mIsLoaded turns true
    /// once that load request has finished.
    /// </summary>
    public class ABProxy
    {
        // asset bundle info.
        public AssetBundleData mInfo;

        // assetbundle object
        public AssetBundle mBundle;

        public bool mInternal; // true : internal , external : false

        // async operation.
        public AssetBundleCreateRequest mCreateRequest;

        // 불완전 객체인가?
        public bool mIsLoaded;

        /// <summary>
        /// Starts with no request and no bundle; TickAssetLoad creates the request on its first
        /// pass.
        /// </summary>
        public ABProxy(AssetBundleData info, bool isInternal)
        {
            mInfo = info;
            mInternal = isInternal;
        }
    }

    public class AssetBundleMgr : MonoSingleton<AssetBundleMgr>
    {
        /// <summary>
        /// Undefined until a check runs. StartupDownLoad sets Checking when loading is local-only
        /// and Failed when the server file cannot be fetched or parsed. TickDownload sets Failed on
        /// a request error, and FinishDownload sets Ready.
        /// </summary>
        public enum VersionStatus
        {
            Undefined,
            Checking,
            Failed,
            Ready,
        };

        public delegate void CallBackAssetBundleLoad(float value);
        public delegate void CallBackAssetBundleLoadError(string error);

        private static readonly string mServer = "http://assets.example/AssetBundles/";

        private static string mExternalDir = string.Empty;
        private static string mInternalDir = string.Empty;
        /// <summary>
        /// URL form of the internal directory, used only for WWW reads; TickAssetLoad uses the
        /// plain mInternalDir path instead.
        /// </summary>
        private static string mInternalWWWDir = string.Empty;
        private static string mHost = string.Empty;
        private static string mAssetBundleVersionFile = "assetbundleversion.json";
        private static string mAssetBundleDir = "AssetBundles/";

        private VersionStatus mVersionStatus = VersionStatus.Undefined;

        /// <summary>
        /// The single table of known bundles, keyed by bundle name. StartupInternal adds to it,
        /// StartupExternal and FinishDownload replace or add entries, and Release empties it.
        /// </summary>
        private Dictionary<string, ABProxy> dicAssetBundle = new Dictionary<string, ABProxy>();

        /// <summary>
        /// Filled by StartupDownLoad and worked through in list order by TickDownload;
        /// FinishDownload reads it to merge the results.
        /// </summary>
        private List<Downloader> mDownloaders = new List<Downloader>();

        private DownloadInfo mDownloadInfo = new DownloadInfo();


        public Dictionary<string, ABProxy> DicAssetBundle { get { return dicAssetBundle; } }

        void Awake()
        {
            mExternalDir = Application.persistentDataPath + "/" + mAssetBundleDir;
            mInternalDir = Application.streamingAssetsPath + "/" + mAssetBundleDir;

            if (Application.platform != RuntimePlatform.IPhonePlayer && (Application.isMobilePlatform || Application.isConsolePlatform))
            {
                mInternalWWWDir = mInternalDir;
            }
            else
            {
                mInternalWWWDir = "file://" + mInternalDir;
            }
            // Server files are always fetched from the Android folder, whatever the running
            // platform.
            mHost = mServer + "Android/";

            DontDestroyOnLoad();

            dicAssetBundle.Clear();
        }

        protected override void OnApplicationQuit()
        {
            Release();

            base.OnApplicationQuit();
        }

        public void Release()
        {
            // Unload(true) also destroys assets already loaded from each bundle, so objects
            // returned by GetObject become invalid after this.
            foreach (KeyValuePair<string, ABProxy> item in dicAssetBundle)
            {
                if (item.Value.mBundle != null)
                {
                    item.Value.mBundle.Unload(true);
                    item.Value.mBundle = null;
                }
            }

            dicAssetBundle.Clear();
        }

        /// <summary>
        /// Internal must run first, because StartupExternal compares against the entries it
        /// creates. Both read their version file synchronously.
        /// </summary>
        public void StartUp()
        {
            StartupInternal();
            StartupExternal();
        }

        private void StartupInternal()
        {
            Debug.Log("StartupInternal");
            Debug.Log(mInternalWWWDir + mAssetBundleVersionFile);

            // internal에 설치된 assetbundle 버전을 읽어온다.
            WWW www = new WWW(mInternalWWWDir + mAssetBundleVersionFile);
            {
                // Spins on the calling thread until the read completes or reports an error.
                while (www.isDone == false && string.IsNullOrEmpty(www.error))
                { }

                if (string.IsNullOrEmpty(www.error) == false)
                {
                    Debug.Log("WTF!!! " + www.error);
                }

                if (www.isDone)
                {
                    var json = new JSONObject(www.text);
                    if (json == null || json.IsNull)
                    {
                        return;
                    }

                    // Expects a top-level assetbundles array of objects with index, bundlename,
                    // crccode, hashcode, size and version. The numbers arrive as floats and are
                    // cast.
                    var assetbundles = json["assetbundles"];

                    for (int i = 0; i < assetbundles.list.Count; ++i)
                    {
                        AssetBundleData data = new AssetBundleData();

                        JSONObject item = assetbundles.list[i];
                        data.index = (int)item.GetField("index").n;
                        data.bundlename = item.GetField("bundlename").str;
                        data.crccode = item.GetField("crccode").str;
                        data.hashcode = item.GetField("hashcode").str;
                        data.size = (ulong)item.GetField("size").n;
                        data.version = (int)item.GetField("version").n;

                        ABProxy ab = new ABProxy(data, true);

                        // Add throws ArgumentException if the file lists the same bundle name
                        // twice.
                        dicAssetBundle.Add(data.bundlename, ab);
                    }

                    Debug.Log("StartupInternal : " + dicAssetBundle.Count);
                }
            }
        }

        private void StartupExternal()
        {
            Debug.Log("StartupExternal");
            Debug.Log(mExternalDir + mAssetBundleVersionFile);

            // Without a persistent version file, which FinishDownload writes, the internal table
            // stands as is.
            if (File.Exists(mExternalDir + mAssetBundleVersionFile) == false)
            {
                return;
            }

            string path = string.Empty;

            // external에 설치된 assetbundle 버전을 읽어온다.

            path = mExternalDir + mAssetBundleVersionFile;

            WWW www = new WWW(path);
            {
                while (www.isDone == false && string.IsNullOrEmpty(www.error))
                { }

                if (string.IsNullOrEmpty(www.error) == false)
                {
                    Debug.Log(www.error);
                }

                if (www.isDone)
                {
                    var json = new JSONObject(www.text);
                    if (json == null || json.IsNull)
                    {
                        return;
                    }

                    var assetbundles = json["assetbundles"];

                    for (int i = 0; i < assetbundles.list.Count; ++i)
                    {
                        AssetBundleData data = new AssetBundleData();

                        JSONObject item = assetbundles.list[i];
                        data.index = (int)item.GetField("index").n;
                        data.bundlename = item.GetField("bundlename").str;
                        data.crccode = item.GetField("crccode").str;
                        data.hashcode = item.GetField("hashcode").str;
                        data.size = (ulong)item.GetField("size").n;
                        data.version = (int)item.GetField("version").n;

                        // 내부와 비교해서 최신버전이라면 추가해준다.
                        bool bUseInternal = false;
                        ABProxy abInternal;
                        // An external entry is ignored when an internal entry with the same CRC
                        // exists. Otherwise it replaces or adds the entry, but only if the bundle
                        // file is present. Example: internal CRC A and external CRC B with the
                        // file present, so the external proxy replaces the internal one.
                        if (dicAssetBundle.TryGetValue(data.bundlename, out abInternal))
                        {
                            if (abInternal.mInfo.crccode == data.crccode)
                            {
                                bUseInternal = true;
                            }
                        }

                        if (bUseInternal == false)
                        {
                            if (File.Exists(mExternalDir + data.bundlename))
                            {
                                ABProxy ab = new ABProxy(data, false);
                                dicAssetBundle[data.bundlename] = ab;
                                Debug.Log("External User  : " + data.bundlename);
                            }
                        }
                    }

                    Debug.Log("StartupExternal : " + dicAssetBundle.Count);
                }
            }
        }

        /// <summary>
        /// Must be called repeatedly. The first pass starts an async load for each unloaded entry
        /// from its internal or external directory, and later passes collect the finished requests.
        /// Entries already marked loaded are never reloaded.
        /// </summary>
        public void TickAssetLoad()
        {
            foreach (KeyValuePair<string, ABProxy> item in dicAssetBundle)
            {
                ABProxy ab = item.Value;

                if (!ab.mIsLoaded)
                {
                    if (ab.mCreateRequest == null)
                    {
                        if (ab.mInternal)
                        {
                            ab.mCreateRequest = AssetBundle.LoadFromFileAsync(mInternalDir + item.Key);
                        }
                        else
                        {
                            ab.mCreateRequest = AssetBundle.LoadFromFileAsync(mExternalDir + item.Key);
                        }
                    }

                    if (ab.mCreateRequest.isDone)
                    {
                        // The entry counts as loaded even if the request produced no bundle, for
                        // example when the file could not be read.
                        ab.mBundle = ab.mCreateRequest.assetBundle;
                        ab.mCreateRequest = null;
                        ab.mIsLoaded = true;
                    }
                }
            }
        }


        public VersionStatus versionStatus
        {
            get
            {
                return mVersionStatus;
            }
        }

        public DownloadInfo downloadInfo
        {
            get
            {
                return mDownloadInfo;
            }
        }

        public IEnumerator StartupDownLoad()
        {
            // With local-only loading the server is not consulted and nothing is queued; the
            // status becomes Checking, not Ready.
            var res = MonoSingleton<AppMgr>.Instance.GetResLoadType();
            if (res == Config.eResLoadType.AssetBundle_Local)
            {
                // 체크 안함.
                mVersionStatus = VersionStatus.Checking;
                yield break;
            }

            // 1. 서버에 설치된 버전을 읽어옴.
            WWW www = new WWW(mHost + mAssetBundleVersionFile);
          
            // Suspends the coroutine until the server request finishes.
            yield return www;

            if (www.isDone)
            {
                JSONObject json = new JSONObject(www.text);
                if (json == null || json.IsNull)
                {
                    mVersionStatus = VersionStatus.Failed;
                    yield break;
                }

                JSONObject assetbundles = json["assetbundles"];

                for (int i = 0; i < assetbundles.list.Count; ++i)
                {
                    AssetBundleData data = new AssetBundleData();

                    var element = assetbundles.list[i];

                    data.index = (int)element.GetField("index").n;
                    data.bundlename = element.GetField("bundlename").str;
                    data.crccode = element.GetField("crccode").str;
                    data.hashcode = element.GetField("hashcode").str;
                    data.size = (ulong)element.GetField("size").n;
                    data.version = (int)element.GetField("version").n;

                    // Names that are empty, rooted or resolve outside the persistent bundle folder
                    // are skipped, because the name later becomes a save path.
                    if (IsInsideExternalDir(data.bundlename) == false)
                    {
                        Debug.Log("Invalid bundle name : " + data.bundlename);
                        continue;
                    }

                    bool bDownload = true; // 다운로드 받아야한다.
                    ABProxy abInternal = null;
                    // A bundle is downloaded when it is unknown, or when its CRC differs from the
                    // current entry, internal or external. An equal CRC keeps the local copy.
                    if (dicAssetBundle.TryGetValue(data.bundlename, out abInternal))
                    {
                        bDownload = abInternal.mInfo.crccode != data.crccode;
                    }

                    if (bDownload)
                    {
                        Downloader downloader = new Downloader(data);
                        downloader.mFinished = false;
                        // 다운로드할 에셋번들에 추가.
                        mDownloaders.Add(downloader);
                    }
                }

                // Progress totals hold the file count and the summed size of the queued bundles.
                // mTotalDownloaded starts at zero for TickDownload to update.
                mDownloadInfo.mNumFiles = mDownloaders.Count;
                mDownloadInfo.mTotalSize = 0;
                mDownloadInfo.mFinished = false;
                mDownloadInfo.mTotalDownloaded = 0;

                foreach (Downloader item in mDownloaders)
                {
                    mDownloadInfo.mTotalSize += item.mInfo.size;
                }
            }
            else
            {
                // 실패했다. 다운로드 실패.. 
                // 기존 어셋번들로 게임을 한다.
                mVersionStatus = VersionStatus.Failed;
                Debug.Log("서버 버전 파일 다운로드 실패");
            }
        }

        /// <summary>
        /// 실제 다운로드 한다.
        /// </summary>
        public bool TickDownload()
        {
            // 어셋번들을 다운로드 한다.
            ulong totalDownloaded = 0;
            bool bDownloadFinishedAll = true;

            // Handles at most one active file per call, in list order. Finished entries add their
            // full size and are skipped, and the loop breaks at the first unfinished one, so
            // downloads run one after another. Example: sizes 100 and 200, with the first finished
            // and the second at 50 bytes, gives mTotalDownloaded 150.
            foreach (Downloader item in mDownloaders)
            {
                if (item.mFinished)
                {
                    totalDownloaded += item.mInfo.size;
                    continue;
                }

                if (item.mRequest == null)
                {
                    Debug.Log("Start downloading " + mHost + item.mInfo.bundlename);
                    item.mRequest = UnityWebRequest.Get(mHost + item.mInfo.bundlename);
                    // The request only starts here; its progress is read on later calls.
                    item.mRequest.Send();
                }
                else
                {
                    totalDownloaded += (ulong)item.mRequest.downloadedBytes;

                    bDownloadFinishedAll = false;

                    // On a request error the status becomes Failed and the entry stays unfinished,
                    // so later calls keep stopping at it.
                    if (item.mRequest.isError)
                    {
                        // 실패했다. 다운로드 실패.. 
                        // 기존 어셋번들로 게임을 한다.
                        mVersionStatus = VersionStatus.Failed;
                    }
                    else
                    {
                        if (item.mRequest.isDone)
                        {
                            // 완료했다면
                            SaveFile(Application.persistentDataPath + "/" + mAssetBundleDir + item.mInfo.bundlename, item.mRequest.downloadHandler.data);

                            item.mRequest.Dispose();
                            item.mRequest = null;
                            item.mFinished = true;
                        }
                    }
                }
                // 현재 다운로드중인 파일이 완료되지 않았다면 갱신 중지
                bDownloadFinishedAll = false;
                break;
            }

            mDownloadInfo.mTotalDownloaded = totalDownloaded;
            mDownloadInfo.mFinished = bDownloadFinishedAll;

            // Returns false once anything has set Failed, including StartupDownLoad.
            return (mVersionStatus != VersionStatus.Failed) ? true : false;
        }

        private static bool IsInsideExternalDir(string bundlename)
        {
            if (string.IsNullOrEmpty(bundlename) || Path.IsPathRooted(bundlename))
            {
                return false;
            }

            try
            {
                string baseDir = Path.GetFullPath(mExternalDir);
                string fullPath = Path.GetFullPath(mExternalDir + bundlename);
                // Example with base P/AssetBundles/: ui/main resolves to P/AssetBundles/ui/main
                // and passes, while ../x resolves to P/x and fails the prefix test. The length
                // test rejects names that resolve to the base itself. The comparison is ordinal
                // and case-sensitive.
                return fullPath.Length > baseDir.Length && fullPath.StartsWith(baseDir, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void SaveFile(string path, byte[] bytes)
        {
            // Takes the folder as everything before the last '/', so the path must use forward
            // slashes.
            string folderPath = path.Substring(0, path.LastIndexOf("/"));
            CreateDirectoryIfMissing(folderPath);

            File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// Creates parents first by recursing on the part before the last '/'. The pos &gt; 0 test
        /// stops at a leading slash, so an empty path is never passed on.
        /// </summary>
        private static void CreateDirectoryIfMissing(string dir)
        {
            if (!Directory.Exists(dir))
            {
                int pos = dir.LastIndexOf("/");

                if (pos > 0)
                {
                    string upperPath = dir.Substring(0, pos);
                    CreateDirectoryIfMissing(upperPath);
                }

                Directory.CreateDirectory(dir);
            }
        }

        public UnityEngine.Object GetObject(string bundleName, string path)
        {
            if (dicAssetBundle.ContainsKey(bundleName) == false)
            {
                return null;
            }

            // Returns null for an unknown name. For a known name, TickAssetLoad must already have
            // set mBundle, or this call throws NullReferenceException.
            return dicAssetBundle[bundleName].mBundle.LoadAsset(path);
        }

        public UnityEngine.Object[] GetAllObject(string bundleName)
        {
            if (dicAssetBundle.ContainsKey(bundleName) == false)
            {
                return null;
            }

            return dicAssetBundle[bundleName].mBundle.LoadAllAssets();
        }

        public bool IsLoaded()
        {
            // Compares the entry count with the count AppMgr reports. It does not check whether
            // the bundles are loaded; IsLoadedAssetBundles does that.
            if (dicAssetBundle.Count == MonoSingleton<AppMgr>.Instance.GetAssetBundleCount())
            {
                return true;
            }

            return false;
        }

        public bool IsLoadedAssetBundles()
        {
            foreach (KeyValuePair<string, ABProxy> pair in dicAssetBundle)
            {
                // Checks the bundle object rather than mIsLoaded, so a finished load that produced
                // no bundle counts as not loaded. An empty table returns true.
                if (pair.Value.mBundle == null)
                {
                    return false;
                }
            }

            return true;
        }

        public float GetPercentLoadedAssetBundles()
        {
            int iLoaded = 0;
            foreach (KeyValuePair<string, ABProxy> pair in dicAssetBundle)
            {
                if (pair.Value.mIsLoaded)
                {
                    iLoaded++;
                }
            }

            // Fraction of entries whose async load has finished, from 0 to 1; with 4 entries and 3
            // done it is 0.75. An empty table gives 0f/0f, which is NaN.
            return (float)iLoaded / (float)dicAssetBundle.Count;
        }

        public void FinishDownload()
        {
            // mDownloaders에 완료한 버전 들어가있음. dicAssetBundle에 추가하자.
            foreach (Downloader item in mDownloaders)
            {
                ABProxy ab;
                // Downloaded bundles now live in the persistent folder, so existing entries switch
                // to external with the server's info and new bundles are added.
                if (dicAssetBundle.TryGetValue(item.mInfo.bundlename, out ab))
                {
                    ab.mInfo = item.mInfo;
                    ab.mInternal = false;
                }
                else
                {
                    ab = new ABProxy(item.mInfo, false);
                    dicAssetBundle.Add(item.mInfo.bundlename, ab);
                }
            }

            // 외부저장소 설정파일 갱신.
            JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
            {
                JSONObject assetbundles = new JSONObject(JSONObject.Type.ARRAY);
                {
                    foreach (KeyValuePair<string, ABProxy> item in dicAssetBundle)
                    {
                        var data = item.Value.mInfo;

                        var subitem = new JSONObject(JSONObject.Type.OBJECT);
                        {
                            subitem.AddField("index", data.index);
                            subitem.AddField("bundlename", data.bundlename);
                            subitem.AddField("crccode", data.crccode);
                            subitem.AddField("hashcode", data.hashcode);
                            // Size is written as a float JSON number and read back with a cast to
                            // ulong.
                            subitem.AddField("size", (float)data.size);
                            subitem.AddField("version", data.version);
                        }

                        assetbundles.Add(subitem);
                    }

                    json.AddField("assetbundles", assetbundles);

                    // 파일 저장하자.
                    CreateDirectoryIfMissing(Application.persistentDataPath + "/" + mAssetBundleDir);

                    using (StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/" + mAssetBundleDir + mAssetBundleVersionFile))
                    {
                        var bytes = System.Text.Encoding.UTF8.GetBytes(json.ToString());
                        sw.BaseStream.Write(bytes, 0, bytes.Length);
                    }

                    // Ready is set only after the file has been written.
                    mVersionStatus = VersionStatus.Ready;
                }            
            }
        }

        /// <summary>
        /// Progress summary exposed through downloadInfo. StartupDownLoad sets the counts and total
        /// size; TickDownload updates the downloaded bytes and the finished flag.
        /// </summary>
        public class DownloadInfo
        {
            public int mNumFiles;
            public ulong mTotalDownloaded;
            public ulong mTotalSize;
            public bool mFinished;
        }

        /// <summary>
        /// One queued bundle: its server info, an in-flight request while it downloads, and
        /// mFinished once its bytes are saved.
        /// </summary>
        private class Downloader
        {
            public AssetBundleData mInfo;
            public bool mFinished;

            public UnityWebRequest mRequest;

            public Downloader(AssetBundleData info)
            {
                mInfo = info;
            }
        }
    }
}
