/*
 * Wires one click handler to the first UIButton inside each of the five tutorial panels. The
 * handler is named by a method string and targets the first MonoBehaviour on the given object.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIWaitRoomTutorial : MonoBehaviour
    {
        public GameObject tutorialPanel1;
        public GameObject tutorialPanel2;
        public GameObject tutorialPanel3;
        public GameObject tutorialPanel4;
        public GameObject tutorialPanel5;

        public void OnInit(GameObject obj, string method)
        {
            UIButton btn = null;
            // This single delegate is added to every button, so all five panels call the same
            // method.
            EventDelegate ed = new EventDelegate(obj.GetComponent<MonoBehaviour>(), method);

            btn = tutorialPanel1.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, ed);

            btn = tutorialPanel2.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, ed);

            btn = tutorialPanel3.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, ed);

            btn = tutorialPanel4.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, ed);

            btn = tutorialPanel5.GetComponentInChildren<UIButton>();
            EventDelegate.Add(btn.onClick, ed);
        }
    }
}
