/*
 * Sends web requests through Unity's WWW for a player's profile, blue-VIP info and a guard status,
 * using an openid, openkey and optional pid stored by the setters. Each public Request method
 * builds a URLPool and calls its Imp method. The Imp method picks a random unused URL, starts the
 * Request coroutine and passes the pool along as userData. If the reply does not parse as a
 * success, the callback calls the same Imp again with that pool, so each listed URL is tried at
 * most once. Sign and UrlEncode build an HMAC-SHA1 signature over the method, the path and the
 * sorted query.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.CodeDom.Compiler;
using System;

using MiniJSON;

namespace DiceClient
{
	public class QQGameOpenAPI : MonoBehaviour
	{
		///////////////////////////////////////////////////////////////////////////
		public static string AppID = string.Empty;
		/// <summary>
		/// Sign uses this with "&amp;" appended as its HMAC key.
		/// </summary>
		public static string AppKey = string.Empty;

		///////////////////////////////////////////////////////////////////////////
		public delegate void RequestCallback(Result result, object userData);

		/// <summary>
		/// Wraps a finished WWW and reads its error, body text and texture on demand.
		/// </summary>
		public class Result
		{
			protected WWW mWWW;

			public Result(WWW www) {
				mWWW = www;
			}

			public string Error {
				get { return mWWW.error; }
			}

			public string Text {
				get { return mWWW.text; }
			}

			public Texture2D Texture {
				get { return mWWW.texture; }
			}
		}

		///////////////////////////////////////////////////////////////////////////
		protected class QueryParam
		{
			public string mKey;
			public string mValue;
			public QueryParam(string key, string value) {
				mKey = key;
				mValue = value;
			}
		}

		/// <summary>
		/// Characters besides letters and digits that UrlEncode copies unchanged.
		/// </summary>
		protected static char[] Excepts = new char[] { '-', '_', '.' };

		protected string mOpenID = string.Empty;
		protected string mOpenKey = string.Empty;
		protected string mPID = string.Empty;

		public static string[] API_BASE_URLS = new string[] {
			"http://api.dicegame.example/web/api/",
			"http://api.dicegame.example/web/api/",
			"http://api.dicegame.example/web/api/",
		};

		/// <summary>
		/// Hands out URLs without replacement, so retries never repeat an entry; a list of three
		/// entries allows at most three attempts, even if the entries are identical.
		/// </summary>
		public class URLPool {
			protected List<string> mPool = new List<string>();

			public URLPool(string[] urls) {
				foreach(string u in urls)
					mPool.Add(u);
			}

			public bool IsEmpty() {
				return (mPool.Count <= 0);
			}

			public string Pick() {
				string r = string.Empty;
				// Range with int bounds excludes the upper bound. On an empty pool it gives 0,
				// which fails the check, so an empty string comes back.
				int i = UnityEngine.Random.Range(0, mPool.Count);
				if (i < mPool.Count) {
					r = mPool[i];
					mPool.RemoveAt(i);
				}

				return r;
			}
		};

		public void SetOpenID(string id) {
			mOpenID = id;
		}

		public void SetOpenKey(string key) {
			mOpenKey = key;
		}

		public void SetPID(string id) {
			mPID = id;
		}

		/// <summary>
		/// Sorts the caller's list by key in place and joins it as key=value pairs with "&amp;". It
		/// then percent-encodes both the URL and that joined string, and returns base64 HMAC-SHA1
		/// of "method&amp;path&amp;query". For example, params b=2 and a=1 become "a=1&amp;b=2",
		/// which encodes to "a%3D1%26b%3D2".
		/// </summary>
		protected string Sign(string method, string url, List<QueryParam> param)
		{
			string path = UrlEncode(url);

			string query = string.Empty;
			param.Sort((QueryParam a, QueryParam b) => {
				return a.mKey.CompareTo(b.mKey);
			});
			foreach(QueryParam p in param) {
				if (query.Length != 0)
					query += "&";

				query += p.mKey + "=" + p.mValue;
			}

			string query2 = UrlEncode(query);

			string key = AppKey + "&";
			string src = method + "&" + path + "&" + query2;
			var hmacsha1 = new HMACSHA1(Encoding.UTF8.GetBytes(key));
			string result = Convert.ToBase64String(hmacsha1.ComputeHash(Encoding.UTF8.GetBytes(src)));

			return result;
		}

		/// <summary>
		/// Keeps characters that char.IsLetterOrDigit accepts, plus '-', '_' and '.'. Every other
		/// character becomes "%" followed by its UTF-16 code in uppercase hex, for example space
		/// (32) gives "%20" and '/' gives "%2F".
		/// </summary>
		protected static string UrlEncode(string raw)
		{
			string result = string.Empty;
			foreach(char c in raw)
			{
				if(!char.IsLetterOrDigit(c) && Array.FindIndex(Excepts, x => x.CompareTo(c) == 0) < 0)
				{
					// not url safe, encode
					result += "%" + Convert.ToString((int)c, 16).ToUpper();
				}
				else
				{
					result += c;
				}
			}

			return result;
		}

		/// <summary>
		/// Sends a GET when formData is null and a POST otherwise. It waits for the download to
		/// finish, then hands the callback a Result and the caller's userData.
		/// </summary>
		protected IEnumerator Request(string query, WWWForm formData, RequestCallback callback, object userData)
		{
			WWW www = null;
			if (formData == null)
				www = new WWW(query);
			else
				www = new WWW(query, formData);

			yield return www;

			Result result = new Result(www);
			callback(new Result(www), userData);
		}

		///////////////////////////////////////////////////////////////////////////
		public void RequestProfile()
		{
			RequestProfileImp(new URLPool(API_BASE_URLS));
		}

		/// <summary>
		/// Returns false when the pool is null, empty or yields an empty URL, and true once a
		/// request is started. The profile callback relies on this to know the retries are used up.
		/// </summary>
		protected bool RequestProfileImp(URLPool urls)
		{
			if (urls == null)
				return false;

			if (urls.IsEmpty())
				return false;

			string url = urls.Pick();
			if (string.IsNullOrEmpty(url))
				return false;

			// The pid parameter is added only when one has been set.
			string query = url + "qqgame_get_user_info.php?";
			query += "openid=" + mOpenID;
			query += "&openkey=" + mOpenKey;
			if (!string.IsNullOrEmpty(mPID))
				query += "&pid=" + mPID;

			Debug.Log("Requesting profile...(" + url + ")");
			StartCoroutine(Request(query, null, RequestProfileCallback, urls));

			return true;
		}

		/// <summary>
		/// Success needs no transport error, a JSON object and a "ret" whose text equals "0". On
		/// failure the next URL is tried, and only when none remain is the failed result passed to
		/// the current UILogin so it can react.
		/// </summary>
		protected void RequestProfileCallback(Result result, object userData)
		{
			bool success = false;
			if (string.IsNullOrEmpty(result.Error))
			{
				Dictionary<string, object> json = Json.Deserialize(result.Text) as Dictionary<string, object>;
				if (json != null)
				{
					if (json.ContainsKey("ret"))
					{
						string ret = json["ret"].ToString();
						// ToString lets a numeric ret of 0 and a string "0" both match.
						if (string.Compare(ret, "0", true) == 0)
						{
							// success to get profile
							UILogin login = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILogin>();
							if (login != null)
								login.HandleQQProfile(result);

							success = true;
						}
					}
				}
			}

			if (!success)
			{
				// userData is the same pool that RequestProfileImp passed to Request, so
				// already-tried URLs stay removed.
				if (!RequestProfileImp(userData as URLPool))
				{
					UILogin login = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UILogin>();
					if (login != null)
						login.HandleQQProfile(result);
				}
			}
		}

		///////////////////////////////////////////////////////////////////////////
		public void RequestBlueVipInfo()
		{
			RequestBlueVipInfoImp(new URLPool(API_BASE_URLS));
		}

		/// <summary>
		/// Builds the VIP query the same way as the profile request, only against a different
		/// endpoint.
		/// </summary>
		public bool RequestBlueVipInfoImp(URLPool urls)
		{
			if (urls == null)
				return false;

			if (urls.IsEmpty())
				return false;

			string url = urls.Pick();
			if (string.IsNullOrEmpty(url))
				return false;

			string query = url + "qqgame_blue_vip_info.php?";
			query += "openid=" + mOpenID;
			query += "&openkey=" + mOpenKey;
			if (!string.IsNullOrEmpty(mPID))
				query += "&pid=" + mPID;

			Debug.Log("Requesting blue vip info...(" + url + ")");
			StartCoroutine(Request(query, null, RequestBlueVipInfoCallback, urls));

			return true;
		}

		/// <summary>
		/// On ret "0", all five time fields must be present and parse as Int64 before the info is
		/// stored in GameMgr and the BlueVipUpdate event fires. Once the pool is exhausted a
		/// failure simply stops, with no handler notified.
		/// </summary>
		protected void RequestBlueVipInfoCallback(Result result, object userData)
		{
			bool success = false;
			if (string.IsNullOrEmpty(result.Error))
			{
				Dictionary<string, object> json = Json.Deserialize(result.Text) as Dictionary<string, object>;
				if (json != null)
				{
					if (json.ContainsKey("ret"))
					{
						string ret = json["ret"].ToString();
						if (string.Compare(ret, "0", true) == 0)
						{
							BlueVipInfo info = default(BlueVipInfo);
							info.mServerTime = Int64.Parse(json["server_time"].ToString());
							info.mVipValidTime = Int64.Parse(json["vip_valid_time"].ToString());
							info.mYearVipValidTime = Int64.Parse(json["year_vip_valid_time"].ToString());
							info.mSuperVipValidTime = Int64.Parse(json["super_vip_valid_time"].ToString());
							info.mExpandVipValidTime = Int64.Parse(json["expand_vip_valid_time"].ToString());

							string log = string.Format("{0},{1},{2},{3}", info.mSuperVipValidTime
										, info.mYearVipValidTime
										 , info.mSuperVipValidTime
										 , info.mExpandVipValidTime);

							success = true;

							MonoSingleton<GameMgr>.Instance.SetVipInfo(info);

							Events.Invoke(EventEnum.BlueVipUpdate);
						}
					}
				}
			}

			if (!success)
			{
				RequestBlueVipInfoImp(userData as URLPool);
			}
		}

		///////////////////////////////////////////////////////////////////////////
		public static string[] QQGuardStatusRequestUrls = new string[] {
			"http://p.guanjia.qq.com/bin/out/isgjstatus.php"
		};
		public static int QQGuardMinVersion = 0;
		public void RequestQQGuardStatus() 
		{
			RequestQQGuardStatusImp(new URLPool(QQGuardStatusRequestUrls));
		}

		/// <summary>
		/// Uses its own one-entry URL list and sends the app id instead of a pid.
		/// </summary>
		public bool RequestQQGuardStatusImp(URLPool urls)
		{
			if (urls == null)
				return false;

			if (urls.IsEmpty())
				return false;
			
			string url = urls.Pick();
			if (string.IsNullOrEmpty(url))
				return false;

			string query = url + "?";
			query += "openid=" + mOpenID;
			query += "&openkey=" + mOpenKey;
			query += "&appid=" + AppID;

			Debug.Log("Requesting QQGuard status...(" + url + ")");
			StartCoroutine(Request(query, null, RequestQQGuardStatusCallback, urls));

			return true;
		}

		protected void RequestQQGuardStatusCallback(Result result, object userData) 
		{
			// Exceptions raised while parsing are caught here and logged along with the result's
			// error and body text; in that path no retry is made.
			try
			{
				bool success = false;
				if (string.IsNullOrEmpty(result.Error))
				{
					string text = result.Text;
					// Unwraps a JSONP reply by keeping the text after the first "(" up to the next
					// ")", so jsonpCallback({"code":0}) becomes {"code":0}. Math.Max turns a
					// missing ")" (IndexOf -1) into an empty string instead of an exception.
					if (text.Contains("jsonpCallback"))
					{
						text = text.Substring(text.IndexOf("(") + 1);
						text = text.Substring(0, Math.Max(0, text.IndexOf(")")));
					}

					Dictionary<string, object> json = Json.Deserialize(text) as Dictionary<string, object>;
					if (json != null)
					{
						if (json.ContainsKey("code"))
						{
							string code = json["code"].ToString();
							// A code of "0" counts as success; status and clientver default to
							// empty strings when absent.
							if (string.Compare(code, "0", true) == 0)
							{
								// success
								string status = string.Empty;
								if (json.ContainsKey("status"))
									status = json["status"].ToString();
								string ver = string.Empty;
								if (json.ContainsKey("clientver"))
									ver = json["clientver"].ToString();

								success = true;
							}
						}
					}
				}

				if (!success)
				{
					RequestQQGuardStatusImp(userData as URLPool);
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("RequestQQGuardStatusCallback exception.");
				Debug.LogWarning(e);
				if (result != null)
				{
					if (!string.IsNullOrEmpty(result.Error))
						Debug.LogWarning(result.Error);
					if (!string.IsNullOrEmpty(result.Text))
						Debug.LogWarning(result.Text);
				}
			}
		}
	}
}
