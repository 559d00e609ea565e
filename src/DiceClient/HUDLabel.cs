/*
 * Keeps a UI label pinned over a world object. SetText fills the label's text and colour and
 * stores the placement options, and Update reprojects the Parent's position each frame: through
 * the main camera to the screen, then into the UI camera's space. Parent must be assigned before
 * SetText, because both methods do nothing while it is null.
 */
using UnityEngine;
using DG.Tweening;

namespace DiceClient
{
    public class HUDLabel : MonoBehaviour
    {
        public GameObject Parent { set; get; }

        private UILabel label;
        private bool followParentTail;
        private float height;

        public void Active(bool active)
        {
            gameObject.SetActive(active);
        }

        public void SetText(string text, Color color, bool followParentTail, float height = 0f)
        {
            if (Parent == null)
            {
                return;
            }

            if (label == null)
            {
                label = GetComponentInChildren<UILabel>();
            }

            label.text = text;
            label.color = color;

            this.followParentTail = followParentTail;
            this.height = height;
        }

        void Update()
        {
            if (Parent == null)
            {
                return;
            }

            Vector3 pos = Vector3.zero;
            
            pos.x = Parent.transform.position.x;
            pos.y = Parent.transform.position.y + height;
            pos.z = Parent.transform.position.z;

            Vector2 screenPos = Vector2.zero;

            if (!followParentTail)
            {
                screenPos = Camera.main.WorldToScreenPoint(pos);
            }
            else
            {
                // Tail mode shifts the tracked point 0.8 units against the Parent's facing, so a
                // Parent at the origin facing +Z is tracked at (0, height, -0.8).
                Vector3 dir = Vector3.zero;
                dir = -Parent.transform.forward;
                dir *= 0.8f;
                screenPos = Camera.main.WorldToScreenPoint(pos + dir);
            }
            
            transform.position = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
        }
    }
}
