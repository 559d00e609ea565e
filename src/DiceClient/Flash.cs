/*
 * Blinks a UI element by toggling its UISprite's enabled flag, or the whole GameObject when there
 * is no UISprite, every delay seconds after an optional startDelay. StartFlash loops while start
 * is true, and End clears it and leaves the element visible. With startOnEnable, OnEnable and
 * OnDisable start and stop the loop by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
    public class Flash : MonoBehaviour
    {
        // ---------------------------------------------------------------------------
        // Variables
        // ---------------------------------------------------------------------------

        public float startDelay = 0f;

        /// <summary>
        /// Frame delay
        /// </summary>
        public float delay = 0.3f;

        /// <summary>
        /// Start Flash if gameObject is active
        /// </summary>
        public bool startOnEnable = false;
        /// <summary>
        /// Loop condition for StartFlash; once End clears it, the loop exits at its next check
        /// after the current wait.
        /// </summary>
        bool start = false; // Flash control
        /// <summary>
        /// Current visibility; End resets it to false so the first toggle sets visible.
        /// </summary>
        bool active = false;


        private UISprite spr = null;
        Coroutine cr = null;

        // ---------------------------------------------------------------------------
        // Event Function
        // ---------------------------------------------------------------------------

        private void Awake()
        {
            spr = GetComponent<UISprite>();
        }

        private void OnEnable()
        {
            if (startOnEnable)
            {
                // Started by name so the matching StopCoroutine by name in OnDisable can stop it.
                StartCoroutine("StartFlash");
            }
        }

        private void OnDisable()
        {
            if (startOnEnable)
            {
                StopCoroutine("StartFlash");
            }
        }

        /// <summary>
        /// Flash 호출
        /// </summary>
        /// <returns></returns>
        public IEnumerator StartFlash()
        {
            if (startDelay > 0f)
            {
                yield return new WaitForSeconds(startDelay);
            }

            // Resets state first, so with delay 0.3 the element is visible at once, hides 0.3 s
            // later and shows again 0.3 s after that.
            End();
            start = true;

            while (start)
            {
                active = !active;
                if (spr == null)
                {
                    gameObject.SetActive(active);
                }
                else
                {
                    spr.enabled = active;
                }
                yield return new WaitForSeconds(delay);
            }
        }
        // ---------------------------------------------------------------------------
        // Public Function
        // ---------------------------------------------------------------------------

        /// <summary>
        /// Flash 활성화되어있다면 종료.
        /// </summary>
        public void End()
        {
            // If called while StartFlash waits, the loop exits without another toggle, so the
            // element stays visible.
            start = false;
            active = false;
            if (spr == null)
            {
                gameObject.SetActive(true);
            }
            else
            {
                spr.enabled = true;
            }
        }
    }
}
