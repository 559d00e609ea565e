// The game's own floating message ("toast"): UIMgr.ShowPopupMessage puts a short text on the
// front UI layer, where it stays a moment, then rises and fades out.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
    /// <summary>
    /// Lives on the Prefab/UIPopupMessage object that UIMgr loads under the front UI root. Each
    /// Add copies the template label, shows the text in the given colours and removes the copy
    /// once it has faded. A newer message pushes the ones still shown up by one line.
    /// </summary>
    public class UIPopupMessage : MonoBehaviour
    {
        /// <summary>
        /// Template label; it stays hidden and is copied for every message.
        /// </summary>
        public UILabel lbMessage;

        /// <summary>
        /// Seconds a message stays fully visible.
        /// </summary>
        public float showTime = 1.5f;

        /// <summary>
        /// Seconds a message takes to fade out.
        /// </summary>
        public float fadeTime = 0.5f;

        /// <summary>
        /// Distance a message rises while it fades.
        /// </summary>
        public float riseDistance = 40f;

        /// <summary>
        /// Distance an older message moves up when a new one comes.
        /// </summary>
        public float lineHeight = 50f;

        private List<UILabel> mShown = new List<UILabel>();

        void Awake()
        {
            if (lbMessage == null)
            {
                GameObject go = new GameObject("lbMessage");
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                go.layer = gameObject.layer;
                lbMessage = go.AddComponent<UILabel>();
            }
            lbMessage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows msg after delay seconds, in color with an outline of outlineColor.
        /// </summary>
        public void Add(string msg, Color color, Color outlineColor, float delay)
        {
            StartCoroutine(IEShow(msg, color, outlineColor, delay));
        }

        private IEnumerator IEShow(string msg, Color color, Color outlineColor, float delay)
        {
            if (delay > 0f)
                yield return new WaitForSeconds(delay);

            UILabel label = Object.Instantiate(lbMessage);
            Transform t = label.transform;
            t.parent = transform;
            t.localPosition = lbMessage.transform.localPosition;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            label.gameObject.layer = gameObject.layer;
            label.gameObject.SetActive(true);

            label.text = msg;
            label.color = color;
            label.effectStyle = UILabel.Effect.Outline;
            label.effectColor = outlineColor;

            for (int i = 0; i < mShown.Count; i++)
            {
                mShown[i].transform.localPosition = mShown[i].transform.localPosition + new Vector3(0f, lineHeight, 0f);
            }
            mShown.Add(label);

            float time = 0f;
            while (time < showTime)
            {
                time += Time.deltaTime;
                yield return null;
            }

            float startAlpha = color.a;
            time = 0f;
            while (time < fadeTime)
            {
                float step = Time.deltaTime;
                time += step;
                label.alpha = startAlpha * Mathf.Clamp(1f - time / fadeTime, 0f, 1f);
                label.transform.localPosition = label.transform.localPosition + new Vector3(0f, riseDistance * step / fadeTime, 0f);
                yield return null;
            }

            mShown.Remove(label);
            Object.Destroy(label.gameObject);
        }

        void OnDisable()
        {
            // Coroutines stop with the object, so messages still shown are cleared here.
            for (int i = 0; i < mShown.Count; i++)
            {
                if (mShown[i] != null)
                    Object.Destroy(mShown[i].gameObject);
            }
            mShown.Clear();
        }
    }
}
