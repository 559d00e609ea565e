/*
 * Shows the local player's money change after a game, or the gold change in gold mode. Set picks
 * the change and the starting value by mode, writes "(+n)" or "(n)" in a colour and hides the
 * button. It then starts IEPlay: after 1 s the number rolls to start plus change and the sound
 * begins; after another 1 s the button appears and the change is added to MyInfo. Update replays
 * the sound whenever it stops, for soundDuration seconds after it started.
 */
using UnityEngine;
using System.Collections;

namespace DiceClient
{
	public class UIResultInfo : MonoBehaviour {

		public UILabel lbMoney;
		public UILabel lbVaration;
		public GameObject goBtn;
		public UISprite sprIcon;

		AudioSource audio;
		float time = 0f;
		float soundDuration = 1f;
		long varationCoin = 0;
		bool bPlaySound = false;
		
		public void Set(sOnEndGame onEndGame)
		{
			Player player = BasePlayScene.Instance.GetPlayerBySlot(GameMgr.Instance.MySlot);
			if(false == GameMgr.Instance.IsGoldMode())
			{
				varationCoin = onEndGame.changeMoneys[GameMgr.Instance.MySlot];
				sprIcon.spriteName = "icon_arenacoin_large";
				lbMoney.GetComponent<NumberRollEffect>().InitValue(GameMgr.Instance.MyInfo.Money);
			}
			else
			{
				varationCoin = onEndGame.changeGolds[GameMgr.Instance.MySlot];
				sprIcon.spriteName = "icon_gold_large";
				lbMoney.GetComponent<NumberRollEffect>().InitValue(GameMgr.Instance.MyInfo.Gold);
			}

			Debug.Log(string.Format("Slot Test : {0} / {1}", player.Slot, GameMgr.Instance.MySlot));

			// Zero counts as a gain and shows "(+0)".
			if(varationCoin >= 0)
			{
				lbVaration.text = string.Format("(+{0})", varationCoin);
				lbVaration.color = Helper.PositiveColor;

				bPlaySound = true;
			}
			else
			{
				lbVaration.text = string.Format("({0})", varationCoin);
				lbVaration.color = Helper.WarningColor;

				bPlaySound = true;
			}
			Helper.ToBold(lbVaration);
			
			goBtn.SetActive(false);

			StartCoroutine(IEPlay());
		}

		IEnumerator IEPlay()
		{
			yield return new WaitForSeconds(1.0f);

			if(false == GameMgr.Instance.IsGoldMode())
			{
				// The roll target is read before MyInfo is updated at the end of IEPlay; updating
				// MyInfo first would add the change twice to the shown value.
				lbMoney.GetComponent<NumberRollEffect>().MoveToTime(GameMgr.Instance.MyInfo.Money + varationCoin);
			}
			else
			{
				lbMoney.GetComponent<NumberRollEffect>().MoveToTime(GameMgr.Instance.MyInfo.Gold + varationCoin);
			}

			if(bPlaySound)
			{
				audio = SoundManager.Instance.PlayOnce("ui_valueup");
				time = 0f;
			}
			else
			{
				audio = null;
			}

			yield return new WaitForSeconds(1.0f);
			goBtn.SetActive(true);

			if(GameMgr.Instance.IsTutorial())
			{
				// In tutorial the touch pointer is placed over the button that just appeared.
				GameObject goTutorialTouch = UIMgr.Instance.GetCurrentUI<UIPlayResult_2>().goTutorialTouch;
				goTutorialTouch.SetActive(true);
				goTutorialTouch.transform.position = goBtn.transform.position;
			}

			// The delta is added to gold in gold mode and to money otherwise.
			if(false == GameMgr.Instance.IsGoldMode())
			{
				GameMgr.Instance.MyInfo.Money += varationCoin;
			}
			else
			{
				GameMgr.Instance.MyInfo.AddGold(varationCoin);
			}
		}

		#region Sound Coroutine

		void Update()
		{
			if(audio == null)
			{
				return;
			}

			// time restarts at 0 when the sound starts, so for the first second the sound is
			// replayed each time it ends; after that, the last play runs to its end.
			if(time < soundDuration)
			{
				if(audio.isPlaying == false)
				{
					audio = SoundManager.Instance.PlayOnce("ui_valueup");
				}
			}

			time += Time.deltaTime;
		}

		#endregion
	}
}
