/*
 * Drives one cell of a mana bar. Init sets the empty colour for the player's index and sizes every
 * layer. InitMana, AddMana, MinusMana, Highlight and StopHighlight switch between the fill and
 * highlight layers and play animations or alpha tweens.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIManaCell : MonoBehaviour
    {
        public UIWidget cellWidget;
        public UISprite spEmptyMana;
        public UISprite spFillMana;
        public UISprite spHighlightMana;
        public Animation anim;

        /// <summary>
        /// Player indices outside 0–2 keep the existing empty sprite. All four widgets receive the
        /// same size.
        /// </summary>
        public void Init(int playerIndex, int w, int h)
        {
            switch (playerIndex)
            {
                case 0:
                    spEmptyMana.spriteName = "dicevalue_bar_none";
                    break;
                case 1:
                    spEmptyMana.spriteName = "dicevalue_bar_none(red)";
                    break;
                case 2:
                    spEmptyMana.spriteName = "dicevalue_bar_none(green)";
                    break;
            }
            cellWidget.SetDimensions(w, h);
            spEmptyMana.SetDimensions(w, h);
            spFillMana.SetDimensions(w, h);
            spHighlightMana.SetDimensions(w, h);
            NGUITools.SetActive(spHighlightMana.gameObject, false);
            NGUITools.SetActive(spFillMana.gameObject, false);


            // Disables any alpha tween left on the highlight, such as the ping-pong one added by
            // Highlight.
            if (spHighlightMana.gameObject.GetComponent<UITweener>() != null)
            {
                spHighlightMana.gameObject.GetComponent<UITweener>().enabled = false;
            }
            anim.transform.localPosition = Vector2.zero;
            spEmptyMana.transform.localPosition = Vector2.zero;
            spHighlightMana.transform.localPosition = Vector2.zero;

        }

        public void InitMana()
        {
            gameObject.SetActive(true);
            NGUITools.SetActive(spHighlightMana.gameObject, false);
            NGUITools.SetActive(spFillMana.gameObject, false);
            anim.Play("ManaCreate");
        }

        /// <summary>
        /// Shows the fill and flashes the highlight from white to transparent over 1 s.
        /// </summary>
        public void AddMana()
        {
            NGUITools.SetActive(spHighlightMana.gameObject, true);
            NGUITools.SetActive(spFillMana.gameObject, true);
            spHighlightMana.color = Color.white;
            TweenAlpha.Begin(spHighlightMana.gameObject, 1f, 0f);
            anim.Play("ButtonFalse");
        }


        /// <summary>
        /// Same flash as AddMana, but the fill is hidden, leaving the cell empty.
        /// </summary>
        public void MinusMana()
        {
            NGUITools.SetActive(spHighlightMana.gameObject, true);
            NGUITools.SetActive(spFillMana.gameObject, false);
            spHighlightMana.color = Color.white;
            TweenAlpha.Begin(spHighlightMana.gameObject, 1f, 0f);
            anim.Play("ButtonFalse");
        }

        /// <summary>
        /// Pulses the highlight between transparent and opaque every 0.49 s until StopHighlight or
        /// Init. The fill is hidden while it pulses.
        /// </summary>
        public void Highlight()
        {
            NGUITools.SetActive(spHighlightMana.gameObject, true);
            NGUITools.SetActive(spFillMana.gameObject, false);
            spHighlightMana.color = Color.white;
            TweenAlpha tween = UITweener.Begin<TweenAlpha>(spHighlightMana.gameObject, 0.49f);
            tween.from = 0;
            tween.to = 1f;
            tween.style = UITweener.Style.PingPong;


        }

        /// <summary>
        /// Shows the fill again, so this ends a highlight on a cell that should read as filled.
        /// </summary>
        public void StopHighlight()
        {
            NGUITools.SetActive(spHighlightMana.gameObject, false);
            NGUITools.SetActive(spFillMana.gameObject, true);
        }
    }
}
