using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Ini;
using UnityEngine;

namespace DiceClient
{
	public class Environment
	{
		private static readonly Environment instance = new Environment();
		protected Dictionary<string, string> mArguments = new Dictionary<string, string>();
		public static char[] FieldSeparator = new char[]{ ',' };
		public static char[] PairSeparator = new char[]{ ':' };
		
		public bool bGetQQInfoSuccessed = false;

		public static Environment Instance
		{
			get { return instance; }
		}

		private Environment()
		{
		}

		public void ReadArguments()
		{
			if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.WindowsEditor)
			{
				Application.ExternalCall("SetArguments");
			}
			else
			{
				string[] args = System.Environment.GetCommandLineArgs();
				
				if (args != null && args.Length > 1)
				{
					SetArguments(args[ 1 ]);
				}
			}
		}

		public void SetArguments(string args)
		{
			ClearArguments();

			args = args.Trim();
			
			if (string.IsNullOrEmpty(args) == false)
			{
				string[] fields = args.Split(FieldSeparator);
				
				foreach (string field in fields)
				{
					string[] pair = field.Split(PairSeparator);
					
					if (pair.Length == 2)
					{
						string key = pair[ 0 ].Trim();
						string value = pair[ 1 ].Trim();
						
						if (string.IsNullOrEmpty(key) == false && string.IsNullOrEmpty(value) == false)
						{
							mArguments[ key ] = value;
						}
					}
				}
			}
		}

		public void ClearArguments()
		{
			mArguments.Clear();
		}

		public int GetNumArguments()
		{
			return mArguments.Count;
		}
		
		public string GetArgument(string key)
		{
			string value;
			
			if (mArguments.TryGetValue(key, out value))
			{
				return value;
			}
			
			return string.Empty;
		}

		public void RestartStandalone()
		{
			if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
			{
				try
				{
					Process.Start(Constants.STANDALONE_LAUNCHER_PATH);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogWarning(e);
				}
			}
			
			Application.Quit();
		}
		
		public void SetStandaloneResolution(int width, int height, bool fullscreen)
		{
			Screen.SetResolution(width, height, fullscreen);
		}
		
		public void ExternalCall(string functionName, params object[] args)
		{
			Application.ExternalCall(functionName, args);
		}
		
		public void OpenWindow(string url)
		{
			if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.WindowsEditor)
			{
				Application.ExternalCall("OpenWindow", url);
			}
			else
			{
				Application.OpenURL(url);
			}
		}
		
		public void OpenWindowInWebBox(string url)
		{
			try
			{
				Process.Start(Constants.STANDALONE_WEB_BOX_PATH, url);
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning(e);
			}
		}
		
		public void ReloadPage()
		{
			Application.ExternalCall("ReloadPage");
		}
		
		public void DirectToHomePage()
		{
			Application.ExternalCall("DirectToHomePage");
		}
		
		public void AddFavorite()
		{
			Application.ExternalCall("AddFavorite");
		}
		
		public void DownloadStandalone()
		{
			Application.OpenURL(Constants.DOWNLOAD_STANDALONE_URL);
		}
		
		public static string RegistryKey360Game =
			"Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\360Game.exe";
		
		public void OpenWindow360(string url, string title)
		{
			try
			{
				RegistryKey currentUserKey = Registry.CurrentUser;
				RegistryKey subkey = currentUserKey.OpenSubKey(RegistryKey360Game);
				if (subkey != null)
				{
					string _360gameDir = subkey.GetValue(string.Empty) as string;
					if (!string.IsNullOrEmpty(_360gameDir))
					{
						// 定义参数
						string param = String.Empty;
						// 浏览窗口游戏
						param += "-gtype:3";
						// 以链接打开
						param += " -urlmode:1";
						// 最后的参数是一个以等号链接的文件名，如果这个文件存在，360游戏加载这个文件的附加参数并打开游戏
						param += " -apppath:";
						
						string iniName = Path.GetTempPath();
						iniName += "TankTempFile.tmp";
						
						IniFile iniFile = new IniFile(iniName);
						iniFile.IniWriteValue("main", "url", url);
						iniFile.IniWriteValue("main", "title", title);
						
						param += iniName;

						Process.Start(_360gameDir, param);
					}
				}
			}
			catch(System.Exception)
			{
				#if UNITY_EDITOR
				UnityEngine.Debug.LogError("Failed to open 360 client");
				#endif
			}
		}
		
		public void QuitOn360()
		{
			try
			{
				RegistryKey currentUserKey = Registry.CurrentUser;
				RegistryKey subkey = currentUserKey.OpenSubKey(RegistryKey360Game);
				if (subkey != null)
				{
					string _360gameDir = subkey.GetValue(string.Empty) as string;
					if (!string.IsNullOrEmpty(_360gameDir))
					{
						// 定义参数
						string param = String.Empty;
						param += "-gtype:0";
						param += " -context:";
						param += Instance.GetArgument("360GameContext");

						Process.Start(_360gameDir, param);
					}
				}
			}
			catch(System.Exception)
			{
				#if UNITY_EDITOR
				UnityEngine.Debug.LogError("Failed to open 360 client");
				#endif
			}
		}
	}
}
