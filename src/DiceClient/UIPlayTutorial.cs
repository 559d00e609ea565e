/*
 * Hooks one click callback, a named method on a MonoBehaviour of the given object, onto the
 * buttons of tutorial panels 1, 3, 4 and 5.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIPlayTutorial : MonoBehaviour
    {
        public GameObject tutorialPanel1;
        public GameObject tutorialPanel2;
        public GameObject tutorialPanel3;
        public GameObject tutorialPanel4;
        public GameObject tutorialPanel5;


        public void OnInit(GameObject obj, string method)
        {
            UIButton button = null;
            // One EventDelegate is built and shared. It targets the first MonoBehaviour found on
            // obj, so the method must exist on that component.
            EventDelegate delegate1 = new EventDelegate(obj.GetComponent<MonoBehaviour>(), method);

            button = tutorialPanel1.GetComponentInChildren<UIButton>();
            EventDelegate.Add(button.onClick, delegate1);

            button = tutorialPanel3.GetComponentInChildren<UIButton>();
            EventDelegate.Add(button.onClick, delegate1);

            button = tutorialPanel4.GetComponentInChildren<UIButton>();
            EventDelegate.Add(button.onClick, delegate1);

            button = tutorialPanel5.GetComponentInChildren<UIButton>();
            EventDelegate.Add(button.onClick, delegate1);

        }

    }

}
