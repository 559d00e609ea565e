/*
 * Shows a Roll button in the corner of the screen. On each press it finds the Dice objects in the
 * scene, gives each one the same forward direction and an InitPos reset, places it at a fixed
 * start point and starts its roll; Awake sets up the sound manager first.
 */
using UnityEngine;

namespace DiceClient
{
    public class DiceScene : MonoBehaviour
    {
        Vector3 dir = new Vector3(0, 0, 1);
        /// <summary>
        /// Index 0 and 1 are the start points for the two-dice case and index 2 is the centre point
        /// used when only one die exists.
        /// </summary>
        Vector3[] pos = new Vector3[] { new Vector3(1, 1.19f, -5), new Vector3(-1, 1.19f, -5), new Vector3(0, 1.19f, -5) };
        void Awake()
        {
            MonoSingleton<SoundManager>.Instance.Oninit();
        }


        void OnGUI()
        {
            if (GUI.Button(new Rect(Screen.width - 160, Screen.height - 70, 150, 60), "Roll"))
            {
                Dice[] diceArray = FindObjectsOfType<Dice>();
                // With more than two dice only the first two returned are rolled; their InitPos
                // gets true, while a lone die gets false.
                if (diceArray.Length > 1)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        diceArray[i].Dir = dir;
                        diceArray[i].InitPos(null, 0, 2, true);
                        diceArray[i].transform.position = pos[i];
                        diceArray[i].StartRoll();
                    }
                }
                else if (diceArray.Length == 1)
                {
                    diceArray[0].Dir = dir;
                    diceArray[0].InitPos(null, 0, 2, false);
                    diceArray[0].transform.position = pos[2];
                    diceArray[0].StartRoll();
                }
            }
        }
    }
}
