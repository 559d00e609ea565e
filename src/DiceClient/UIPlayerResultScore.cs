/*
 * Fills one player's score card on the result screen: a name box and outline chosen by player
 * index 0 to 2, a rolled money value, the attack score, the goal count, and a win or lose banner.
 * The three NumberRollEffect labels are stopped and reset to 0 before MoveToTime rolls them to
 * their new values, so a reused card restarts from zero. The goal count comes from the server's
 * battleReward for the local player outside tutorial. It is fixed at 3 for the local player in
 * tutorial and is counted from completed pawns for everyone else.
 */
using UnityEngine;

namespace DiceClient
{
	public class UIPlayerResultScore : MonoBehaviour {

		public UISprite spNameBG;
		public UILabel lbUserName;
		public UILabel lbRankingScore;
		public UILabel lbAttackScore;
		public UILabel lbGoalChara;
		public GameObject lbWin;
		public GameObject lbLose;
		public Animation anim;

		private Player Owner;

		public void Set(Player player, sOnEndGame onEndGame, bool bWin)
		{
			Owner = player;

			bool isMyPlayer = player.Slot == GameMgr.Instance.MySlot;
			long gainMoney = onEndGame.changeMoneys[player.Slot];

			Helper.StopInit(lbRankingScore.GetComponent<Animation>());
			Helper.StopInit(lbAttackScore.GetComponent<Animation>());
			Helper.StopInit(lbGoalChara.GetComponent<Animation>());

			lbRankingScore.GetComponent<NumberRollEffect>().InitValue(0);
			lbAttackScore.GetComponent<NumberRollEffect>().InitValue(0);
			lbGoalChara.GetComponent<NumberRollEffect>().InitValue(0);

			bool isNegative = false;
			lbUserName.text = Owner.name;
			// An index outside 0 to 2 keeps the previous sprite and outline colour.
			switch(player.Index)
			{
			case 0: spNameBG.spriteName = "box_username_blue";
				break;
			case 1: spNameBG.spriteName = "box_username_green";
				break;
			case 2: spNameBG.spriteName = "box_username_red";
				break;
			}

			// A gain of zero counts as negative, so it is shown with no "+" prefix. In tutorial
			// every other player is treated as negative.
			if(isMyPlayer)
			{
				isNegative = gainMoney <= 0;
			}
			else
			{
				isNegative = gainMoney <= 0;

				if(GameMgr.Instance.IsTutorial())
				{
					isNegative = true;
				}
			}

			int goalPawnCount = 0;
			if(GameMgr.Instance.IsTutorial())
			{
				if(isMyPlayer)
				{
					goalPawnCount = 3;
				}
				else
				{
					// Counts pawns in the Complete state; GetPawn must return a pawn for each
					// index below MAX_PAWN_COUNT.
					for(int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
					{
						Pawn p = player.GetPawn(i);
						if(p.State == Pawn.eState.Complete)
						{
							goalPawnCount += 1;
						}
					}
				}
			}
			else
			{
				if(isMyPlayer)
				{
					goalPawnCount = onEndGame.battleReward.goalCnt;
				}
				else
				{
					for(int i = 0; i < Constants.MAX_PAWN_COUNT; i++)
					{
						Pawn p = player.GetPawn(i);
						if(p.State == Pawn.eState.Complete)
						{
							goalPawnCount += 1;
						}
					}
				}
			}

			// Only the prefix differs: a gain of 150 rolls to "+150", and -40 rolls to "-40".
			if(isNegative)
			{
				lbRankingScore.GetComponent<NumberRollEffect>().FowardAddString = string.Empty;
				lbRankingScore.GetComponent<NumberRollEffect>().MoveToTime(gainMoney);
			}
			else
			{
				lbRankingScore.GetComponent<NumberRollEffect>().FowardAddString = "+";
				lbRankingScore.GetComponent<NumberRollEffect>().MoveToTime(gainMoney);
			}

			lbAttackScore.GetComponent<NumberRollEffect>().MoveToTime(player.Score);
			lbGoalChara.GetComponent<NumberRollEffect>().MoveToTime(goalPawnCount);

			// Font Color
			lbUserName.fontSize = 40;
			lbUserName.color = Color.white;
			lbUserName.effectStyle = UILabel.Effect.Outline8;	
			lbUserName.effectDistance = new Vector2(3f, 3f);
			switch(player.Index)
			{
			case 0:
				lbUserName.effectColor = Helper.GetColor(20, 82, 114, 255);
				break;
			case 1:
				lbUserName.effectColor = Helper.GetColor(56, 84, 14, 255);
				break;
			case 2: 
				lbUserName.effectColor = Helper.GetColor(88, 20, 20, 255);
				break;
			}

			SetLabel(lbRankingScore, bWin);
			SetLabel(lbAttackScore, bWin);
			SetLabel(lbGoalChara, bWin);

			if(bWin)
			{
				NGUITools.SetActive(lbWin.gameObject, true);
				NGUITools.SetActive(lbLose.gameObject, false);

				// Resetting tweenFactor to 0 makes the banner tween start over on every Set.
				lbWin.GetComponent<TweenScale>().tweenFactor = 0f;
				lbWin.GetComponent<TweenScale>().PlayForward();
				anim.Play("PlayResult_WinAnim");
			}
			else
			{
				NGUITools.SetActive(lbWin.gameObject, false);
				NGUITools.SetActive(lbLose.gameObject, true);

				lbLose.GetComponent<TweenScale>().tweenFactor = 0f;
				lbLose.GetComponent<TweenScale>().PlayForward();
				anim.Play("PlayResult_LoseAnim");
			}
		}

		/// <summary>
		/// Both results use font size 40 with an outline; only the text and outline colours differ.
		/// </summary>
		public void SetLabel(UILabel lb, bool bWin)
		{
			if(bWin)
			{
				lb.fontSize = 40;
				lb.color = Color.white;
				lb.effectStyle = UILabel.Effect.Outline;	
				lb.effectDistance = new Vector2(1.5f, 1.5f);
				lb.effectColor = Helper.GetColor(20, 82, 114, 255);
			}
			else
			{
				lb.fontSize = 40;
				lb.color = Helper.GetColor(246, 84, 84, 255);
				lb.effectStyle = UILabel.Effect.Outline;	
				lb.effectDistance = new Vector2(1.5f, 1.5f);
				lb.effectColor = Helper.GetColor(40, 40, 40, 255);
			}
		}
	}
}
