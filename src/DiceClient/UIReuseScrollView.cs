// The game's own scroll view for recycled lists (UIReuseGrid): an NGUI scroll view that also
// tells listeners when the list is dragged and can be scrolled by a step from code.
using System;
using UnityEngine;

namespace DiceClient
{
    public class UIReuseScrollView : UIScrollView
    {
        /// <summary>
        /// True for a list that runs left to right; false (the default) for a list that runs
        /// top to bottom.
        /// </summary>
        public bool horizontal = false;

        /// <summary>
        /// Distance the content moves for a Scroll delta of 1.
        /// </summary>
        public float scrollStep = 100f;

        /// <summary>
        /// Raised every time the content moves because of a drag or a Scroll call.
        /// </summary>
        public Action onDrag;

        /// <summary>
        /// Moves the content like a mouse wheel would: a positive delta shows what lies above
        /// (or to the left), a negative one what lies below (or to the right).
        /// </summary>
        public void Scroll(float delta)
        {
            Vector3 move = horizontal ? new Vector3(delta * scrollStep, 0f, 0f) : new Vector3(0f, -delta * scrollStep, 0f);
            MoveContent(move);
        }

        /// <summary>
        /// NGUI sends OnDrag to the object under a dragging touch; the content follows the touch
        /// along the list's axis.
        /// </summary>
        void OnDrag(Vector2 delta)
        {
            Vector3 move = horizontal ? new Vector3(delta.x, 0f, 0f) : new Vector3(0f, delta.y, 0f);
            MoveContent(move);
        }

        private void MoveContent(Vector3 move)
        {
            transform.localPosition = transform.localPosition + move;

            if (onDrag != null)
                onDrag();
        }
    }
}
