/*
 * Badge that shows either a number or a new marker: Set shows the background and count label and
 * hides goNew, while SetNew hides both and shows goNew.
 */
namespace DiceClient
{
    using UnityEngine;

    public class UIGuideDot : MonoBehaviour
    {
        public UISprite spBG;
        public UILabel lbCnt;
        public GameObject goNew;

        public void Set(int cnt)
        {
            spBG.enabled = true;
            NGUITools.SetActive(lbCnt.gameObject, true);

            if (goNew != null)
            {
                NGUITools.SetActive(goNew.gameObject, false);
            }

            // The count is shown as given, so zero or a negative number is displayed too.
            lbCnt.text = "" + cnt;
            Helper.ToBold(lbCnt);
        }

        public void SetNew()
        {
            spBG.enabled = false;
            NGUITools.SetActive(lbCnt.gameObject, false);

            if (goNew != null)
            {
                NGUITools.SetActive(goNew.gameObject, true);
            }
        }
    }
}
