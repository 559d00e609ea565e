/*
 * Fills one player's entry on the end-of-game result screen with pawn portraits, name, an animated
 * money change and a timed speech bubble. Set sorts the pawns with completed ones first, then
 * picks a portrait per slot. It moves the player widget to the win or default anchor at a scale
 * and starts an EffNumbering count-up. For winners the count-up calls PlayMoneyAni when it ends,
 * which copies the money label into a second animated label. ShowSpeech and HideSpeech share
 * speechOn, so only one bubble shows at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DiceClient
{
	public class UIPlayerResultItem : MonoBehaviour {

		public GameObject goPlayerWidget;
		public GameObject goDefaultPos;
		public GameObject goWinPos;
		public UISprite[] lSpPawnIcon;
		public UISprite[] lFailGoalPawn;
		public UILabel lbName;
		public UILabel lbMoney;
		public GameObject moneyAni;
		public GameObject speech;
		public UISprite spSpeech;

		public Player Owner { get; private set; }

		private bool speechOn = false;
		private EffNumbering effNumbering = null;

		void OnEnable()
		{
			// Hides the money popup whenever the entry is enabled, so an earlier animation's label
			// does not stay on screen.
			moneyAni.SetActive(false);
		}

		public void Set(Player player, sOnEndGame onEndGame, bool bWin)
		{
			Owner = player;
			bool isMyPlayer = player.Slot == GameMgr.Instance.MySlot;

			long gainMoney = onEndGame.changeMoneys[player.Slot];
			long gainGold = onEndGame.changeGolds[player.Slot];

			List<Pawn> lPawns = new List<Pawn>();
			lPawns.AddRange(Owner.ListPawn);
			// Completed pawns sort before all others, and every other pair compares equal.
			// List.Sort is not stable, so order among equal pawns is not guaranteed.
			lPawns.Sort((lv, rv) =>
			{
				if(lv.State == Pawn.eState.Complete && 
				   rv.State != Pawn.eState.Complete)
				{
					return - 1;
				}
				else if(lv.State != Pawn.eState.Complete && 
				        rv.State == Pawn.eState.Complete)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			});

			// Pawn State
			for(int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
			{
				Pawn p = lPawns[i];
				if(p == null)
				{
					continue;
				}

				if(p.State != Pawn.eState.Complete)
				{
					lSpPawnIcon[i].atlas = UIMgr.Instance.GetAtlas("CharacterPortrait");
					lSpPawnIcon[i].spriteName = "charactercard_none";
					NGUITools.SetActive(lFailGoalPawn[i].gameObject, true);

				}
				else
				{
					lSpPawnIcon[i].atlas = UIMgr.Instance.GetAtlas("CharacterPortrait");
					lSpPawnIcon[i].spriteName = p.IconName;
					NGUITools.SetActive(lFailGoalPawn[i].gameObject, false);
				}
			}

			// Money
			if(isMyPlayer && bWin)
			{
				goPlayerWidget.transform.parent = goWinPos.transform;
				goPlayerWidget.transform.localPosition = Vector3.zero;
				goPlayerWidget.transform.localScale = Vector3.one * 1.5f;
			}
			else if(bWin)
			{
				goPlayerWidget.transform.parent = goWinPos.transform;
				goPlayerWidget.transform.localPosition = Vector3.zero;
				goPlayerWidget.transform.localScale = Vector3.one * 1.235f;
			}
			else
			{
				goPlayerWidget.transform.parent = goDefaultPos.transform;
				goPlayerWidget.transform.localPosition = Vector3.zero;
				goPlayerWidget.transform.localScale = Vector3.one;
			}

			bool isNegative = false;
			lbName.text = Owner.name;

			if(effNumbering == null)
			{
				// Added once and reused by later Set calls.
				effNumbering = gameObject.AddComponent<EffNumbering>();
			}

			long n = 0;
			// Winners count up to the server's changeMoneys value with a "+" format. Others show
			// the UI coin minus Info.coin, so a UI coin of 1200 and an Info.coin of 1500 show
			// -300.
			if(bWin)
			{
				n = gainMoney;
				effNumbering.StartNumbering(0, n, lbMoney, "+{0}", 1.0f, PlayMoneyAni);
				isNegative = n < 0;
			}
			else
			{
				n = Owner.GetUIPlayerInfo().Coin - Owner.Info.coin;
				effNumbering.StartNumbering(0, n, lbMoney, "{0}", 1.0f, null);
				isNegative = n < 0;
			}

			if(isMyPlayer)
			{
				// Keeps the shown change for the local player, from whichever branch produced it.
				GameMgr.Instance.endGameChangeMoney = n;
			}

			// Font Color
			if(isNegative)
			{
				lbMoney.fontSize = 24;
				lbMoney.color = Color.white;
				lbMoney.effectStyle = UILabel.Effect.Outline8;	
				lbMoney.effectDistance = new Vector2(1.5f, 1.5f);
				lbMoney.effectColor = new Color(128f / 255f, 20f / 255f, 20f / 255f);
			}
			else
			{
				lbMoney.fontSize = 36;
				lbMoney.color = Color.white;
				lbMoney.effectStyle = UILabel.Effect.Outline8;	
				lbMoney.effectDistance = new Vector2(1.5f, 1.5f);
				lbMoney.effectColor = new Color(14f / 255f, 94f / 255f, 150f / 255f);
			}
		}

		public void PlayMoneyAni()
		{
			UILabel l = moneyAni.GetComponent<UILabel>();
			l.text = lbMoney.text;
			l.color = lbMoney.color;
			l.fontSize = lbMoney.fontSize;
			StartCoroutine(StartPlayMoneyAni());
		}

		IEnumerator StartPlayMoneyAni()
		{
			Animation ani = moneyAni.GetComponent<Animation>();
			yield return new WaitForSeconds(0.2f);
			moneyAni.SetActive(true);
			ani.Play();
			yield return new WaitForEndOfFrame();
			// Polls until the clip ends, then hides the popup again.
			while(ani.isPlaying)
			{
				yield return null;
			}
			moneyAni.SetActive(false);
		}

		/// <summary>
		/// msg is used as a sprite name. Calls are ignored while a bubble is up. The bubble hides
		/// after 1.5 s through Invoke, which finds the method by its name string, so renaming
		/// HideSpeech breaks the hide.
		/// </summary>
		public void ShowSpeech(string msg)
		{
			if(speechOn)
			{
				return;
			}
			speechOn = true;
			spSpeech.spriteName = msg;
			speech.SetActive(true);
			Invoke("HideSpeech", 1.5f);
		}

		private void HideSpeech()
		{
			speechOn = false;
			speech.SetActive(false);
		}
	}
}
