/*
 * Attaches an emotion identifier string to a game object, with no behaviour.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIEmotionData : MonoBehaviour
    {
        public string emotionID;
    }
}
