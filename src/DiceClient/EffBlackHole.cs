/*
 * Runs a one-shot effect in which a pooled set of sprite particles scatter from around a start
 * point and are pulled into a black hole position. Create fills the pool once and wraps each
 * object in a BlackHoleParticle. Play starts all of them, or a slice by index. Update then
 * advances every particle each frame until none is active or the time limit passes, and then stops
 * them and raises the end callback.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DiceClient
{
    public class EffBlackHole : MonoBehaviour // 실제 연출 파티클. 이하 파티클.
    {
        // 파티클을 구성하는 게임오브젝트를 생성하기 위해 ObjectPool 사용.
        ObjectPool pool = new ObjectPool();
        // 파티클 리스트.
        List<BlackHoleParticle> listParticle = new List<BlackHoleParticle>();

        // 시작 중앙 위치.
        Vector3 startCenterPos = Vector3.zero;

        CallBack endParticle;

        public bool isPlay;

        public int initSpeedMin = 400;
        public int initSpeedMax = 700;

        /// <summary>
        /// maxPlayTime caps a run at 5 seconds, even if some particles never reach the hole.
        /// </summary>
        float playTime;
        float maxPlayTime = 5.0f;

        // 파티클 생성.
        // path : 파티클 원본.
        // count : 연출시 생성될 파티클 개수
        // blackHolePos : 블랙홀의 중심 위치.
        // startCenterPos : 파티클이 연출 시작시 중심이 되는 위치.
        public void Create(string path, int count, Vector3 blackHolePos, Vector3 startCenterPos)
        {
            // All pooled objects are parented to this effect's transform, so particle positions
            // are local to it.
            pool.Create("Particle", path, count, true, transform);

            var list = pool.GetAllObject("Particle", true);

            for (int i = 0; i < list.Count; ++i)
            {
                BlackHoleParticle particle = new BlackHoleParticle(list[i], blackHolePos);
                listParticle.Add(particle);
            }

            isPlay = false;

            this.startCenterPos = startCenterPos;

        }

        // 파티클 연출 시작.
        public void Play(bool addRandomPos, Vector3 blackHolePos, Vector3 startCenterPos, int minSpeed, int maxSpeed, CallBack arrivalPaticle, CallBack endParticle, float minDirX = -1, float maxDirX = 1, float minDirY = -1, float maxDirY = 1, float stopTime = 0)
        {
            playTime = 0f;

            isPlay = true;

            this.endParticle = endParticle;

            for (int i = 0; i < listParticle.Count; ++i)
            {
                Vector3 pos = startCenterPos;

                if (addRandomPos)
                {
                    // 랜덤으로 위치를 부여한다.
                    int randX = Random.Range(0, 150);
                    // Integer Random.Range excludes its maximum, so the offset reaches up to ±1.49
                    // on x and ±0.49 on y. Each sign flips when a roll of 0–9 is below 5, a 50%
                    // chance; for example, randX 120 with a flipped sign gives x = center − 1.2.
                    int randY = Random.Range(0, 50);

                    float px = 1;
                    float py = 1;

                    if (Random.Range(0, 10) < 5)
                    {
                        px = -1;
                    }

                    if (Random.Range(0, 10) < 5)
                    {
                        py = -1;
                    }

                    pos = new Vector3(startCenterPos.x + (randX / 100f) * px, startCenterPos.y + (randY / 100f) * py, 0f);
                }

                listParticle[i].Play(pos, blackHolePos, arrivalPaticle, minSpeed, maxSpeed, minDirX, maxDirX, minDirY, maxDirY);
            }

            if (stopTime > 0.0f)
            {
                // Stop only deactivates the particles and leaves isPlay true. The next Update
                // therefore finds none active and fires endParticle.
                Invoke("Stop", stopTime);
            }
        }

        public void Play(int minIdx, int count, bool addRandomPos, Vector3 blackHolePos, Vector3 startCenterPos, int minSpeed, int maxSpeed, CallBack arrivalPaticle, CallBack endParticle, float minDirX = -1, float maxDirX = 1, float minDirY = -1, float maxDirY = 1, float stopTime = 0)
        {
            playTime = 0f;

            isPlay = true;

            this.endParticle = endParticle;

            // Plays only indices minIdx through minIdx + count − 1, which must lie within the
            // particle list; the other particles keep their state. The offsets here are smaller:
            // up to ±0.49 on x and ±0.19 on y.
            for (int i = minIdx; i < minIdx + count; ++i)
            {
                Vector3 pos = startCenterPos;

                if (addRandomPos)
                {
                    // 랜덤으로 위치를 부여한다.
                    int randX = Random.Range(0, 50);
                    int randY = Random.Range(0, 20);

                    float px = 1;
                    float py = 1;

                    if (Random.Range(0, 10) < 5)
                    {
                        px = -1;
                    }

                    if (Random.Range(0, 10) < 5)
                    {
                        py = -1;
                    }

                    pos = new Vector3(startCenterPos.x + (randX / 100f) * px, startCenterPos.y + (randY / 100f) * py, 0f);
                }

                listParticle[i].Play(pos, blackHolePos, arrivalPaticle, minSpeed, maxSpeed, minDirX, maxDirX, minDirY, maxDirY);
            }

            if (stopTime > 0.0f)
            {
                Invoke("Stop", stopTime);
            }
        }

        // 파티클 연출 종료.
        public void Stop()
        {
            playTime = 0;
            for (int i = 0; i < listParticle.Count; ++i)
            {
                listParticle[i].Stop();
            }
        }
        void Update()
        {
            if (!isPlay)
                return;

            playTime += Time.deltaTime;

            bool bActive = false;
            for (int i = 0; i < listParticle.Count; ++i)
            {
                listParticle[i].Update();

                // Any particle still active keeps the effect running; arrivals deactivate the
                // particles one by one.
                bActive |= listParticle[i].IsActive();
            }

            // endParticle fires once per run, and clearing isPlay then stops Update from doing
            // further work.
            if (!bActive || playTime > maxPlayTime)
            {
                playTime = 0;
                Stop();

                if (endParticle != null)
                {
                    endParticle();
                }
                isPlay = false;
            }
        }
    }
}
