/*
 * A popup describing a pawn's skill. Show picks the card background from the player's index and
 * fills the icon, name, description, target and mana from the pawn's skill parameters. In the
 * tutorial, the use button only advances the tutorial. Otherwise it sends a skill request to the
 * game server and applies the skill locally, but refuses while an earlier request is still
 * pending. Cancel logs the action and hides the popup, except in the tutorial, where it does
 * nothing.
 */
using UnityEngine;

namespace DiceClient
{
	public class UISkillInfo : MonoBehaviour
	{		
		public UISprite		bg;
		public UISprite		sprIcon;
		public UILabel		labelName;
		public UILabel		labelExplain;
		public UILabel		labelTarget;
		public UILabel		lbMana;
		
		private Player		currentPlayer;
		private Pawn		currentPawn;

		public void Show(Player player, Pawn pawn, bool disableBtnClose)
		{
			currentPlayer			= player;
			currentPawn				= pawn;

			// A player index outside 0 to 2 leaves the previous background sprite in place.
			if(currentPlayer.Index == 0)
				bg.spriteName = "background_skillcard_blue";
			else if(player.Index == 1)
				bg.spriteName = "background_skillcard_red";
			else if(player.Index == 2)
				bg.spriteName = "background_skillcard_green";

			sprIcon.atlas		= MonoSingleton<UIMgr>.Instance.GetAtlas(pawn.ParamSkill.AtlasName);
			sprIcon.spriteName	= pawn.ParamSkill.SkillIcon;
			
			labelName.text		= NJGLocalization.Get(pawn.ParamSkill.SkillName);
			labelExplain.text	= NJGLocalization.Get(pawn.ParamSkill.SkillDec);
			labelTarget.text	= NJGLocalization.Get(pawn.ParamSkill.TargetUIName);
			lbMana.text			= pawn.SkillMana.ToString();

			bool isCondition = pawn.IsActivateSkill();

			gameObject.SetActive(true);
		}

		public void OnBtnUse()
		{
			if (MonoSingleton<GameMgr>.Instance.IsTutorial())
				MonoSingleton<BasePlayScene>.Instance.NextState();
			else
				UseSkill(currentPawn);

			gameObject.SetActive(false);
		}

		public void UseSkill(Pawn pawn)
		{
			if (MonoSingleton<GameMgr>.Instance.IsTutorial() == false)
			{
				// Only one skill request can be pending. A second attempt shows a one-second
				// message and closes the popup without using the skill.
				if (MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.RequestingUseSkill)
				{
					currentPlayer.SetAutoClearMsg(NJGLocalization.Get("play_already_using_skill"), 1.0f);
					gameObject.SetActive(false);
					return;
				}
				MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUsingSkill(pawn);
				
				MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "UISkillInfo_OnBtnUse", null);
			}
			// The pawn applies the skill locally right after the request is sent, and also when
			// UseSkill is called directly during the tutorial.
			pawn.UseSkill();
		}

		public void OnBtnCancel()
		{
			if (MonoSingleton<GameMgr>.Instance.IsTutorial())
				return;
			MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.User, "UISkillInfo_OnBtnCancel", null);
			gameObject.SetActive(false);
		}

		public Vector3 GetUseBtnPos()
		{
			return Vector3.zero;
		}
	}
}
