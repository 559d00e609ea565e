/*
 * Keeps one process-wide QQ session. Login creates a persistent "QQ" GameObject once and attaches
 * a new QQGameOpenAPI component holding the open ID and key. Logout destroys that component;
 * IsLoggedIn and GetAPI report it.
 */
using UnityEngine;

namespace DiceClient
{
	public class QQ {

		private static readonly QQ instance;

		static QQ() {
			instance = new QQ();
		}

		private QQ() {}

		public static QQ Instance {
			get {
				return instance;
			}
		}
			
		protected GameObject mGameObject = null;
		protected QQGameOpenAPI mAPI = null;

		public void Login(string openID, string openKey) {
			if (mGameObject == null) {
				mGameObject = new GameObject ("QQ");
				GameObject.DontDestroyOnLoad (mGameObject);
			}			
			if (mAPI != null) {
				// Any component from an earlier login is destroyed before the new one is added.
				GameObject.Destroy (mAPI);
			}
			mAPI = mGameObject.AddComponent<QQGameOpenAPI> ();
			mAPI.SetOpenID(openID);
			mAPI.SetOpenKey(openKey);
		}

		public void Logout() {
			if (mAPI != null) {
				GameObject.Destroy (mAPI);
			}
			mAPI = null;
		}

		public bool IsLoggedIn() {
			return mAPI != null;
		}

		public QQGameOpenAPI GetAPI()
		{
			return mAPI;
		}
	}
}
