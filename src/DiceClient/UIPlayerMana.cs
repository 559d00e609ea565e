/*
 * Shows a player's mana as a row of cell widgets plus a "current / max" label, and animates the
 * row filling or draining. InitMana must run first: it destroys any earlier cells, sizes the grid
 * so the maximum fits the widget width, creates one cell per mana point and sets isInit, which
 * PlayModify requires. SkipInit sets a state at once. IEPlayInit, IEPlayAdd and IEPlayMinus step
 * through the cells on timers and hold isPlay true while they run. Highlight waits for isPlay to
 * clear before marking cells. OnDisable clears both flags, so a disabled bar ignores PlayModify
 * until InitMana runs again.
 */
using UnityEngine;
using System.Collections;

namespace DiceClient
{
	public class UIPlayerMana : MonoBehaviour {

		/// <summary>
		/// Stays -1 until InitMana sets it. It is the integer divisor of the widget width, so a
		/// maximum of zero makes that division throw.
		/// </summary>
		private int maxMana = -1;

		[SerializeField]
		public UISprite spManaIcon;
		[SerializeField]
		public UILabel lbMana;
		[SerializeField]
		public UILabel labelCurrentMana;
		[SerializeField]
		public UILabel lbAddtiveMana;

		[SerializeField]
		public UIGrid grid;

		//PlayerManaBG 의 라벨들을 잘 정렬하기 위한 위젯
		private UIWidget playerManaWidget;

		/// <summary>
		/// Cell i stands for the (i+1)th mana point. InitMana rebuilds this array with maxMana
		/// entries.
		/// </summary>
		private UIManaCell[] lUIManaCell = null;

		private bool isInit = false;

		private bool isPlay = false;
				
		private int playerIndex;

		void OnDisable()
		{
			isInit = false;
			isPlay = false;
		}

		public void InitMana(int playerIndex, int _maxMana)
		{
			// Stops any fill or drain coroutine still indexing the cells that are about to be
			// destroyed.
			StopAllCoroutines();
			this.playerIndex = playerIndex;
			maxMana = _maxMana;

			if(lUIManaCell != null)
			{
				for(int i = 0; i < lUIManaCell.Length; i++)
				{
					// Destroy takes effect only at the end of the frame, so the old cells are
					// detached first; otherwise grid.Reposition below would still lay them out.
					lUIManaCell[i].transform.parent = null;
					Destroy(lUIManaCell[i].gameObject);
					lUIManaCell[i] = null;
				}
			}


			if (null == playerManaWidget)
			{
				playerManaWidget = GetComponent<UIWidget>();
			}

			float padding = 8.004f;

			// Example: width 400 and maxMana 10 give cellWidth 40, and the grid moves right by 20
			// so the first cell's centre sits half a cell in. Each cell gets (int)(40 + 8.004) =
			// 48, so neighbouring cells overlap slightly.
			grid.cellWidth = playerManaWidget.width/ maxMana;
			Vector3 gridPos = grid.transform.localPosition;
			gridPos.x = grid.cellWidth / 2;
			grid.transform.localPosition = gridPos;

			float cellWidth = grid.cellWidth + padding;

			lUIManaCell = new UIManaCell[maxMana];
			for(int i = 0; i < maxMana; i++)
			{
				GameObject o = ResourceMgr.Instance.Instantiate("Prefab/UI/Scene/Play/UIManaCell.prefab", true);
				o.transform.parent = grid.transform;
				o.transform.localScale = Vector3.one;
				o.transform.localPosition = Vector3.zero;
				o.transform.position = Vector3.zero;
				lUIManaCell[i] = o.GetComponent<UIManaCell>();
				lUIManaCell[i].Init(playerIndex, (int)cellWidth, playerManaWidget.height);
			}

			grid.Reposition();

			// The icon and the label stay hidden until SkipInit or IEPlayInit shows them.
			NGUITools.SetActive(spManaIcon.gameObject, false);
			lbMana.text = string.Empty;

			isInit = true;
		}

		/// <summary>
		/// Empties every cell and then fills the first mana cells without animation; mana must not
		/// exceed the cell count.
		/// </summary>
		public void SkipInit(int mana, int maxMana)
		{
			isPlay = false;
			NGUITools.SetActive(spManaIcon.gameObject, true);
			
			for(int i = 0; i < lUIManaCell.Length; i++)
			{
				lUIManaCell[i].InitMana();
			}

			for(int i = 0; i < mana; i++)
			{
				lUIManaCell[i].AddMana();
			}

			lbMana.text = Helper.Bold(string.Format("{0} / {1}", mana, maxMana));
		}

