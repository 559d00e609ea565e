/*
 * One selectable nickname entry: Set stores the owning UIInsertNickname and the name, and a click
 * hands this entry back to that owner. The owner toggles the check mark through SetUISelect and
 * SetUIDiable. A click before Set has no owner to call.
 */
using UnityEngine;

namespace DiceClient
{
    public class UINickNameItem : MonoBehaviour
    {
        public UILabel lbNickName;
        public UISprite spBG;
        public UISprite spCheck;

        private UIInsertNickname uiNickName;

        public string nickName = string.Empty;

        public void Set(UIInsertNickname _uiNickName, string _nickName)
        {
            uiNickName = _uiNickName;
            nickName = _nickName;
            lbNickName.text = _nickName;
        }

        public void OnClickNickName()
        {
            uiNickName.OnClickNickName(this);
        }

        public void SetUISelect()
        {
            NGUITools.SetActive(spCheck.gameObject, true);
        }

        public void SetUIDiable()
        {
            NGUITools.SetActive(spCheck.gameObject, false);
        }
    }
}
