/*
 * Shows a reward popup that plays a particle effect and lays out one reward item per entry in a
 * grid. Each SetShow variant stores the OK callback, activates the dialog and instantiates the
 * reward item prefab once per entry. It then resets each item's transform under the grid and
 * repositions the grid before setting the title and running OnInit and OnShow. The items stay in a
 * list until the hide animation finishes. At that point they are destroyed, the dialog is popped
 * from the UI manager and the callback runs.
 */
using System.Collections.Generic;

using UnityEngine;

namespace DiceClient {
    public class UILobbyGetItemDlg : UIDialog {
        public UILabel lbTitle;

        public UIGrid grid;
        public ParticleSystem particleReward;

        /// <summary>
        /// Holds every item instantiated by any SetShow variant, so that OnFinishedPopupHide can
        /// destroy them all.
        /// </summary>
        List<GameObject> lUIItem = new List<GameObject>();
        UISprite spRewardIcon;
        UILabel lbRewardName;

        /// <summary>
        /// Invoked after the dialog is popped. It may be null.
        /// </summary>
        CallBack callBackOk;
        
        void OnDisable() {
            // Stops the reward effect started by SetShow whenever the dialog is deactivated.
            particleReward.Stop();
        }
        
        public void SetShowTest(string title, int count, CallBack _callBackOk) {
            this.callBackOk = _callBackOk;
            gameObject.SetActive(true);

            particleReward.Play();

            // Creates count items without calling Set on them, so each shows whatever the prefab
            // holds.
            for (int i = 0; i < count; ++i) {
                var go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIRewardItem.prefab");
                var fx = go.transform;
                fx.parent = grid.transform;
                fx.localPosition = Vector3.zero;
                fx.localRotation = Quaternion.identity;
                // Local values are reset after reparenting so each item starts at the grid's
                // origin, unrotated and unscaled, before Reposition lays it out.
                fx.localScale = Vector3.one;

                // Each instance takes the grid's layer so it is drawn together with the grid.
                go.layer = grid.gameObject.layer;

                lUIItem.Add(go);
            }
            grid.Reposition();

            lbTitle.text = title;

            OnInit();
            OnShow();
        }
        
        public void SetShow(string title, List<RewardData> lRewardData, CallBack _callBackOk)
        {
            this.callBackOk = _callBackOk;
            gameObject.SetActive(true);

            particleReward.Play();

            // Sorts the caller's list in place by state, ascending, so the caller's list is
            // reordered too.
            lRewardData.Sort((lv, rv) => { return lv.state.CompareTo(rv.state); });

            for (int i = 0; i < lRewardData.Count; ++i) {
                var go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIRewardItem.prefab");
                var item = go.GetComponent<UIRewardItem>();
                item.Set(lRewardData[i]);
                var fx = go.transform;
                fx.parent = grid.transform;
                fx.localPosition = Vector3.zero;
                fx.localRotation = Quaternion.identity;
                fx.localScale = Vector3.one;

                go.layer = grid.gameObject.layer;

                lUIItem.Add(go);
            }
            grid.Reposition();

            lbTitle.text = title;

            OnInit();
            OnShow();
        }

        public void SetShow(string title, List<UserInfo.sInvenInfo> SIs, CallBack _callBackOk)
        {
            this.callBackOk = _callBackOk;
            gameObject.SetActive(true);

            particleReward.Play();

            // Sorts the caller's list in place by ID, ascending.
            SIs.Sort((lv, rv) => { return lv.ID.CompareTo(rv.ID); });

            for (int i = 0; i < SIs.Count; ++i)
            {
                var go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIRewardItem.prefab");
                var item = go.GetComponent<UIRewardItem>();
                item.Set(SIs[i]);
                var fx = go.transform;
                fx.parent = grid.transform;
                fx.localPosition = Vector3.zero;
                fx.localRotation = Quaternion.identity;
                fx.localScale = Vector3.one;

                go.layer = grid.gameObject.layer;

                lUIItem.Add(go);
            }
            grid.Reposition();

            lbTitle.text = title;

            OnInit();
            OnShow();
        }

        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();

            // Items are destroyed and the list cleared so the grid starts empty the next time this
            // dialog is shown.
            for (int i = 0; i < lUIItem.Count; ++i)
            {
                Destroy(lUIItem[i]);
            }
            lUIItem.Clear();

            MonoSingleton<UIMgr>.Instance.PopUI();
            // The callback runs after the pop, so it sees the UI stack without this dialog on it.
            if (callBackOk != null) {
                callBackOk();
            }
        }
    }
}
