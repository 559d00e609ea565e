/*
 * Displays a tip message with one matching screenshot; its OK button hides the panel and moves the
 * play scene to its next state.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIPanelTip : MonoBehaviour
    {
        public UILabel lbExplain;
        public UITexture[] texScreenShots;
        public GameObject ok;

        public void Show(bool show, string msg, int texIndex)
        {
            gameObject.SetActive(show);
            lbExplain.text = msg;

            if (show == true)
            {
                for (int i = 0; i < texScreenShots.Length; ++i)
                {
                    // Only the texture at texIndex is shown, and -1 or an index past the end hides
                    // them all. When hiding, the textures are left as they are.
                    if (i == texIndex)
                        texScreenShots[i].gameObject.SetActive(true);
                    else
                        texScreenShots[i].gameObject.SetActive(false);
                }
            }
        }

        public void OnBtnOk()
        {
            Show(false, string.Empty, -1);

            MonoSingleton<BasePlayScene>.Instance.NextState();
        }
    }
}
