/*
 * Counts a UILabel's number from one value to another, one step per rendered frame, then shows the
 * exact end value and runs the optional callback; Using is true while a count runs.
 */
using UnityEngine;
using System.Collections;

namespace DiceClient
{
    public class EffNumbering : MonoBehaviour
    {
        private double from;
        private double to;
        private float factor = 0;
        private UILabel label;
        private string format;
        private float speed = 1;

        public bool Using { get; private set; }

        public delegate void Callback();

        private Callback callback;

        void Start()
        {
            Using = false;
        }

        public void StartNumbering(long from, long to, UILabel label, string format, float duration, Callback callback = null)
        {
            Using = true;
            this.from = from;
            this.to = to;
            this.factor = 0;
            this.label = label;
            this.format = format;
            // speed is chosen so each frame adds fixedDeltaTime / duration to factor: a duration
            // of 1 s with a 0.02 s fixed step adds 0.02 per frame, about 51 frames. The pace
            // follows the frame rate, not fixed steps.
            this.speed = Mathf.Abs(to - from) / (duration / Time.fixedDeltaTime);
            this.callback = callback;
            StartCoroutine(StartNumbering());
        }

        private IEnumerator StartNumbering()
        {
            while (factor <= 1)
            {
                double v = from * (1 - factor) + to * factor;
				label.text = string.Format(format, (ulong)v);
                // When from equals to, the step is NaN, so the loop ends after one frame and the
                // end value is shown.
                factor += (1f / Mathf.Abs((float)to - (float)from)) * speed;
                yield return null;
            }

            label.text = string.Format(format, to);
            Using = false;
            if (callback != null)
            {
                callback();
            }
        }
    }
}
