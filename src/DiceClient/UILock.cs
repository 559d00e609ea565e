/*
 * Animates a skill's lock overlay from four edge pieces and a full-cover sprite. Start records the
 * pieces' positions as the closed pose. Lock slides the pieces back to that pose over Duration and
 * then fades them out behind the full sprite. UnLock plays the object's Animation clip and a
 * sound.
 */
using UnityEngine;
using DG.Tweening;

namespace DiceClient
{
    public class UILock : MonoBehaviour
    {
        public UISprite up, down, left, right, full;

        private Animation ani;

        /// <summary>
        /// Lock tweens to these captured positions and uses Duration. Before Start runs, both would
        /// still be at their zero defaults.
        /// </summary>
        private void Start()
        {
            initialPosUp = up.transform.localPosition;
            initialPosDown = down.transform.localPosition;
            initialPosLeft = left.transform.localPosition;
            initialPosRight = right.transform.localPosition;
            if (ani == null) ani = GetComponent<Animation>();

            Duration = 0.75f;

            ActiveFullSprite();
        }

        /// <summary>
        /// 중립으로 초기화
        /// </summary>
        public void Init()
        {
            full.spriteName = "skill_lock_all";
            full.enabled = true;

            Active(true);
        }

        /// <summary>
        /// 캐릭터 UI 생성할때 이 오브젝트도 활성 비활성
        /// </summary>
        /// <param name="active"></param>
        public void Active(bool active)
        {
            gameObject.SetActive(active);
        }

        /// <summary>
        /// 스킬 잠금
        /// </summary>
        /// <param name="bySkill"></param>
        public void Lock(bool bySkill)
        {
            Active(true);

            // 이미지 잠금, 준비
            if (bySkill) full.spriteName = "nouseskill";
            else full.spriteName = "skill_lock_all";

            // 이미 잠겨 있으면 통과
            if (isLock) return;

            // 애니메이션 재생에 필요
            if (ani == null) ani = GetComponent<Animation>();

            isLock = true;

            // Any running unlock animation is stopped, and the pieces are made opaque so the
            // closing slide is visible.
            ani.Stop();
            up.color = new Color(1, 1, 1, 1);
            down.color = new Color(1, 1, 1, 1);
            left.color = new Color(1, 1, 1, 1);
            right.color = new Color(1, 1, 1, 1);

            up.enabled = true;
            down.enabled = true;
            left.enabled = true;
            right.enabled = true;

            up.transform.DOLocalMoveY(initialPosUp.y, Duration).SetEase(Ease.InOutQuint);
            down.transform.DOLocalMoveY(initialPosDown.y, Duration).SetEase(Ease.InOutQuint);
            left.transform.DOLocalMoveX(initialPosLeft.x, Duration).SetEase(Ease.InOutQuint);
            right.transform.DOLocalMoveX(initialPosRight.x, Duration).SetEase(Ease.InOutQuint);

            // Runs after the slide has finished, so the four pieces are replaced by the single
            // full sprite only once they meet.
            Invoke("ActiveFullSprite", Duration);
        }

        /// <summary>
        /// 알파 0에서 풀락 이미지 덩어리
        /// </summary>
        private void ActiveFullSprite()
        {
            var color = new Color(1, 1, 1, 0);
            up.color = color;
            down.color = color;
            left.color = color;
            right.color = color;
            full.enabled = true;
        }

        // 해금하기
        public void UnLock()
        {
            Active(true);

            // 애니메이션 재생 필요
            if (ani == null) ani = GetComponent<Animation>();

            isLock = false;

            ani.Stop();
            ani.Play();

            MonoSingleton<SoundManager>.Instance.PlayOnce("ui_skill_unlock", 1.0f);
        }

        #region 이하 변수
        public float Duration { get; private set; }

        private Vector3 initialPosUp = Vector3.zero, initialPosDown = Vector3.zero,
                        initialPosLeft = Vector3.zero, initialPosRight = Vector3.zero;

        private bool isLock;
        #endregion
    }

}
