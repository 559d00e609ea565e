using UnityEngine;

namespace DiceClient
{
    /// <summary>
    /// Copies the public value into the sibling UISlider every frame, so value can be animated or
    /// set from the inspector.
    /// </summary>
    public class UISliderUpdate : MonoBehaviour
    {
        public float value = 0.0f;
        private UISlider slider;

        // Use this for initialization
        void Start()
        {
            slider = GetComponent<UISlider>();
        }

        // Update is called once per frame
        void Update()
        {
            // Does nothing when no UISlider is on the same object.
            if (slider == null)
            {
                return;
            }
            slider.value = value;
        }
    }
}
