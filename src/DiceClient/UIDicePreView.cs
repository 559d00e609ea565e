/*
 * Previews a dice model by rolling two copies of it again and again under the lobby dice camera.
 * SetShow fills the labels, shows the dialog, turns the camera on and starts Load, which loads
 * both dice in turn, places them and starts the first roll. Update watches the roll state and,
 * once both dice report End, starts the next roll after a delay. Closing is refused until loading
 * finishes; on hide the camera is turned off, coroutines stop and both dice and their shadows are
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DiceClient;

namespace DiceClient
{
	public class UIDicePreView : UIDialog 
	{
		public UILabel lbCardName;
		public UILabel labelMax;

		public UICardItemData itemData;

		/// <summary>
		/// Set once both dice are loaded and placed. It gates closing and is cleared on hide.
		/// </summary>
		bool bLoaded = false;
		Dice[] dices = new Dice[2];
		/// <summary>
		/// Delays in seconds before the reset and before each repeated roll; the first roll passes
		/// zero for both.
		/// </summary>
		float remainTime = 1.0f;
		float waitTime = 1.0f;

		private Player.eState diceState;
		public Player.eState DiceState
		{
			get
			{
				return diceState;
			}
			set
			{
				diceState = value;
			}
		}

		public void SetShow(UICardItemData data)
		{
			itemData = data;
			OnInit();
			OnShow();

			// The dice camera stays on until OnFinishedPopupHide turns it off.
			MonoSingleton<LobbyScene>.Instance.GetDiceCamera().gameObject.SetActive(true);
			StartCoroutine(Load());
		}

		public override void OnInit()
		{
			base.OnInit();
			lbCardName.text = NJGLocalization.Get(itemData.name);
			labelMax.text = NJGLocalization.Get("ui_dice_preview");
			// The preview label's text is set, but the label starts out hidden.
			labelMax.gameObject.SetActive(false);
		}
		public override void OnBtnClose()
		{
			if(!bLoaded)
			{
				// Closing is ignored until Load has set bLoaded.
				return;
			}
			base.OnBtnClose();
		}
		public override void OnFinishedPopupHide()
		{
			base.OnFinishedPopupHide();
			MonoSingleton<LobbyScene>.Instance.GetDiceCamera().gameObject.SetActive(false);
			// Coroutines are stopped before the dice are destroyed, so no pending roll step runs
			// on them afterwards.
			StopAllCoroutines();
			for(int i = 0; i < dices.Length; i++)
			{
				Destroy(dices[i].GetShadow());
				Destroy(dices[i].gameObject);
				dices[i] = null;
			}
			bLoaded = false;
			MonoSingleton<UIMgr>.Instance.PopUI();
		}

		private IEnumerator Load()
		{
			// Both slots use the same dice ID. Loading is sequential, with each LoadDice finishing
			// before the next one starts.
			yield return StartCoroutine(LoadDice(itemData.ID, 0));
			yield return StartCoroutine(LoadDice(itemData.ID, 1));
			bLoaded = true;

			SetDiceDirection();
			// Random.Range with ints excludes the upper bound, so each die gets a value from 1 to
			// 4. The two zero delays make the first roll start at once.
			StartCoroutine(ShowDices(new int[]{UnityEngine.Random.Range(1, 5), UnityEngine.Random.Range(1, 5)}, -1, 0, 0));
		}

		private IEnumerator LoadDice(int id, int slot)
		{
			DiceTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.FindBase(id);
			if(param == null)
			{
				// An ID with no table entry leaves the slot null; SetDiceDirection skips null
				// slots.
				yield break;
			}

			string sPrefab = param.Model;
			Dice dice = MonoSingleton<ResourceMgr>.Instance.Instantiate<Dice>(sPrefab);
			dices[slot] = dice;
			// This InitialPos is replaced when SetDiceDirection runs after loading.
			dice.InitialPos = MonoSingleton<LobbyScene>.Instance.dicePos.transform.position;
			Helper.InitialTransform(dices[slot].gameObject);

			yield return null;
		}

		private IEnumerator ShowDices(int[] dicesValue, int chanceCardId, float remainTime, float waitTime)
		{
			yield return new WaitForSeconds(remainTime);
			ResetDices();
			yield return new WaitForSeconds(waitTime);
			DiceState = Player.eState.StartRoll;
			for(int i = 0; i < dices.Length; i++)
			{
				dices[i].InitPos(null, i, dicesValue[i], false);
				// A value of -2 makes a die stop at once instead of rolling; the random values
				// passed here are never -2.
				if(dicesValue[i] == -2)
				{
					dices[i].EndDice();
				}
				else
				{
					dices[i].StartRoll();
				}
			}
		}

		/// <summary> 나와 마주보지 않도록 주사위의 원점 방향 뒤집기(음수 곱하기) </summary>
		private void SetDiceDirection()
		{
			// With origin (0,0,-1), pos starts at (0,0,-5). Because x is 0, die 0 moves to x -1
			// and die 1 to x 1, and y is set to 1.19. That gives positions (-1, 1.19, -5) and (1,
			// 1.19, -5), both with Dir (0,0,1).
			Vector3 origin = Vector3.zero;

			origin  = new Vector3(0.0f, 0.0f, -1.0f);

			// dice direction
			for(int i = 0; i < dices.Length; i++)
			{
				Dice dice = dices[i];
				if(dice == null)
				{
					continue;
				}
				Vector3 pos = origin * 5.0f;
				
				if(pos.x == 0.0f)
				{
					pos.x = -1.0f;
					if(i == 1)
					{
						pos.x = 1.0f;
					}
				}
				else if(pos.z == 0.0f)
				{
					pos.z = -1.0f;
					if(i == 1)
					{
						pos.z = 1.0f;
					}
				}

				pos.y = 1.19f;

				dice.transform.position = pos;
				dice.InitialPos = pos;
				dice.Dir = -origin;
			}
		}

		private void ResetDices()
		{
			for(int i = 0; i < dices.Length; i++)
			{
				// Each die is reset to value 0 and deactivated before the next roll starts.
				dices[i].InitPos(null, i, 0, false);
				dices[i].Active(false);
			}
		}

		void Update()
		{
			if(DiceState == Player.eState.StartRoll)
			{
				if(dices[0].End && dices[1].End)
				{
					// The state moves to EndRoll before the next ShowDices starts, so later frames
					// do not start another coroutine while its delays run.
					DiceState = Player.eState.EndRoll;
					StartCoroutine(ShowDices(new int[]{UnityEngine.Random.Range(1, 5), UnityEngine.Random.Range(1, 5)}, -1, remainTime, waitTime));
				}
			}
		}
	}
}
