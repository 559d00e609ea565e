/*
 * Shows a server-wait message by writing the given text into its label.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIWaitServerPanel : MonoBehaviour
    {
        public UILabel lbMsg;

        public void Set(string msg)
        {
            lbMsg.text = msg;
        }
    }
}
