/*
 * Options dialog for sound volume, graphics quality, language and logout. OnInit copies the
 * current volumes and quality into the sliders and toggles and then sets mInit. Each change
 * handler returns early until mInit is set, then writes the new value to PlayerPrefs and applies
 * it. Hiding clears mInit and pops the dialog, and a scene-loading event also pops it and disables
 * the lobby UI.
 */
using System;
using UnityEngine;

namespace DiceClient
{
    public class UIOptionMgr : UIDialog
    {
        public UISlider sliderEffect;
        public UISlider sliderBG;
        public UILabel lbLanguage;
        public UILabel lbPrivacy;
        public UILabel lbHelpCenter;
        public UILabel lbUserID;

        public UIToggle tgQltLow;
        public UIToggle tgQltMid;
        public UIToggle tgQltHigh;

        /// <summary>
        /// Stays false while OnInit assigns widget values, so change callbacks raised by those
        /// assignments do not rewrite saved settings.
        /// </summary>
        bool mInit;

        void Start()
        {
            Events.Subscribe(EventEnum.OnChangeSceneLoadingStart, OnChangeSceneLoadingStart);
        }

        public void SetShow()
        {
            OnInit();
            OnShow();
        }

        public override void OnInit()
        {
            base.OnInit();

            float effect = MonoSingleton<SoundManager>.Instance.GetEffectMasterVolume();
            float music = MonoSingleton<SoundManager>.Instance.GetMusicMasterVolume();

            sliderEffect.value = effect;
            sliderBG.value = music;

            // One toggle is turned on for each known level, and an unknown level leaves the
            // toggles as they were.
            switch (MonoSingleton<AppMgr>.Instance.QualityLevel)
            {
                case AppMgr.eQualityLevel.Low:
                    tgQltLow.value = true;
                    tgQltMid.value = false;
                    tgQltHigh.value = false;
                    break;
                case AppMgr.eQualityLevel.Middle:
                    tgQltLow.value = false;
                    tgQltMid.value = true;
                    tgQltHigh.value = false;
                    break;
                case AppMgr.eQualityLevel.High:
                    tgQltLow.value = false;
                    tgQltMid.value = false;
                    tgQltHigh.value = true;
                    break;
                default:
                    break;
            }

            lbLanguage.text = NJGLocalization.GetBold("ui_gamesetting_language");
            
            lbUserID.text = MonoSingleton<GameMgr>.Instance.MyInfo.UID.ToString();
            Helper.ToBold(lbUserID);

            mInit = true;
        }

        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();
            // Cleared so that widget changes made while hidden, or during the next OnInit, are
            // ignored.
            mInit = false;
            MonoSingleton<UIMgr>.Instance.PopUI();
        }

        public void OnChangeBGSound()
        {
            if (!mInit)
                return;

            PlayerPrefs.SetFloat("MusicVolume", sliderBG.value);
            PlayerPrefs.Save();
            MonoSingleton<SoundManager>.Instance.UpdateOption();
        }

        public void OnChangeEffectSound()
        {
            if (!mInit)
                return;

            PlayerPrefs.SetFloat("EffectVolume", sliderEffect.value);
            PlayerPrefs.Save();
            MonoSingleton<SoundManager>.Instance.UpdateOption();
        }

        public void OnOpenLanguage()
        {
            // Pushes the language dialog on top of this one, leaving this one on the stack beneath
            // it.
            UILanguage ui = MonoSingleton<UIMgr>.Instance.PushUI<UILanguage>("UILanguage", "Prefab/UI/Scene/Lobby/UILanguage.prefab");
            ui.SetShow();
        }

        public void OnLogout()
        {
            // Both the lobby and game connections are closed before returning to the login scene.
            MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Lobby);
            MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Game);

			// Only QuickSDK logins are cached, and clearing the cache makes the next
			// UILogin.DoLogin go through the SDK login instead of reusing the cached user.
			if (MonoSingleton<AppMgr>.Instance.GetPublisherType() == ePublisher.QUICKSDK)
			{
				MonoSingleton<GameMgr>.Instance.ClearCacheUserInfo();
			}

            Umeng.GA.ProfileSignOff();
            MonoSingleton<UIMgr>.Instance.ChangeScene("Login", "Login", "Prefab/UI/Scene/Login/UILogin.prefab");

            // The SDK logout runs for every publisher, after the scene change has been requested.
            quicksdk.QuickSDK.getInstance().logout();
        }

        private void OnChangeSceneLoadingStart()
        {
            MonoSingleton<UIMgr>.Instance.PopUI();
            MonoSingleton<LobbyScene>.Instance.UILobby.OnDisableUI();
        }

        public void OnPrivacy()
        {
            MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.GetBold("ui_message_ontheanvil"));
        }

        public void OnHelpCenter()
        {
            MonoSingleton<UIMgr>.Instance.ShowPopupMessage(NJGLocalization.GetBold("ui_message_ontheanvil"));
        }

        public void OnChangeQuality()
        {
            if (!mInit)
                return;

            // The first toggle found on wins, and if none is on nothing is saved. The index 0, 1
            // or 2 serves as both the saved Quality value and the QualitySettings level, e.g.
            // Middle saves 1 and applies level 1.
            if (tgQltLow.value)
            {
                PlayerPrefs.SetInt("Quality", 0);
                MonoSingleton<AppMgr>.Instance.QualityLevel = AppMgr.eQualityLevel.Low;

                // Passing true also applies expensive settings such as anti-aliasing immediately.
                QualitySettings.SetQualityLevel(0, true);
            }
            else if (tgQltMid.value)
            {
                PlayerPrefs.SetInt("Quality", 1);
                MonoSingleton<AppMgr>.Instance.QualityLevel = AppMgr.eQualityLevel.Middle;
                QualitySettings.SetQualityLevel(1, true);
            }
            else if (tgQltHigh.value)
            {
                PlayerPrefs.SetInt("Quality", 2);
                MonoSingleton<AppMgr>.Instance.QualityLevel = AppMgr.eQualityLevel.High;
                QualitySettings.SetQualityLevel(2, true);
            }
        }
    }
}
