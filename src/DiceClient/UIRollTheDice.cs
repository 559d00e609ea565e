/*
 * Drives the hold-and-release dice button. While the button is held, Update sweeps Value back and
 * forth between 0 and 1 at speed units per second and mirrors it on the progress bar. Releasing
 * sets Pressed, and the next Update turns Value into a dice number for ReqDiceNumber, or advances
 * the scene state in the tutorial. Awake lowers speed once, from table reductions of the index-0
 * player's pawns and dice. OnEnable and drag-out call Init to reset the press state. Show sets the
 * buff or debuff effects, or hands the roll to an auto player. pressedCount lets only one release
 * through until Init clears it.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;

namespace DiceClient
{

    public class UIRollTheDice : UIButton
    {
        public enum eBtnState
        {
            None,
            Pressing,
            Pressed,
        }

        [Header("Child UI")]
        public GameObject goScale;
        public UISprite spButtonBG;
        public UISprite spDiceIcon;
        public UILabel lbDiceChanceCnt;
        public UIProgressBar progressBar;
        public UILabel labelLucky;
        public UISprite sprSkillIcon;
        public ParticleSystem psBuff;
        public ParticleSystem psBuffBtn;
        public ParticleSystem psDebuffBtn;
        public ParticleSystem FX_ProgressBar_Line_Glow;

        public float Value { get; private set; }
        public bool EndLucky { get; private set; }

        private eBtnState btnState = eBtnState.None;
        /// <summary>
        /// Base gauge speed: at 2.5 per second a sweep from 0 to 1 takes 0.4 s before SetStatus
        /// reduces it.
        /// </summary>
        private float speed = 2.5f;
        private bool up = true;
        private int pressedCount = 0;

        private int[] gaugeValue = new int[] { 1, 2, 3, 22, 4, 5, 0 };
        [NonSerialized]
        public Animation aniLucky;

        /// <summary>
        /// Sum of fractional speed reductions built by SetStatus, where 0.2 means 20% slower.
        /// </summary>
        private float gaugeSpeedStatus;

        private Player owner;
        private int remainDiceChance;
        public bool useLuckyItemCard = false;

        private void Awake()
        {
            // In edit mode this returns before reaching labelLucky or any game singleton.
            if (!Application.isPlaying)
                return;

            aniLucky = labelLucky.GetComponent<Animation>();
            SetStatus();
        }

        private void SetStatus()
        {
            // Replays keep the base speed.
            if (MonoSingleton<AppMgr>.Instance.ReplayMode)
                return;

            ConfigTable.Status.Param diceGaugeRatio =
            MonoSingleton<GameMgr>.Instance.GameTableData.Config.FindStatus("DiceGaugeSpeedReductionRatio");
            if (diceGaugeRatio == null)
                return;

            RoomPlayer myRoomPlayer = MonoSingleton<GameMgr>.Instance.GetPlayer(0);
            if (myRoomPlayer == null)
                return;

            //펜상태
            for (int i = 0; i < myRoomPlayer.pawnInfos.Length; ++i)
            {
                // Pawn entries beyond MAX_PAWN_COUNT add nothing.
                if (i >= Constants.MAX_PAWN_COUNT)
                    continue;

                int charId = myRoomPlayer.pawnInfos[i].id;
                int level = myRoomPlayer.pawnInfos[i].level;

                CharacterTable.Base.Param charBaseParam
                    = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindBase(charId);
                if (charBaseParam == null)
                    continue;

                CharacterTable.CharacterStatus.Param charStatusParam
                    = MonoSingleton<GameMgr>.Instance.GameTableData.CharData.FindCharacterStatus((x) =>
                    x.StatusIndex == charBaseParam.StatusIndex && x.Level == level);

                if (charStatusParam == null)
                    continue;
                // Each pawn adds its reduction times the config ratio, divided by 100: reduction
                // 10 with ratio 1 adds 0.1.
                gaugeSpeedStatus += (charStatusParam.DiceGaugeSpeedReduction * diceGaugeRatio.Value) / 100f;
            }

            //다이스 스테이터스
            {
                DiceTable.Base.Param dataBase
                = MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.FindBase(myRoomPlayer.diceInfo.id);
                // A missing dice entry returns before the final step, so speed stays at 2.5 even
                // if the pawns added reductions.
                if (dataBase == null)
                    return;

                DiceTable.DiceStatus.Param diceStatus
                = MonoSingleton<GameMgr>.Instance.GameTableData.DiceData.FindDiceStatus((x) =>
                x.StatusIndex == dataBase.Status && x.Level == myRoomPlayer.diceInfo.level);

                if (diceStatus == null)
                    return;
                gaugeSpeedStatus += (diceStatus.DiceGaugeSpeedReduction * diceGaugeRatio.Value) / 100f;
            }
            //gaugeSpeedStatus 여기 증감
            speed -= (speed * (gaugeSpeedStatus));
        }

        /// <summary>
        /// Resets the press cycle: the gauge goes back to 0 and rising, the press counter is
        /// cleared, the lucky label is hidden and the button art is restored. OnEnable and
        /// OnDragOut both use it.
        /// </summary>
        void Init()
        {
            btnState = eBtnState.None;

            Value = 0f;
            progressBar.value = 0f;


            up = true;
            EndLucky = false;
            pressedCount = 0;
            labelLucky.gameObject.SetActive(false);
            labelLucky.text = NJGLocalization.Get("ui_rollthedice_lucky");
            // Owner is looked up from the player at MySlot and cached.
            if (owner == null)
                owner = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(MonoSingleton<GameMgr>.Instance.MySlot);

            spButtonBG.spriteName = "ingame_button_basic_dice";
            spDiceIcon.color = Color.white;

            goScale.transform.localScale = Vector3.one;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Init();
        }

        /// <summary>
        /// Prepares the button for a roll. An auto player rolls at once and the button hides.
        /// Otherwise the skill icon and effects follow the curse or buff state, and the pressed
        /// look is reset.
        /// </summary>
        public void Show(Color color, int diceCurseRemainTurn, string skillIconName, int _remainDiceChance
            , ePlayerDiceBufType diceBufType, bool useLuckyItemCard)
        {
            if (owner == null)
                owner = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(MonoSingleton<GameMgr>.Instance.MySlot);

            if (owner.IsAuto)
            {
                owner.AutoRollTheDice();
                Hide();
                return;
            }

            if (!string.IsNullOrEmpty(skillIconName))
            {
                sprSkillIcon.gameObject.SetActive(true);
                sprSkillIcon.spriteName = skillIconName;
                // An active curse hides the skill icon set just above and shows only the debuff
                // effect.
                if (diceCurseRemainTurn > 0)
                {
                    psDebuffBtn.gameObject.SetActive(true);
                    sprSkillIcon.gameObject.SetActive(false);
                    psBuff.gameObject.SetActive(false);
                    psBuffBtn.gameObject.SetActive(false);
                }
                else
                {
                    psDebuffBtn.gameObject.SetActive(false);
                    psBuff.gameObject.SetActive(true);
                    psBuffBtn.gameObject.SetActive(true);
                }
            }
            else
            {
                // Without a skill icon, a dice buff lights only the button buff effect, and no
                // buff turns all effects off.
                if (diceBufType != ePlayerDiceBufType.None)
                {
                    psDebuffBtn.gameObject.SetActive(false);
                    psBuff.gameObject.SetActive(false);
                    psBuffBtn.gameObject.SetActive(true);
                }
                else
                {
                    EffAllOff();
                }
            }

            remainDiceChance = _remainDiceChance + 1;
            gameObject.SetActive(true);

            spButtonBG.spriteName = "ingame_button_basic_dice";
            spDiceIcon.color = Color.white;

            goScale.transform.localScale = Vector3.one;

            // OnPress reads this to decide whether the progress bar appears while holding.
            this.useLuckyItemCard = useLuckyItemCard;
        }

        public void EffAllOff()
        {
            sprSkillIcon.gameObject.SetActive(false);
            psBuff.gameObject.SetActive(false);
            psBuffBtn.gameObject.SetActive(false);
            psDebuffBtn.gameObject.SetActive(false);
        }

        public void Hide()
        {
            EffAllOff();

            progressBar.value = 0f;
            labelLucky.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        protected override void OnDragOut()
        {
            // A drag-out whose touch is still over this button is ignored, so the press continues.
            if (UICamera.currentTouch.current == gameObject)
                return;

            base.OnDragOut();

            // Leaving the button cancels the press: Init drops the gauge to 0, and the bar is
            // hidden.
            Init();
            progressBar.gameObject.SetActive(false);
        }

        protected override void OnPress(bool isPressed)
        {
            // After one counted release, further presses are ignored until Init sets pressedCount
            // back to 0.
            if (pressedCount > 0)
                return;
            base.OnPress(isPressed);
            // A release counts only when the press started on this button. Update acts on Pressed
            // in a later frame.
            if (!isPressed && btnState == eBtnState.Pressing)
            {
                btnState = eBtnState.Pressed;
                pressedCount = 1;
            }
            else if (isPressed)
            {
                btnState = eBtnState.Pressing;
                if (useLuckyItemCard)
                {
                    progressBar.gameObject.SetActive(true);

                }

                spButtonBG.spriteName = "ingame_button_basic_pressed";
                spDiceIcon.color = Color.gray;
                goScale.transform.localScale = Vector3.one * 0.95f;
            }
        }

        private void Update()
        {
            // Pressed is consumed here and reset to None, so one release sends one request.
            if (btnState == eBtnState.Pressed)
            {
                btnState = eBtnState.None;
                if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
                    OnPressed();
                else
                {
                    progressBar.thumb.gameObject.SetActive(true);
                    FX_ProgressBar_Line_Glow.Play();
                    MonoSingleton<BasePlayScene>.Instance.NextState();
                }
            }
            else if (btnState == eBtnState.Pressing)
            {
                if (up)
                {
                    // The gauge bounces: at speed 2.5 and deltaTime 0.02, Value climbs 0.05 per
                    // frame until it clamps at 1, then falls back toward 0.
                    Value = Mathf.Clamp(Value + (speed * Time.deltaTime), 0f, 1f);
                    if (Value >= 1f)
                        up = false;
                }
                else
                {
                    Value = Mathf.Clamp(Value - (speed * Time.deltaTime), 0f, 1f);
                    if (Value <= 0f)
                        up = true;
                }

                progressBar.value = Value;
            }
        }

        public IEnumerator ShowLucky()
        {
            // With no Animation on the label this ends at once. Otherwise it shows the label and
            // waits until the animation stops playing.
            if (aniLucky != null)
            {
                labelLucky.gameObject.SetActive(true);
                while (aniLucky.isPlaying)
                    yield return null;
            }
        }

        private void OnPressed()
        {
            // Truncates Value into six bands numbered 1 to 6, then sends 6 as 0. Value 0.5 gives
            // 3+1 = 4, and Value 0.9 or 1.0 gives 5+1 = 6, which is sent as 0.
            int number = Mathf.Clamp((int)(Value * 6), 0, 5) + 1;
            if (number == 6)
                number = 0;

            remainDiceChance++;

            // Punches the button scale by 0.15 over 0.3 s with vibrato 2 and elasticity 0, then
            // restores the idle art.
            transform.DOPunchScale(Vector3.one * 0.15f, 0.3f, 2, 0f);
            spButtonBG.spriteName = "ingame_button_basic_dice";
            spDiceIcon.color = Color.white;
            goScale.transform.localScale = Vector3.one;
            MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqDiceNumber(number);
            progressBar.thumb.gameObject.SetActive(true);
            FX_ProgressBar_Line_Glow.Play();
        }
    }
}
