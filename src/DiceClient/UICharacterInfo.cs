/*
 * Shows one character slot in one of three looks, records which in Type, and gates the selection
 * marker on it. Init passes null for an add slot or a character for its icon and level. ShowSelect
 * toggles the selection marker only for character slots.
 */
namespace DiceClient
{
	using UnityEngine;
    using static DiceClient.UserInfo;

	public class UICharacterInfo : MonoBehaviour
	{
		public enum InfoType
		{
			None,
			Lock,
			SelectAdd,
			Character,
		}

		public sCharacterInfo CharInfo { get; private set; }
		public InfoType Type { get; private set; }

		public GameObject goSelectAdd;
		public GameObject goLock;
		public GameObject goSelectable;
		public GameObject goNoaml;

		public UISprite spIcon;
		public UIGradeWidget uiGrade;
		public UILabel lbFormatSort;
		public UILabel lbCharacterLevel;

		public void Init(sCharacterInfo _charInfo)
		{
			CharInfo = _charInfo;

			// This runs before Type is updated, so the marker is hidden only if the slot last
			// showed a character.
			ShowSelect(false);

			if (_charInfo == null)
			{
				SetCharSelectAdd();
			}
			else
			{
				SetCharInfo();

				// The icon's sprite name comes from the character table row for this character's
				// ID.
				CharacterTable.Base.Param charParam = GameMgr.Instance.GameTableData.CharData.FindBase(CharInfo.ID);
				spIcon.spriteName = charParam.Icon;

				lbCharacterLevel.text = CharInfo.level.ToString();
			}
		}

		private void SetCharLock()
		{
			NGUITools.SetActive(goSelectAdd, false);
			NGUITools.SetActive(goLock, true);
			NGUITools.SetActive(goNoaml, false);

			Type = InfoType.Lock;
		}

		private void SetCharInfo()
		{
			NGUITools.SetActive(goSelectAdd, false);
			NGUITools.SetActive(goLock, false);
			NGUITools.SetActive(goNoaml, true);

			Type = InfoType.Character;
		}

		private void SetCharSelectAdd()
		{
			NGUITools.SetActive(goSelectAdd, true);
			NGUITools.SetActive(goLock, false);
			NGUITools.SetActive(goNoaml, false);

			Type = InfoType.SelectAdd;
		}

		/// <summary>
		/// Ignored unless the slot shows a character, so add and lock slots never show the marker.
		/// </summary>
		public void ShowSelect(bool flag)
		{
			if (Type != InfoType.Character)
				return;

			NGUITools.SetActive(goSelectable, flag);
		}
	}
}
