/*
 * Once StartFade is called, pulses a tk2dSprite's alpha between 1 and 0 in FixedUpdate. End stops
 * the pulse and restores full opacity.
 */
using UnityEngine;

namespace DiceClient
{
    public class tk2DSprFade : MonoBehaviour
    {
        private tk2dSprite spr = null;

        private Color color;
        private float f;
        private bool fadeIn = false;

        private bool startFade = false;
        public float duration = 1f;

        void Start()
        {
            spr = GetComponent<tk2dSprite>();
            color = spr.color;

            // Alpha step per fixed tick, computed once. With duration 1 and fixedDeltaTime 0.02 it
            // is 0.02, so each fade takes 50 ticks. Changing duration later has no effect.
            f = 1 / (duration / Time.fixedDeltaTime);
        }

        void FixedUpdate()
        {
            if (startFade == false)
                return;

            //TweenColor : 트윈 적용안함
            if (fadeIn == false)
            {
                // fadeIn false means fading out; on reaching 0 the direction flips.
                color.a -= f;
                if (color.a <= 0)
                {
                    color.a = 0;
                    fadeIn = true;
                }
            }
            else
            {
                color.a += f;
                if (color.a >= 1)
                {
                    color.a = 1;
                    fadeIn = false;
                }
            }
            spr.color = color;
        }

        public void StartFade()
        {
            startFade = true;
        }

        public void End()
        {
            startFade = false;
            // spr is null until Start has run; only alpha is reset.
            if (spr != null)
            {
                color.a = 1;
                spr.color = color;
            }
        }
    }
}
