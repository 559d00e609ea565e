/*
 * A skill button for one pawn on the play screen. SetSkillIcon binds the pawn and both icons and
 * sets the first cooldown overlay: fully covered for the local player's pawns and empty for
 * others. UpdateSkillInfo takes a usability condition and, for the local player's pawns only,
 * shows either the remaining cooldown number and overlay fill or the highlight. Lock, highlight
 * and use-button actions also ignore pawns owned by other players. Using the skill first makes the
 * pawn the main one of its carriage, then asks its owner to use it, and advances the tutorial
 * state when in the tutorial.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace DiceClient
{
	public class UISkill : MonoBehaviour
	{		
		public UISprite	spSkillIcon;
		public UISprite spSkillIconCoolTime;
		public GameObject goSkill;

		public GameObject goCardAtHandPos;
		public GameObject goCardAtBoardPos;
		public GameObject check;
		public UILabel labelCoolTime;

		public UILock uiLock;
		public GameObject highlight;
		public GameObject btnHighlight;
		public UIButton btnSkillOn;
		public Animation aniHighlight;

		public UILabel	lbUse;
		public UILabel	lbMana;
		public GameObject bg;

		private Pawn		ownerPawn;
		private bool		beforeCondition;

		public void SetSkillIcon(bool isMine, Pawn pawn, string atlasName, string iconName, int mana)
		{
			ownerPawn			= pawn;

			// The cooldown sprite uses the same atlas and icon, so it can cover the icon as a fill
			// overlay.
			spSkillIcon.atlas				    = MonoSingleton<UIMgr>.Instance.GetAtlas(atlasName);
			spSkillIcon.spriteName			    = iconName;
			spSkillIconCoolTime.atlas           = MonoSingleton<UIMgr>.Instance.GetAtlas(atlasName);
			spSkillIconCoolTime.spriteName      = iconName;

			if( isMine )
			{
				// A fill of 1 covers the icon completely with the cooldown overlay.
				spSkillIconCoolTime.fillAmount = 1;
				uiLock.Init();
			}
			else
			{
				uiLock.Active(false);
				spSkillIconCoolTime.fillAmount = 0;
			}

			lbUse.text = NJGLocalization.Get("play_skill_use");
			lbMana.text = mana.ToString();

			Enable(true);
			highlight.SetActive(false);
			check.SetActive(false);
			labelCoolTime.gameObject.SetActive(false);
		}

		public void UpdateSkillInfo( Pawn pawn, bool condition )
		{
			// Adopts the pawn if SetSkillIcon has not bound one yet. Lock, UnLock, LockImmediate,
			// Complete, Highlight and the button handlers read ownerPawn and depend on it being
			// set.
			if( ownerPawn == null )
			{
				ownerPawn = pawn;
			}
			// A completed pawn keeps its last display and is not refreshed.
			if (pawn.State == Pawn.eState.Complete)
			{
				return;
			}

			lbMana.text = pawn.SkillMana.ToString();
			
			if (ownerPawn.Owner.IsMine)
			{
				labelCoolTime.gameObject.SetActive(false);
				
				if (condition == false )
				{
					if( pawn.SkillCoolTime > 0 )
					{
						labelCoolTime.gameObject.SetActive(true);
						labelCoolTime.text = pawn.SkillCoolTime.ToString();
					}
					// A cooldown of 0, or a pawn that is not on the board, fully covers the icon.
					// Otherwise the fill is cooldown / 3, so 2 turns gives 0.67 and 3 turns gives
					// 1.
					if( pawn.SkillCoolTime == 0 || pawn.IsOnBoard() == false )
					{
						spSkillIconCoolTime.fillAmount = 1;
					}
					else
					{
						spSkillIconCoolTime.fillAmount = (float)pawn.SkillCoolTime / 3.0f;
					}

					highlight.SetActive(false);
					btnHighlight.SetActive(false);
				}
				else
				{
					// When the skill is usable, the overlay is cleared and both highlights are
					// shown.
					spSkillIconCoolTime.fillAmount = 0;
					highlight.SetActive(true);
					btnHighlight.SetActive(true);
				}
			}

			beforeCondition		= condition;
		}

		public void Lock(bool bySkill)
		{
			if (ownerPawn.Owner.IsMine == false)
			{
				return;
			}
			uiLock.Lock(bySkill);
		}

		public void UnLock()
		{
			if (ownerPawn.Owner.IsMine == false)
			{
				return;
			}
			uiLock.UnLock();
		}

		public void LockImmediate(bool lockUI)
		{
			if (ownerPawn.Owner.IsMine == false)
			{
				return;
			}
			uiLock.Active(lockUI);
		}

		public void Complete()
		{
			if (ownerPawn.Owner.IsMine)
			{
				spSkillIconCoolTime.fillAmount = 1.0f;				
				labelCoolTime.gameObject.SetActive(false);
			}
			check.SetActive(true);
		}

		public void Enable( bool enable )
		{
			GetComponent<UIButton>().enabled = enable;
		}

		public void Highlight(bool on)
		{
			if (highlight == null || ownerPawn.Owner.IsMine == false)
			{
				return;
			}

			if (on == false)
			{
				highlight.SetActive(on);
				btnHighlight.SetActive(on);
			}
			else
			{
				// Turning the highlight on delays only the flash animation, by 0.8 seconds. The
				// use button below is shown at once.
				Invoke("PlayHighlightAni", 0.8f);
			}
			btnSkillOn.gameObject.SetActive(on);
		}

		void PlayHighlightAni()
		{
			aniHighlight.Play("BtnUseSkill_SpriteFlash");
		}

		public void Active( bool active )
		{
			if( bg != null )
			{
				bg.SetActive(active);
			}
			
			gameObject.SetActive(active);
		}

		public IEnumerator IEPlayIntro()
		{
			// The intro is skipped for a button that Enable has turned off.
			if (GetComponent<UIButton>().enabled == false)
			{
				yield break;
			}

			Active(true);

			// Grows from zero to full size in 0.3 seconds with an overshoot. The coroutine ends
			// without waiting for the tween.
			gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
			gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBack);
		}

		public void OnBtnUseSkill()
		{
			if (ownerPawn.Owner.IsMine == false)
			{
				return;
			}

			if (ownerPawn.MyCarriage != null)
			{
				// The carriage switches its main pawn before the skill is used, so that this pawn
				// is the main one when the owner uses it.
				ownerPawn.MyCarriage.ChangeMainPawn(ownerPawn);
			}

			ownerPawn.Owner.UseSkill(ownerPawn);
			if (MonoSingleton<GameMgr>.Instance.IsTutorial())
				MonoSingleton<BasePlayScene>.Instance.NextState();
		}

		public void HideBtnUseSkill()
		{
			btnSkillOn.gameObject.SetActive(false);
		}

		public void OnBtnShowSkillInfo()
		{
			ownerPawn.Owner.GetUIPlayerInfo().ShowPreviewSkillInfo(ownerPawn.Index);
		}

		public void OnBtnHideSkillInfo()
		{
			ownerPawn.Owner.GetUIPlayerInfo().HidePreviewSkillInfo();
		}

		public bool IsActiveSkillBtn()
		{
			// Reports only the button's own active flag, not whether its parents are active.
			return btnSkillOn.gameObject.activeSelf;
		}
	}	
}
