/*
 * Animates one die throw by hand, without physics components. InitPos loads the weight-dependent
 * motion values, a random starting spin and the target face, and StartRoll arms the motion, frees
 * the tail effect and shows the shadow. FixedUpdate then moves the die, counts floor contacts and
 * tweens it onto the target face. After the last contact, FinishRoll sets End after its animation,
 * or End is set at once when IsFinishRoll is off; callers poll End. The shadow and the detachable
 * effects are repositioned, reparented, relayered and destroyed by the die itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace DiceClient
{
    public class Dice : MonoBehaviour
    {
        public enum eDiceValue
        {
            Curse = -2,
            Back = -1,
            Chance = 0,
            _1 = 1,
            _2 = 2,
            _3 = 3,
            _4 = 4,
            _5 = 5,
            Double = 22
        }

        public enum eDiceType
        {
            Light = 0,
            Normal = 1,
            Heavy = 2,
        }

        // 기존 transform 을 가져오기 위해서.
        new private Transform transform = null;

        [Header("Effect")]
        public ParticleSystem effTail;                          // Tail Effect
        /// <summary>
        /// Indexed by the remaining bounce count at a floor contact, so it needs at least
        /// initialJumpCount + 1 entries: 2 for Normal or Heavy, 3 for Light.
        /// </summary>
        public ParticleSystem[] effBounces;                     // Bounce Effect
        public ParticleSystem effFinish;                        // Finish Effect

        [Header("Sound")]
        public AudioClip sndRoll;
        public AudioClip sndBounce1;
        public AudioClip sndBounce2;
        public AudioClip sndFinish;

        new private Renderer renderer = null;

        // ---------------------------------------------------------------------------
        // Variables
        // ---------------------------------------------------------------------------
        
        private int selectPresetIndex = 0;                       // 선택 된 목표값 ( 주사위 회전 목표값 )
        private bool jump = false;                     // 주사위 굴림중

        private float jumpPower = 0f;                 // 현재 파워
        private float initialJumpPower = 13.0f;       // 최초 속도           (성질에따라 필요 속도 다름)
        /// <summary>
        /// Subtracted from jumpPower every fixed step and itself raised by mass * deltaTime, so the
        /// fall keeps accelerating; only InitPos resets it, not a bounce.
        /// </summary>
        private float gravity = 0f;                   // 중력				   (성질에따라 필요 중력 다름)
        private float initialGravity = 1f;            // 초기 중력           (성질에따라 필요 중력 다름)
        private float mass = 0f;                      // 질량				    (성질에따라 필요 질량 다름)


        private float speed = 0f;                     // 이동속도

        /// <summary>
        /// Counts down at each floor contact; while it still equals initialJumpCount the die is in
        /// its first flight and spins.
        /// </summary>
        private int jumpCount = 0;                   // 실 바운스 횟수   
        private int initialJumpCount = 0;            // 초기 바운스

        new GameObject shadow = null;               // 그림자 오브젝트
        Vector3 shadowPos;                          // 그림자 위치
        new Renderer shadowRenderer = null;

        public bool End { get; private set; }                 // 주사위 결과값을 설정한다.
        public bool AlreadySetValue { get; private set; }     // 주사위 눈을 설정 했는지

        Vector3 posEffFinish;                       // 주사위 눈이 등장하는 Effect 의 위치
        Quaternion rotEffFinish;                    // 주사위 눈이 등장하는 Effect 의 회전값

        Animation ani = null;
        int index = 0;
        public int Value { private set; get; }
        private bool doubleDice = false;
        Player owner = null;

        private bool rollToCenter = false;
        private eDiceType diceType = eDiceType.Normal;
        private bool mIsFinishRoll = true;

        /// <summary>
        /// Local Euler rotations that show each face; InitPos clamps negative dice values (Back,
        /// Curse) to entry 0 and uses 1 to 5 directly.
        /// </summary>
        Vector3[] presetRot = new Vector3[6]
        {
        new Vector3(90.0f, 0.0f, 0.0f),      // 가장 위로
        new Vector3(270.0f, 0.0f, 0.0f),     // 가장 아래로
        new Vector3(0.0f, 0.0f, 180.0f),    // 나머지는 마주보게 된다
        new Vector3(0.0f, 0.0f, 270.0f),
        new Vector3(0.0f, 0.0f, 90.0f),
        new Vector3(0.0f, 0.0f, 0.0f)
        };

        public Vector3 InitialPos { get; set; }   // 시작 위치
        public bool IsFinishRoll
        {
            get { return mIsFinishRoll; }
            set { mIsFinishRoll = value; }
        }

        private Vector3 shadowAngle = new Vector3(90.0f, 0.0f, 0.0f);                // 그림자 각도 : 항상 고정임

        public Vector3 Dir { get; set; }                   // 움직임의 방향 벡터
        public bool ShowOneMoreRoll { get; set; }

        // ---------------------------------------------------------------------------
        // Event Function
        // ---------------------------------------------------------------------------

        void Awake()
        {
            // Cached before AllEffOff runs below, because AllEffOff reads this field.
            transform = GetComponent<Transform>();
            ani = GetComponent<Animation>();
            renderer = GetComponent<Renderer>();

            // Kept so AllEffOff can restore the finish effect, and FinishRoll can offset it, after
            // it has been detached.
            posEffFinish = effFinish.transform.localPosition;
            rotEffFinish = effFinish.transform.localRotation;

            AllEffOff();

            // Created after the AllEffOff call above, which is why AllEffOff null-checks the
            // shadow.
            shadow = ResourceMgr.Instance.Instantiate("Prefab/Dice/Shadow.prefab");
            Helper.InitialTransform(
                    shadow.gameObject,
                    new Vector3(0f, 0.3f, 0f),
                    Quaternion.Euler(90.0f, 0, 0),
                    new Vector3(1.6f, 1.6f, 1.0f)
                    );

            shadowRenderer = shadow.GetComponent<Renderer>();
            // A higher render queue than the die's material makes the shadow draw after the die.
            shadowRenderer.material.renderQueue = renderer.material.renderQueue + 100;

            ShowOneMoreRoll = false;

            // Every effect starts enabled here; CheckDiceLevel can only switch groups off.
            for (int i = 0; i < effBounces.Length; i++)
            {
                effBounces[i].gameObject.SetActive(true);
            }

            effTail.gameObject.SetActive(true);
            effFinish.gameObject.SetActive(true);
        }

        /// <summary>
        /// Disables each effect group whose configured unlock level is above the player's dice
        /// level. A missing player gives -1, turning off every group whose level is 0 or more; a
        /// missing config entry gives -1 and keeps that group on.
        /// </summary>
        public void CheckDiceLevel(int playerIndex)
        {
            int diceLevel = GetDiceLevel(playerIndex);

            // Keys Effect1AddLevel, Effect2AddLevel and Effect3AddLevel hold the levels for the
            // bounce, tail and finish effects.
            int effBounceLevel = GetEffLevel(1);
            int effTailLevel = GetEffLevel(2);
            int effFinishLevel = GetEffLevel(3);

            if (diceLevel < effBounceLevel)
            {
                for (int i = 0; i < effBounces.Length; i++)
                {
                    effBounces[i].gameObject.SetActive(false);
                }
            }

            if (diceLevel < effTailLevel)
            {
                effTail.gameObject.SetActive(false);
            }

            if (diceLevel < effFinishLevel)
            {
                effFinish.gameObject.SetActive(false);
            }
        }

        private int GetDiceLevel(int playerIndex)
        {
            var player = GameMgr.Instance.GetPlayer(playerIndex);
            if (player == null)
            {
                return -1;
            }
            return player.diceInfo.level;
        }

        private int GetEffLevel(int level)
        {
            ConfigTable.Status.Param param = GameMgr.Instance.GameTableData.Config.FindStatus(string.Format("Effect{0}AddLevel", level));
            if (param == null)
            {
                return -1;
            }

            return (int)param.Value;
        }


        // 점프 / Eff / 그림자 처리
        void FixedUpdate()
        {
            // Effects and shadow follow the die every step, even when it isn't rolling.
            UpdateEff();
            UpdateShadow();

            if (!jump)
            {
                return;
            }

            Vector3 tempPos = transform.position;

            // Horizontal motion runs along Dir at speed and vertical motion at jumpPower, which
            // turns negative as gravity builds up; inside FixedUpdate, Time.deltaTime is the fixed
            // step.
            tempPos.x += Dir.x * speed * Time.deltaTime;
            tempPos.y += jumpPower * Time.deltaTime;
            tempPos.z += Dir.z * speed * Time.deltaTime;

            transform.position = tempPos;

            // The die spins only during its first flight.
            if (jumpCount == initialJumpCount)
            {
                transform.Rotate(-10, 0, -10);
            }

            // For Normal (mass 2.5) at a 0.02 s step, jumpPower goes 13, 12, 10.95 while gravity
            // goes 1, 1.05, 1.10, so each step drops faster.
            jumpPower -= gravity;
            gravity += mass * Time.deltaTime;

            Vector3 tempPos2 = transform.position;

            // 0.3 is the floor height of the die's centre; the position is clamped so it never
            // sinks below it.
            if (tempPos2.y <= 0.3f)
            {
                transform.position = new Vector3(transform.position.x, 0.3f, transform.position.z);

                // First contact: play a bounce effect, relaunch at full power, cut speed to 60%
                // and start tweening toward the target face.
                if (jumpCount == initialJumpCount)
                {
                    // Detached so the effect stays at the contact point on the ground while the
                    // die moves on; AllEffOff reattaches it.
                    effBounces[jumpCount].transform.SetParent(null);
                    effBounces[jumpCount].transform.position = new Vector3(transform.localPosition.x, 0.0f, transform.localPosition.z);

                    effBounces[jumpCount].Stop();
                    effBounces[jumpCount].Play();

                    jumpPower = initialJumpPower;   // 파워 초기화
                    speed *= 0.6f;                  // 스피드는 점점 작아진다.

                    // gravity - 1 equals the fixed steps since InitPos times mass * deltaTime, so
                    // this is half that step count. After 40 steps velocity is 20, and with
                    // jumpCount 1 at a 0.02 s step the tween lasts 20 * 1.3 * 1 * 0.02 = 0.52 s.
                    float velocity = (gravity - 1) / 2.0f / (mass * Time.deltaTime);

                    // Heavy dice jump straight to 60% of the target Euler angles before the tween
                    // starts.
                    if (diceType == eDiceType.Heavy)
                    {
                        transform.localRotation = Quaternion.Euler(presetRot[selectPresetIndex] * 0.6f);
                    }

                    float duration = ((velocity) * (1.3f * jumpCount)) / (1.0f / Time.deltaTime);
                    transform.DOLocalRotate(presetRot[selectPresetIndex], duration, RotateMode.Fast);
                    
                    MonoSingleton<SoundManager>.Instance.PlayOnce(sndBounce1);
                    jumpCount--;

                }
                else if (jumpCount == 0)
                {
                    // Last contact: the die stops, snaps exactly to the target face and either
                    // runs FinishRoll or reports End at once.
                    effBounces[jumpCount].transform.SetParent(null);
                    effBounces[jumpCount].transform.position = new Vector3(transform.localPosition.x, 0.0f, transform.localPosition.z);

                    effBounces[jumpCount].Stop();
                    effBounces[jumpCount].Play();

                    jump = false;
                    transform.localRotation = Quaternion.Euler(presetRot[selectPresetIndex]);
                    MonoSingleton<SoundManager>.Instance.PlayOnce(sndBounce2);

                    // 해당 주사위의 동작이 끝나면 FinishRoll 을 호출 함.
                    if (mIsFinishRoll)
                    {
                        StartCoroutine(FinishRoll());
                    }
                    else
                    {
                        End = true;
                        ShowOneMoreRoll = false;
                    }
                }
                else
                {
                    // Intermediate contacts happen only for Light, whose count starts at 2; they
                    // relaunch at 65% power with no effect or sound and leave the running rotation
                    // tween alone.
                    jumpPower = initialJumpPower * 0.65f;   // 파워 초기화		
                    speed *= 0.3f;                          // 스피드는 점점 작아진다.

                    jumpCount--;
                }
            }
        }

        /// <summary>
        /// Places the shadow on the ground under the die, shifted -0.1 on x and +0.2 on z, at a
        /// fixed flat angle whatever the die's rotation.
        /// </summary>
        void UpdateShadow()
        {
            shadowPos = shadow.transform.localPosition;

            shadowPos.x = transform.position.x - 0.1f;
            shadowPos.y = 0;
            shadowPos.z = transform.position.z + 0.2f;

            shadow.transform.localPosition = shadowPos;
            shadow.transform.eulerAngles = shadowAngle;
        }

        /// <summary>
        /// Stops every effect and reattaches it under the die, undoing the SetParent(null) done
        /// during a roll, then hides the shadow; it runs before each roll and on deactivation.
        /// </summary>
        public void AllEffOff()
        {
            effTail.transform.localPosition = transform.localPosition;

            effTail.transform.SetParent(transform);
            Helper.InitialTransform(effTail.gameObject);
            effTail.Stop();

            for (int i = 0; i < effBounces.Length; i++)
            {
                effBounces[i].transform.SetParent(transform);
                Helper.InitialTransform(effBounces[i].gameObject);
                effBounces[i].Stop();
            }

            effFinish.transform.SetParent(transform);
            Helper.InitialTransform(effFinish.gameObject, posEffFinish, rotEffFinish, Vector3.one);
            effFinish.Stop();

            if (shadow != null)
            {
                shadow.SetActive(false);
            }
        }

        void UpdateEff()
        {
            // The tail copies the die's position because it is detached while rolling, and keeps a
            // world-aligned rotation instead of spinning with the die.
            effTail.transform.localPosition = transform.localPosition;
            effTail.transform.rotation = Quaternion.identity;

            for (int i = 0; i < effBounces.Length; i++)
            {
                effBounces[i].transform.rotation = Quaternion.Euler(-90, 0, 0);
            }
        }


        // ---------------------------------------------------------------------------
        // Public Function
        // ---------------------------------------------------------------------------


        /// <summary>
        /// Random 주사위
        /// </summary>
        void Roll()
        {
            // Only arms the motion; FixedUpdate does the moving.
            End = false;
            jump = true;
        }

        IEnumerator FinishRoll()
        {
            // Tilts 60 degrees back on x and 45 on y from the target face so the result shows,
            // taking 0.4 s.
            Vector3 rot = new Vector3(presetRot[selectPresetIndex].x - 60, presetRot[selectPresetIndex].y + 45, presetRot[selectPresetIndex].z);
            transform.DOLocalRotate(rot, 0.4f, RotateMode.Fast);

            yield return new WaitForSeconds(0.4f);

            // A double slides the die to zero on x and z and raises ShowOneMoreRoll; when the
            // owner still has extra rolls it also waits for the UI animation length.
            if (doubleDice)
            {
                ShowOneMoreRoll = true;

                transform.DOLocalMove(new Vector3(0f, transform.localPosition.y, 0f), 0.2f).SetEase(Ease.InOutQuint);
                MonoSingleton<SoundManager>.Instance.PlayOnce("dice_double", 0.8f);

                if (MonoSingleton<BasePlayScene>.Instance != null)
                {
                    UIPlay uiPlay = MonoSingleton<BasePlayScene>.Instance.GetUIPlay();

                    if (owner.OneMoreRollCount > 0)
                    {
                        yield return new WaitForSeconds(MonoSingleton<BasePlayScene>.Instance.GetUIPlay().oneMoreDiceTotalAniLength);
                    }
                }
            }

            // Detached and placed at the die's position plus the offset cached in Awake, so it
            // stays behind when the die moves away.
            effFinish.transform.SetParent(null);
            Helper.InitialTransform(effFinish.gameObject, transform.localPosition + posEffFinish, rotEffFinish, Vector3.one);
            effFinish.Play();

            MonoSingleton<SoundManager>.Instance.PlayOnce(sndFinish);
            ani.Play();

            yield return new WaitForSeconds(0.4f);

            // Doubles and center rolls rise in place to y 3.45; others follow a two-point linear
            // path to the Left slot position or, for any other index, the second position.
            if (doubleDice || rollToCenter)
            {
                transform.DOLocalMoveY(3.45f, 0.3f);
            }
            else
            {
                // 주사위를 해당 자리로 이동시켜준다.
                Vector3[] path = new Vector3[2];

                path[0] = transform.localPosition;

                if (index == (int)BasePlayScene.eDiceSlotIndex.Left)
                {
                    path[1] = new Vector3(-0.35f, 3.19f, 0.887f);
                }
                else
                {
                    path[1] = new Vector3(0.47f, 3.56f, -0.775f);
                }

                transform.DOLocalPath(path, 0.3f, PathType.Linear, PathMode.Full3D, 10);
            }

            shadow.SetActive(false);

            yield return new WaitForSeconds(0.8f);

            // From the first tilt to here takes at least 1.6 s (0.4 + 0.4 + 0.8), plus the UI wait
            // for doubles.
            End = true;
            ShowOneMoreRoll = false;
        }

        /// <summary>
        /// Active 시킨다.
        /// </summary>
        /// <param name="active"></param>
        public void Active(bool active)
        {
            // Deactivating also stops and reattaches the effects and hides the shadow, which live
            // outside the die's object while rolling.
            gameObject.SetActive(active);

            if (!active)
            {
                AllEffOff();
            }
        }

        /// <summary>
        /// Must follow InitPos, which sets owner and resets both position and rollToCenter. Owners
        /// at or below the Right slot index get x zeroed, the Center owner gets z zeroed.
        /// </summary>
        public void SetRollToCenter()
        {
            if (owner.Index <= (int)BasePlayScene.eDiceSlotIndex.Right)
            {
                transform.position = new Vector3(InitialPos.x * 0f, InitialPos.y, InitialPos.z);
            }
            else if (owner.Index == (int)BasePlayScene.eDiceSlotIndex.Center)
            {
                transform.position = new Vector3(InitialPos.x, InitialPos.y, InitialPos.z * 0f);
            }

            rollToCenter = true;
        }

        /// <summary>
        /// Prepares but doesn't start a roll: stops motion and effects, loads weight values,
        /// records value and double flag, and places the die at InitialPos.
        /// </summary>
        public void InitPos(Player player, int index, int diceValue = 0, bool doubleDice = false)
        {
            owner = player;
            this.index = index;

            AllEffOff();
            jump = false;

            jumpPower = initialJumpPower;
            gravity = initialGravity;

            // Light dice make three floor contacts, Normal and Heavy two; a larger mass makes
            // gravity grow faster.
            if (diceType == eDiceType.Light)
            {
                mass = 1f;
                jumpCount = 2;
                initialJumpCount = jumpCount;
                speed = 6.5f;
            }
            else if (diceType == eDiceType.Normal)
            {
                mass = 2.5f;
                jumpCount = 1;
                initialJumpCount = jumpCount;
                speed = 9.5f;
            }
            else if (diceType == eDiceType.Heavy)
            {
                mass = 4f;
                jumpCount = 1;
                initialJumpCount = jumpCount;
                speed = 9.0f;
            }

            Value = diceValue;
            End = false;

            transform.position = InitialPos;
            // Random start spin; the landing tween and final snap replace it with the preset.
            transform.rotation = Quaternion.Euler(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360));

            selectPresetIndex = Mathf.Max(0, diceValue);
            this.doubleDice = doubleDice;

            rollToCenter = false;
        }

        /// <summary>
        /// Call after InitPos; sets the flags FixedUpdate checks, lets the tail trail freely, and
        /// positions and shows the shadow at once.
        /// </summary>
        public void StartRoll()
        {
            gameObject.SetActive(true);

            Roll();

            effTail.transform.SetParent(null);
            effTail.Play();

            shadow.SetActive(true);
            UpdateShadow();

            MonoSingleton<SoundManager>.Instance.PlayOnce(sndRoll);
        }

        public void EndDice()
        {
            // Stops the die where it is and reports End without FinishRoll or any finish effect.
            End = true;
            jump = false;
        }

        public GameObject GetShadow()
        {
            return shadow;
        }

        public void SetValue(int value)
        {
            Value = value;
        }

        private void OnDestroy()
        {
            // The shadow is its own scene object and effects may be detached, so they aren't
            // removed with the die and are destroyed here.
            if (shadow != null)
            {
                GameObject.Destroy(shadow);
            }

            if (effTail != null)
            {
                GameObject.Destroy(effTail.gameObject);
            }

            if (effFinish != null)
            {
                GameObject.Destroy(effFinish.gameObject);
            }

            for (int i = 0; i < effBounces.Length; i++)
            {
                if (effBounces[i] != null)
                {
                    GameObject.Destroy(effBounces[i].gameObject);
                }
            }
        }

        public void SetLayer(int layer)
        {
            // Each object is set on its own because they don't all sit under the die.
            Helper.ChangeLayers(gameObject, layer);
            Helper.ChangeLayers(shadow, layer);
            Helper.ChangeLayers(effTail.gameObject, layer);
            Helper.ChangeLayers(effFinish.gameObject, layer);

            for (int i = 0; i < effBounces.Length; i++)
            {
                Helper.ChangeLayers(effBounces[i].gameObject, layer);
            }
        }
    }
}
