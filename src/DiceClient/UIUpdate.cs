/*
 * IUIScene component whose next button switches the UI manager to the Login scene, while its
 * previous button does nothing.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIUpdate : MonoBehaviour, IUIScene
    {
        public void OnBtnNext()
        {
            MonoSingleton<UIMgr>.Instance.ChangeScene("Login", "Login", "Prefab/UI/Scene/Login/UILogin.prefab");
        }

        public void OnBtnPrev()
        {
        }
    }
}
