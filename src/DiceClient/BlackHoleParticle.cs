using UnityEngine;

namespace DiceClient
{
    /// <summary>
    /// 블랙홀의 개별 파티클 클래스. 실제 연출되는 파티클 오브젝트에 대한 제어
    /// </summary>
    public class BlackHoleParticle
    {
        // 연출되는 파티클 오브젝트.
        private GameObject particle;

        // 시작시 랜덤하게 정해지는 스피드 값.
        private float initialSpeed;
        /// <summary>
        /// Stays equal to initialSpeed; only blackHoleSpeed changes during flight.
        /// </summary>
        private float startSpeed;
        // 블랙홀로 이동하는 스피드.
        private float blackHoleSpeed;
        // 블랙홀 중심 위치.
        private Vector3 blackHolePos;
        // 블랙홀 이동을 하지 않고, 정해진 위치로 이동한다. 시작시 정해지는 값이다.
        private Vector3 startDir;
        // 블랙홀에 가까워질수록 이동해야할 방향.
        private Vector3 blackHoleDir;
        // 생성자.
        // particle : The particle Object.
        // blackHolePos : The Black hole position.
        public BlackHoleParticle(GameObject particle, Vector3 blackHolePos)
        {
            this.particle = particle;
            this.blackHolePos = blackHolePos;
        }

        public bool IsActive()
        {
            return particle.activeSelf;
        }

        public void SetSpriteName(string name)
        {
            if (particle.GetComponent<tk2dSprite>() != null)
            {
                particle.GetComponent<tk2dSprite>().SetSprite(name);
            }
        }

        // 파티클 실행.
        public void Play(Vector3 startPos, Vector3 blackHolePos, CallBack arrivalPaticle, int initSpeedMin, int initSpeedMax, float minDirX = -1, float maxDirX = 1, float minDirY = -1, float maxDirY = 1)
        {
            this.blackHolePos = blackHolePos;

            this.arrivalPaticle = arrivalPaticle;

            // 블랙홀로 이동하지 않고, 랜덤 방향으로 시작한다.
            float dirX = Random.Range(minDirX, maxDirX);
            float dirY = Random.Range(minDirY, maxDirY);
            startDir = new Vector3(dirX, dirY, 0.0f);
            // 블랙홀 방향.
            blackHoleDir = Vector3.Normalize(blackHolePos - particle.transform.localPosition);

            // 시작 속도를 랜덤하게 설정한다.
            int iSpeed = UnityEngine.Random.Range(initSpeedMin, initSpeedMax);
            // Speeds are given in hundredths, and the int Range excludes its maximum. So 400 to
            // 700 gives 4.00 to 6.99 units per second.
            initialSpeed = iSpeed / 100f;
            startSpeed = initialSpeed;
            blackHoleSpeed = 0.0f;

            // 시작 위치 설정.
            particle.transform.localPosition = startPos;
            // 활성화.
            particle.SetActive(true);
        }

        // 파티클 정지.
        public void Stop()
        {
            particle.SetActive(false);
        }
        // 파티클 갱신.
        public void Update()
        {
            if (particle.activeSelf == false)
            {
                return;
            }
            // 블랙홀과의 거리가 0.5거리보다 작으면 종료시킨다.
            if (Vector3.Distance(blackHolePos, particle.transform.localPosition) <= 0.5f)
            {
                if (arrivalPaticle != null)
                {
                    arrivalPaticle();
                }

                particle.SetActive(false);
            }
            else // 이동시킨다.
            {
                Vector3 pos = particle.transform.localPosition;

                // Motion is a constant drift along startDir, which is not normalized, plus a pull
                // that grows by twice initialSpeed each second. At initialSpeed 5 the pull reaches
                // 10 after one second.
                Vector3 addDir = startDir * startSpeed + blackHoleDir * blackHoleSpeed;
                pos += (addDir) * Time.deltaTime;

                // 점점 빨라지게 하기위해 속도를 증가시킨다.

                blackHoleSpeed += initialSpeed * 2.0f * Time.deltaTime;
                // 방향을 갱신해줘야 점 움직일때의 속도와 방향이 부드럽게 움직인다.
                blackHoleDir = Vector3.Normalize(blackHolePos - particle.transform.localPosition);

                particle.transform.localPosition = pos;


                // Rotates 15 degrees per frame, so spin speed follows the frame rate.
                particle.transform.Rotate(0.0f, 0.0f, 15.0f);
            }
        }

        CallBack arrivalPaticle;
    }
}