		public IEnumerator IEPlayInit()
		{
			isPlay = true;
			NGUITools.SetActive(spManaIcon.gameObject, true);
			if(spManaIcon.GetComponent<Animation>() != null)
			{
				spManaIcon.GetComponent<Animation>().Play();
			}

			yield return new WaitForSeconds(0.05f);

			float totalTime = 0.75f;
			{
				// The 0.75 s is spread over all cells: 10 cells reset 0.075 s apart.
				float cellTime = totalTime / this.lUIManaCell.Length;

				for(int i = 0; i < lUIManaCell.Length; i++)
				{
					lUIManaCell[i].InitMana();

					yield return new WaitForSeconds(cellTime);
				}
			}

			// The label uses the stored maxMana, not a parameter.
			lbMana.text = Helper.Bold(string.Format("{0} / {1}", 0, maxMana));

			if(lbMana.GetComponent<Animation>() != null)
			{
				lbMana.GetComponent<Animation>().Play();
			}
			isPlay = false;
			yield break;
		}

		public void PlayModify(float delay, float curMana, float modMana)
		{
			// StartCoroutine cannot run on an inactive object, and the cells exist only after
			// InitMana.
			if(gameObject.activeSelf == false)
			{
				return;
			}

			if(isInit == false)
			{
				return;
			}

			// The values are truncated to int. Equal values take the minus path, whose loop does
			// not run, so only the label animation and the tint play.
			if(modMana - curMana > 0)
			{
				StartCoroutine(IEPlayAdd(delay, (int)curMana, (int)modMana));
			}
			else
			{
				StartCoroutine(IEPlayMinus(delay, (int)curMana, (int)modMana));
			}
		}

		IEnumerator IEPlayAdd(float delay, int curMana, int modMana)
		{
			isPlay = true;

			// In tutorial this wait and the per-cell waits are skipped, so all cells fill in one
			// frame.
			if(false == GameMgr.Instance.IsTutorial())
			{
				yield return new WaitForSeconds(delay);
			}

			if(labelCurrentMana.GetComponent<Animation>() != null)
			{
				labelCurrentMana.GetComponent<Animation>().Play();
			}
			
			// 코스트 상승시
			if( null != lbAddtiveMana)
			{
			Color color = Color.white;
			
			color = Helper.GetColor(84, 232, 44, 255) ;

				lbAddtiveMana.color = color;
				color.a = 0f;
				TweenColor.Begin(lbAddtiveMana.gameObject, 1, color);
			}
			float totalTime = 1.5f;

			{
				// The step time comes from the total cell count, not the number of cells changed:
				// with 10 cells each step is 0.15 s, so adding 3 mana takes 0.45 s.
				float cellTime = totalTime / this.lUIManaCell.Length;

				for(int i = curMana; i < modMana; i++)
				{
					lUIManaCell[i].AddMana();

					if(false == GameMgr.Instance.IsTutorial())
					{
						yield return new WaitForSeconds(cellTime);
					}
				}
			}

			isPlay = false;
		}

		IEnumerator IEPlayMinus(float delay, int curMana, int modMana)
		{
			isPlay = true;
			// This delay is not skipped in tutorial, unlike the one in IEPlayAdd.
			yield return new WaitForSeconds(delay);

			if(labelCurrentMana.GetComponent<Animation>() != null)
			{
				labelCurrentMana.GetComponent<Animation>().Play();
			}

			if( null != lbAddtiveMana)
			{
				Color color = Color.white;
					color = Helper.GetColor(255, 88, 88, 255);

				lbAddtiveMana.color = color;
				color.a = 0f;
				TweenColor.Begin(lbAddtiveMana.gameObject, 1, color);
			}
			float totalTime = 0.75f;

			{
				float cellTime = totalTime / this.lUIManaCell.Length;

				// Drains from the top down: current 7 and target 4 empty cells 6, 5 and 4. The
				// icon animation replays for each cell.
				for(int i = curMana - 1; i >= modMana; i--)
				{
					if(spManaIcon.GetComponent<Animation>() != null)
					{
						spManaIcon.GetComponent<Animation>().Play();
					}
					lUIManaCell[i].MinusMana();

					yield return new WaitForSeconds(cellTime);
				}
			}
			
			isPlay = false;
		}

		public IEnumerator Highlight(bool on, int curMana, int manaCost)
		{
			if(on)
			{
				if(isPlay)
				{
					// Waits for a running fill or drain to finish so it does not change cells
					// under the highlight.
					while(isPlay)
					{
						yield return null;
					}
				}

				// Marks the top manaCost filled cells, so current 6 and cost 2 highlight cells 5
				// and 4. manaCost must not exceed curMana.
				for(int i = curMana - 1; i >= (curMana - manaCost); i--)
				{
					lUIManaCell[i].Highlight();
				}
			}
			else
			{
				for(int i = 0; i < curMana; i++)
				{
					lUIManaCell[i].StopHighlight();
				}
			}
		}
	}
}
